/*
 * Counts game time on each update and, once the configured delay has passed, broadcasts a
 * GoToScreen message carrying the screen number read from the element. Both values come from the
 * required Screen and Time attributes, which the constructor parses.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Logic
{
    /// <summary>
    /// Logic component used to get to the next, or a desired, screen after a set time
    /// </summary>
    public class GoToScreenLogicComponent : Component
    {
        protected int screen;
        protected TimeSpan elapsedTime, endTime;

        public GoToScreenLogicComponent(Entity entity, XElement componentElement)
            : base(entity, componentElement)
        {
            screen = int.Parse(componentElement.Attribute("Screen").Value);
            elapsedTime = TimeSpan.Zero;
            // Time is an integer count of milliseconds. If the attribute is missing or holds
            // non-integer text, construction throws.
            endTime = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Time").Value));
        }

        #region OnUpdate method -----------------------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            if (elapsedTime >= endTime)
            {
                this.Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, screen);
            }
        }
        #endregion
    }
}
