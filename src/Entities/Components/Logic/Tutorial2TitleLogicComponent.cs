/*
 * Runs a short title animation and counts pellets until a configured total is reached. Initialize
 * turns scoring off, and OnUpdate sends two timed Move broadcasts. Each Pellet broadcast raises
 * the count and reports it as an Event. Below the total it zeroes the timer, which replays the
 * animation. At the total, scoring is turned back on and NextScreen is sent.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Logic
{
    /// <summary>
    /// Logic component used to enforce the start rule
    /// </summary>
    public class Tutorial2TitleLogicComponent : Component
    {
        protected int pellets, endPellets;
        protected TimeSpan timeElapsed, timeDown, timeUp;

        public Tutorial2TitleLogicComponent(Entity entity, XElement componentElement)
            : base(entity, componentElement)
        {
            pellets = 0;
            endPellets = int.Parse(componentElement.Attribute("EndPellets").Value);
            timeElapsed = TimeSpan.Zero;
            // Both thresholds are measured from the same timer. The first Move fires 10 ms in and
            // the second at 900 ms in total, so they are 890 ms apart.
            timeDown = TimeSpan.FromMilliseconds(10);
            timeUp = TimeSpan.FromMilliseconds(900);

            this.Entity.MessageManager.AddBroadcastListener(MessageType.Pellet, this);
        }

        public override void Initialize()
        {
            this.Entity.MessageManager.SendBroadcast(MessageType.EnableScoring, false);
            base.Initialize();
        }

        #region OnUpdate method -----------------------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // Example with 16 ms frames: the first update takes the timer from 0 to 16, which
            // crosses 10 and sends the first Move. Later updates go to the second branch until the
            // timer reaches 900. After that neither branch runs, and the timer stays put until a
            // pellet zeroes it.
            if (timeElapsed < timeDown)
            {
                timeElapsed += gameTime.ElapsedGameTime;

                if (timeElapsed >= timeDown)
                {
                    this.Entity.MessageManager.SendBroadcast(MessageType.Move, new Vector2(280, 200));
                }
            }
            else if (timeElapsed < timeUp)
            {
                timeElapsed += gameTime.ElapsedGameTime;

                if (timeElapsed >= timeUp)
                {
                    this.Entity.MessageManager.SendBroadcast(MessageType.Move, new Vector2(0, -380));
                }
            }

            base.OnUpdate(gameTime);
        }
        #endregion

        #region ReceiveBroadcast method ---------------------------------------
        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Pellet)
            {
                pellets++;
                this.Entity.MessageManager.SendBroadcast(MessageType.Event, pellets);

                if (pellets >= endPellets)
                {
                    this.Entity.MessageManager.SendBroadcast(MessageType.EnableScoring, true);
                    this.Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }
                else
                {
                    timeElapsed = TimeSpan.Zero;
                }
            }

            base.ReceiveBroadcast(type, data);
        }
        #endregion
    }
}
