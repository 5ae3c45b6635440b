using System;
using System.Xml.Linq;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using ParticleManLibrary.Entities.Components.Spatial;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    //this class is for the laser only
    //the laser kills the player when they collide with it

    //when the laser is top collision only, the component listens to the player's position broadcasts
    //so it can check to see if the player is above the laser's center during collision
    //and only then sends the kill signal
    public class LaserPhysicsComponent : PhysicsComponent
    {
        protected bool isTopCollisionOnly;
        protected Vector2 playerPosition;
        public LaserPhysicsComponent( Entity entity, XElement componentElement, Rectangle rectangle, FarseerPhysics.Dynamics.World world )
            : base( entity, componentElement, rectangle, world )
        {
            // Defaults to false when the attribute is absent. A value that is not a valid boolean
            // throws.
            isTopCollisionOnly = componentElement.Attribute( "IsTopCollisionOnly" ) != null && Boolean.Parse( componentElement.Attribute( "IsTopCollisionOnly" ).Value );
            if ( isTopCollisionOnly )
            {
                // Player positions are only tracked when the top-only check needs them.
                Entity.MessageManager.AddBroadcastListener( MessageType.PlayerPositionChanged, this );
            }
        }
        
        public override void InitializePhysics()
        {
            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits( Size.X ), ConvertUnits.ToSimUnits( Size.Y ), 0 );

            //pad
            Body.BodyType = FarseerPhysics.Dynamics.BodyType.Static;
            Body.Restitution = 0f;
            Body.Friction = 0f;

            //always fixed angle for now
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;

            //collide with players only!
            Body.CollisionCategories = PhysicsCategory.Wall;
            // Only fixtures in the Player category produce collisions with the laser.
            Body.CollidesWith = PhysicsCategory.Player;

            //optimizations
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

            Body.Position = ConvertUnits.ToSimUnits( Position.Center.X, Position.Center.Y );
            
            //the collision sends a kill signal
            Body.OnCollision += new OnCollisionEventHandler( Body_OnCollision );

            base.InitializePhysics();
        }

        //when the laser hits the player, boom dude dies
        protected bool Body_OnCollision( Fixture fixtureA, Fixture fixtureB, Contact contact )
        {
            // Screen Y grows downward, so Y at or below the laser center means the player is level
            // with it or above. Before any position broadcast, playerPosition is (0, 0) and the
            // check passes for any laser with a non-negative center.
            if ( !isTopCollisionOnly || playerPosition.Y <= Position.Center.Y )
            {
                // Sent on every collision callback, so one touch can broadcast Kill more than
                // once.
                Entity.MessageManager.SendBroadcast( MessageType.Kill, null );
            }
            // Returning false makes Farseer ignore the contact, so the laser never physically
            // blocks the player.
            return false;
        }

        //just checks if the message for the position has been updated
        public override void ReceiveBroadcast( MessageType type, object data )
        {
            if ( type == MessageType.PlayerPositionChanged )
            {
                // PlayerPositionChanged data must be a Position.
                playerPosition = ( (Position)data ).Center;
            }
            base.ReceiveBroadcast( type, data );
        }
    }
}
