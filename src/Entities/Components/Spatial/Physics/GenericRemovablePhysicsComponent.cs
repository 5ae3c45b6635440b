/*
 * Builds a static, rotation-locked rectangular wall body that ignores gravity. It listens for
 * Event broadcasts and takes its body out of the physics world once an event's text matches its
 * RemoveOn attribute. Restitution and friction come from the component element when the body is
 * created.
 */
using System;
using System.Xml.Linq;
using FarseerPhysics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    public class GenericRemovablePhysicsComponent : PhysicsComponent
    {
        protected float restitution;
        protected float friction;
        protected string eventToRemoveOn;
        public GenericRemovablePhysicsComponent( Entity entity, XElement componentElement, Rectangle rectangle, FarseerPhysics.Dynamics.World world )
            : base( entity, componentElement, rectangle, world )
        {
            // Without a Restitution attribute the value is 1, a full bounce. Otherwise it is
            // parsed with the game's culture, so "0.5" gives half.
            restitution = componentElement.Attribute( "Restitution" ) == null ? 1f : Single.Parse( componentElement.Attribute( "Restitution" ).Value, GameUtilities.CultureInfo );
            friction = GameUtilities.GetFriction( componentElement );
            // RemoveOn is required: if the attribute is absent, reading Value throws during
            // construction.
            eventToRemoveOn = componentElement.Attribute( "RemoveOn" ).Value;

            //add the listener for the broadcasts of the events
            Entity.MessageManager.AddBroadcastListener( MessageType.Event, this );
        }
        
        public override void InitializePhysics()
        {
            // Size is converted from display to simulation units before the rectangle is built,
            // with a density of 0.
            Body = BodyFactory.CreateRectangle( World, ConvertUnits.ToSimUnits( Size.X ), ConvertUnits.ToSimUnits( Size.Y ), 0 );

            //pad
            Body.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
            Body.Restitution = restitution;
            Body.Friction = friction;

            //always fixed angle for now
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;

            Body.CollisionCategories = PhysicsCategory.Wall;

            //optimizations
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

            // Set the plank position
            Body.Position = ConvertUnits.ToSimUnits( Position.Center.X, Position.Center.Y );

            base.InitializePhysics();
        }
        public override void ReceiveBroadcast( MessageType type, Object data )
        {
            if ( type == MessageType.Event )
            {
                // The payload is cast to string, and the comparison is by value, so any Event
                // whose text equals RemoveOn triggers removal.
                if ((string)data == eventToRemoveOn)
                {
                    World.RemoveBody( Body );
                }
            }
            base.ReceiveBroadcast( type, data );
        }
    }
}
