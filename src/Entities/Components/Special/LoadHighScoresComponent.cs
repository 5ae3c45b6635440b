/*
 * Starts loading high scores as soon as it is constructed, passing the NetDelay attribute (default
 * 0) to the manager. It then broadcasts NextScreen from each update once the optional Wait time
 * has passed and, unless WaitUntilReady is false, the manager reports ready.
 */
using System;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Special {

    class LoadHighScoresComponent : Component {

        protected HighScoreManager highScoreManager;
        protected int netDelay;
        protected bool waitUntilReady;
        protected TimeSpan waitMax;
        protected TimeSpan waitElapsed;
        protected bool wait;

        public LoadHighScoresComponent(Entity entity, XElement componentElement, HighScoreManager highScoreManager)
            : base(entity, componentElement) {

            this.highScoreManager = highScoreManager;

            netDelay = componentElement.Attribute("NetDelay") == null ? 0 : int.Parse(componentElement.Attribute("NetDelay").Value);
            // A missing WaitUntilReady attribute counts as true, so by default the screen waits
            // for the high scores.
            waitUntilReady = componentElement.Attribute("WaitUntilReady") == null || bool.Parse(componentElement.Attribute("WaitUntilReady").Value);

            waitElapsed = TimeSpan.Zero;

            wait = componentElement.Attribute("Wait") != null;
            waitMax = wait ? TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Wait").Value)) : TimeSpan.Zero;

            highScoreManager.LoadHighScores(netDelay);
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            waitElapsed += gameTime.ElapsedGameTime;
            // With no Wait attribute the time check passes at once. The broadcast is repeated on
            // every update while both conditions hold.
            if (!wait || waitElapsed >= waitMax) {
                if (!waitUntilReady || highScoreManager.IsReady) {
                    Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }
            }

            base.OnUpdate(gameTime);
        }
    }
}
