/*
 * Component whose only effect is to broadcast a ClearEffects message, with null data, through its
 * entity's message manager once, at the moment it is constructed from its XML element.
 */
using System.Xml.Linq;

using Microsoft.Xna.Framework;

namespace ParticleManLibrary
{
    namespace Entities
    {
        namespace Components
        {
            namespace Special
            {
                public class ClearEffectsComponent : Component
                {
                    public ClearEffectsComponent(Entity entity, XElement componentElement)
                        : base(entity, componentElement)
                    {
                        this.Entity.MessageManager.SendBroadcast(MessageType.ClearEffects, null);
                    }
                }
            }
        }
    }
}
