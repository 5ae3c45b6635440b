/*
 * Physics components for entities, built on Farseer. The abstract base keeps the world, an
 * optional LinearDamping value and a requested enabled state, and pushes that state onto the body
 * whenever a body exists. The dark matter and breakable subclasses build a static rectangle body
 * at the component's center during Initialize, set to collide only with the player. On the first
 * such contact they stop further collision, send a Kill message through their entity's message
 * manager and broadcast a points award.
 */
using System;
using System.Xml.Linq;

using Microsoft.Xna.Framework;

using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;

namespace ParticleManLibrary
{
    namespace Entities
    {
        namespace Components
        {
            namespace Spatial
            {
                namespace Physics
                {
                    public abstract class PhysicsComponent : SpatialComponent
                    {
                        World world;
                        Body body;
                        float linearDamping;

                        protected World World
                        {
                            get { return world; }
                            private set { world = value; }
                        }

                        protected Body Body
                        {
                            get { return body; }
                            set { body = value; }
                        }

                        protected float LinearDamping
                        {
                            get { return linearDamping; }
                            set { linearDamping = value; }
                        }

                        /// <summary>
                        /// Holds the state requested by SetEnabled, which can run from the base
                        /// Component constructor before any body exists; InitializePhysics applies
                        /// it once the body is built.
                        /// </summary>
                        protected bool IsBodyEnabled = true;

                        public PhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
                            : base(entity, componentElement, rectangle)
                        {
                            World = world;
                            LinearDamping = 0;
                            // Parsed with GameUtilities.CultureInfo rather than the current
                            // culture; without the attribute, the damping stays 0.
                            if (componentElement.Attribute("LinearDamping") != null)
                                LinearDamping = float.Parse(componentElement.Attribute("LinearDamping").Value, GameUtilities.CultureInfo);
                        }

                        public virtual void InitializePhysics()
                        {
                            // Subclasses create Body first and call this last, so a disable
                            // requested earlier still reaches the new body.
                            if (Body != null && Body.Enabled != IsBodyEnabled)
                                Body.Enabled = IsBodyEnabled;
                        }

                        public override void Initialize()
                        {
                            InitializePhysics();
                        }

                        public override void SetEnabled(bool isEnabled)
                        {
                            IsBodyEnabled = isEnabled;
                            if (Body != null && Body.Enabled != IsBodyEnabled)
                                Body.Enabled = IsBodyEnabled;
                        }
                    }

                    public class DarkMatterPhysicsComponent : PhysicsComponent
                    {
                        protected float multiplier;

                        public DarkMatterPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
                            : base(entity, componentElement, rectangle, world)
                        {
                            // Scales the dark matter award; for example, a multiplier of 1.5 gives
                            // Math.Round(1000 * 1.5) = 1500 points, and no attribute gives the
                            // plain 1000.
                            multiplier = componentElement.Attribute("Multiplier") == null ? 1.0f : float.Parse(componentElement.Attribute("Multiplier").Value, GameUtilities.CultureInfo);
                        }

                        public override void InitializePhysics()
                        {
                            // A 1 by 1 pixel body, converted to simulation units, that is static,
                            // gravity-free and unrotating, placed at the component's pixel center.
                            // Only fixtures in the player category can touch it.
                            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(1), ConvertUnits.ToSimUnits(1), 0);
                            Body.BodyType = BodyType.Static;
                            Body.Restitution = 0;
                            Body.Friction = 0;
                            Body.FixedRotation = true;
                            Body.IgnoreGravity = true;
                            Body.CollisionCategories = PhysicsCategory.DarkMatter;
                            Body.CollidesWith = PhysicsCategory.Player;
                            Body.SleepingAllowed = true;
                            Body.IgnoreCCD = true;
                            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
                            Body.OnCollision += Body_OnCollision;

                            base.InitializePhysics();
                        }

                        protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
                        {
                            // Clearing CollidesWith and unhooking the handler ensure the award is
                            // made once, even if further contacts are reported.
                            Body.CollidesWith = Category.None;
                            Body.OnCollision -= Body_OnCollision;
                            Entity.MessageManager.SendMessage(MessageType.Kill, null, this);
                            // The award is positioned at the center X and at the motion Y plus 25
                            // scaled by height over 160. A 160 px tall component gets +25, and an
                            // 80 px one gets +12.5.
                            this.Entity.MessageManager.SendBroadcast(MessageType.Points, new Points((int)Math.Round(Points.DarkMatter * multiplier), new Vector2(Position.Center.X, Position.Motion.Y + 25 * (Size.Y / 160))));
                            // Returning false makes Farseer ignore this contact, so the player
                            // gets no collision response from it.
                            return false;
                        }
                    }

                    public class BreakablePhysicsComponent : PhysicsComponent
                    {
                        public BreakablePhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
                            : base(entity, componentElement, rectangle, world)
                        {
                        }

                        public override void InitializePhysics()
                        {
                            // Unlike dark matter, this body covers the component's full pixel
                            // size.
                            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0);
                            Body.BodyType = BodyType.Static;
                            Body.Restitution = 1;
                            Body.Friction = 0;
                            Body.FixedRotation = true;
                            Body.IgnoreGravity = true;
                            Body.CollisionCategories = PhysicsCategory.Breakable;
                            Body.CollidesWith = PhysicsCategory.Player;
                            Body.SleepingAllowed = true;
                            Body.IgnoreCCD = true;
                            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
                            Body.OnCollision += Body_OnCollision;

                            base.InitializePhysics();
                        }

                        protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
                        {
                            Body.CollidesWith = Category.None;
                            Body.OnCollision -= Body_OnCollision;
                            Entity.MessageManager.SendMessage(MessageType.Kill, null, this);

                            // Breakable awards carry no position, so IsPositioned is false.
                            this.Entity.MessageManager.SendBroadcast(MessageType.Points, new Points(Points.Breakable));
                            return false;
                        }
                    }
                }
            }
        }
    }
}
