using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Input
{
    //this input for the clyde bossbattle is actually the player movement where
    //the input is the opposite of whatever the player does
    //so we actually need to grab the player movement and compute the opposite to send that as a message
    public class BossInputMirrorComponent : Component
    {
        /// <summary>
        /// Listens to Move broadcasts from any entity and re-sends each one, negated, as a message
        /// to its own entity.
        /// </summary>
        public BossInputMirrorComponent( Entity entity, XElement componentElement )
            : base( entity, componentElement )
        {
            Entity.MessageManager.AddBroadcastListener( MessageType.Move, this );
        }

        public override void ReceiveBroadcast( MessageType type, object data )
        {
            if ( type == MessageType.Move )
            {
                Vector2 v = (Vector2)data;
                // (3, -2) becomes (-3, 2). The data must be a Vector2.
                v = new Vector2( -1f * v.X, -1f * v.Y );
                Entity.MessageManager.SendMessage( MessageType.Move, v, this );
            }
            
            base.ReceiveBroadcast( type, data );
        }
    }
}
