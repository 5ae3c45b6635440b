/*
 * Gives a boss entity a dynamic Farseer rectangle that floats without gravity or rotation, bounces
 * off walls, and sweeps horizontally between two limits, reversing at each. InitializePhysics
 * builds the body and sets its starting velocity. OnUpdate rounds the simulated position to whole
 * pixels, flips direction at the limits, and sends PositionChanged so graphics follow. A hard
 * enough hit from a player fixture sends a Collision message to the entity.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    public class Boss3PhysicsComponent : PhysicsComponent
    {
        protected Vector2 initialVelocity;
        protected Vector2 bounds;
        protected float collisionImpulse;

        public Boss3PhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, world)
        {
            initialVelocity = new Vector2(2f, 0);

            int left = expressionCalculator.Calculate("PlayLeft");
            Vector2 width = new Vector2(expressionCalculator.Calculate("PlayWidth"), 0);

            // X and Y hold the left and right limits, 70 px inside the play area: with PlayLeft
            // 100 and PlayWidth 800 they are 170 and 830.
            bounds = new Vector2(left + 70, left + width.X - 70);


            // The minimum normal impulse that counts as a hit; it is 10 when the attribute is
            // absent.
            collisionImpulse = componentElement.Attribute("CollisionImpulse") == null ? 10f : 
                float.Parse(componentElement.Attribute("CollisionImpulse").Value, GameUtilities.CultureInfo);
        }

        public override void InitializePhysics()
        {
            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
            Body.BodyType = BodyType.Dynamic;
            Body.Restitution = 0.9f;
            Body.Friction = 0f;
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;
            Body.CollisionCategories = PhysicsCategory.Boss;
            // Only players and walls collide with it.
            Body.CollidesWith = PhysicsCategory.Player | PhysicsCategory.Wall;
            Body.LinearDamping = LinearDamping;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;
            // Farseer works in simulation units, so the pixel center is converted.
            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
            // Only the first fixture reports collisions; a rectangle from BodyFactory has exactly
            // one.
            Body.FixtureList[0].AfterCollision += new AfterCollisionEventHandler(Fixture_AfterCollision);

            Body.LinearVelocity = initialVelocity;
            
            base.InitializePhysics();
        }

        /// <summary>
        /// Test for percussion collision.
        /// </summary>
        protected void Fixture_AfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // The equality test means fixtureB's categories must be exactly Player.
            if (fixtureB.CollisionCategories == PhysicsCategory.Player)
            {
                float maxImpulse = 0;

                // Uses the strongest contact point, so a two-point contact counts as a hit if
                // either point reaches the threshold.
                for (int i = 0; i < contact.Manifold.PointCount; i++)
                {
                    maxImpulse = Math.Max(maxImpulse, contact.Manifold.Points[i].NormalImpulse);
                }

                if (maxImpulse >= collisionImpulse)
                {
                    Entity.MessageManager.SendMessage(MessageType.Collision, null, this);
                }
            }
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            Vector2 position = new Vector2(
                (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.X)),
                (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.Y)));

            // Requiring outward velocity stops the flip from repeating every frame while the body
            // is still beyond a limit.
            if (position.X <= bounds.X && Body.LinearVelocity.X < 0 || position.X >= bounds.Y && Body.LinearVelocity.X > 0)
            {
                Body.LinearVelocity = new Vector2(Body.LinearVelocity.X * -1, Body.LinearVelocity.Y);
            }

            SetPosition(position);
            Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);

            base.OnUpdate(gameTime);
        }
    }
}
