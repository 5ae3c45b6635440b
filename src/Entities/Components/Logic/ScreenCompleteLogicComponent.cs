using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Logic
{
    //this class doesn't really handle any updating logic
    //simply counts how many pellets have been eaten
    //when it hits the maximum, the complete event is broadcasted
    //so this class doesn't really need overriding the on update class
    public class ScreenCompleteLogicComponent : Component
    {
        protected int pellets;
        protected int endPellets;

        public ScreenCompleteLogicComponent( Entity entity, XElement componentElement )
            : base( entity, componentElement )
        {
            //no pellets
            pellets = 0;

            //the end pellets is set in whcih screen was loaded
            endPellets = Int32.Parse( componentElement.Attribute( "EndPellets" ).Value );
            
            //add the pellet broadcast listener
            Entity.MessageManager.AddBroadcastListener( MessageType.Pellet, this );
        }

        public override void ReceiveBroadcast( MessageType type, object data )
        {
            if ( type == MessageType.Pellet )
            {
                //if we still have pellets to go, add another pellet
                if ( pellets < endPellets )
                {
                    pellets++;

                    //and if that was the last one, broadcast complete
                    if ( pellets >= endPellets )
                    {
                        Entity.MessageManager.SendBroadcast( MessageType.Event, "Complete" );
                    }
                }
            }
            base.ReceiveBroadcast( type, data );
        }
    }
}
