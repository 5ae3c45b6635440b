/*
 * Creates a static, non-rotating rectangular wall body that matches the component's rectangle.
 * Restitution and friction are read from the component's XML element.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using System.Xml.Linq;
using FarseerPhysics.Factories;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics {

    public class GenericPhysicsComponent : PhysicsComponent {

        protected float restitution;
        protected float friction;

        public GenericPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
            : base(entity, componentElement, rectangle, world) {

            // A missing Restitution attribute defaults to 1.0. A present value is parsed with the
            // game's culture settings, so the decimal separator does not depend on the machine's
            // locale.
            restitution = componentElement.Attribute("Restitution") == null ? 1.0f : float.Parse(componentElement.Attribute("Restitution").Value,GameUtilities.CultureInfo);
            friction = GameUtilities.GetFriction(componentElement);
        }

        public override void InitializePhysics() {

            // Size and position are stored in display units and converted to simulation units
            // before the body is built; the body is placed by its center.
            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
            Body.BodyType = BodyType.Static;

            Body.Restitution = restitution;
            Body.Friction = friction;
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;
            Body.CollisionCategories = PhysicsCategory.Wall;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);

            base.InitializePhysics();
        }
    }
}
