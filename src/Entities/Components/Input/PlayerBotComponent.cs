/*
 * Relays each Move broadcast to its own entity as a Move message with the same data, so listeners
 * on this entity receive it, but only while updatePolicy.IsEnabled is true.
 */
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Input
{
    public class PlayerBotComponent : Component
    {
        public PlayerBotComponent(Entity entity, XElement componentElement)
            : base(entity, componentElement)
        {
            Entity.MessageManager.AddBroadcastListener(MessageType.Move, this);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Move)
            {
                if (updatePolicy.IsEnabled) Entity.MessageManager.SendMessage(MessageType.Move, data, this);
            }
            base.ReceiveBroadcast(type, data);
        }
    }
}
