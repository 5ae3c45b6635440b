/*
 * Builds a dynamic, rotation-locked rectangle body from XML settings, optionally holding off
 * linear damping until a set delay has passed. Each update copies the body's position back into
 * rounded display coordinates and broadcasts it. The constructor parses the settings,
 * InitializePhysics creates the body, and OnUpdate reads that body, so InitializePhysics must run
 * before the first update.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using FarseerPhysics;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    public class GenericMovablePhysicsComponent : PhysicsComponent
    {
        /// <summary>
        /// Assigned to LinearVelocity without unit conversion, so it is in simulation units.
        /// </summary>
        protected Vector2 initialVelocity;

        /// <summary>
        /// Set only when DelayLinearDamping is present; the elapsed counter starts at zero and only
        /// grows.
        /// </summary>
        protected TimeSpan delayDampingMax;
        protected TimeSpan delayDampingElapsed;
        protected bool delayDamping;

        public GenericMovablePhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, world)
        {
            initialVelocity = Vector2.Zero;
            if (componentElement.Attribute("InitialVelocity") != null)
                initialVelocity = expressionCalculator.Vector2FromString(componentElement.Attribute("InitialVelocity").Value);

            delayDamping = false;
            if (componentElement.Attribute("DelayLinearDamping") != null)
            {
                delayDamping = true;
                // Parsed as whole milliseconds, so "500" means half a second; non-integer text
                // makes int.Parse throw.
                delayDampingMax = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("DelayLinearDamping").Value));
            }
        }

        public override void InitializePhysics()
        {
            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
            Body.BodyType = BodyType.Dynamic;
            // Restitution 1 with zero friction lets the body bounce back without losing speed.
            Body.Restitution = 1.0f;
            Body.Friction = 0.0f;
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;
            Body.CollisionCategories = PhysicsCategory.Wall;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
            Body.LinearVelocity = initialVelocity;

            // During the delay, zero damping lets the body coast at its initial velocity.
            if (!delayDamping)
                Body.LinearDamping = LinearDamping;
            else
                Body.LinearDamping = 0;

            base.InitializePhysics();
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (delayDamping)
            {
                delayDampingElapsed += gameTime.ElapsedGameTime;
                // With a 500 ms delay and 16 ms frames, damping starts on the 32nd frame (512 ms).
                if (delayDampingElapsed >= delayDampingMax)
                {
                    // Clearing the flag applies damping once and stops further timing.
                    delayDamping = false;
                    Body.LinearDamping = LinearDamping;
                }
            }

            // Rounds to whole pixels, so a display coordinate of 2.6 becomes 3.
            SetPosition(
                new Vector2(
                    (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.X)),
                    (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.Y))
                )
            );
            // Sent on every update, even when the rounded position did not change.
            Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);
            
            base.OnUpdate(gameTime);
        }
    }
}
