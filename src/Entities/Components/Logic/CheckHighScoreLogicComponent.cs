/*
 * Sends one CheckHighScore broadcast with no data on the first update after construction and does
 * nothing on every later update, since firstRun is never set back to true.
 */
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Logic
{
    public class CheckHighScoreLogicComponent : Component
    {
        protected bool firstRun;

        public CheckHighScoreLogicComponent(Entity entity, XElement componentElement) :
            base(entity, componentElement)
        {
            firstRun = true;
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (firstRun)
            {
                firstRun = false;
                Entity.MessageManager.SendBroadcast(MessageType.CheckHighScore, null);
            }
        }
    }
}
