/*
 * Waits the number of milliseconds in the required Time attribute. It then broadcasts GoToScreen
 * with screen 6 when the leaderboard is enabled, and RestartGame otherwise.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
namespace ParticleManLibrary.Entities.Components.Logic
{
    public class GoToLeaderboardLogicComponent : Component
    {
        #region Protected Fields

        protected GameSettings gameSettings;

        protected int screen;

        protected TimeSpan elapsedTime;

        protected TimeSpan endTime;

        #endregion

        #region Initialization

        public GoToLeaderboardLogicComponent(Entity entity, XElement componentElement, GameSettings gameSettings)
            : base(entity, componentElement)
        {
            this.gameSettings = gameSettings;

            screen = 6;

            elapsedTime = TimeSpan.Zero;

            // A missing Time attribute throws on .Value; a non-integer value throws in int.Parse.
            endTime = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Time").Value));
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // The elapsed time is never reset, so after the deadline the broadcast repeats on
            // every update.
            if (elapsedTime >= endTime)
            {
                if (gameSettings.IsLeaderboardEnabled)
                    Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, screen);
                else
                    Entity.MessageManager.SendBroadcast(MessageType.RestartGame, null);
            }
        }
        #endregion
    }
}
