/*
 * Counts game time from construction and, once it reaches the Time attribute (whole milliseconds),
 * broadcasts NextScreen. elapsedTime is never reset, so the broadcast repeats on every update
 * after the threshold.
 */
using System;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Logic
{
    public class NextScreenLogicComponent : Component
    {
        /// <summary>
        /// How much time has elapsed since construction.
        /// </summary>
        protected TimeSpan elapsedTime;

        /// <summary>
        /// When to move to the next screen.
        /// </summary>
        protected TimeSpan endTime;

        public NextScreenLogicComponent(Entity entity, XElement componentElement) :
            base(entity, componentElement)
        {
            this.elapsedTime = TimeSpan.Zero;
            // A missing Time attribute makes .Value throw NullReferenceException; a non-integer
            // value throws from int.Parse.
            this.endTime = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Time").Value));
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime >= endTime)
            {
                Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
            }
        }
    }
}
