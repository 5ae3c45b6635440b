using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
	/// <summary>
	/// A PhysicsComponent class.
	/// </summary>
	public class ParalyzerPhysicsComponent : PhysicsComponent
	{
		/// <summary>
		/// Constructor, initializes a new instance of the ParalyzerPhysicsComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
		/// <param name="rectangle">A Rectangle object.</param>
		/// <param name="world">A World object.</param>
        public ParalyzerPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
            : base(entity, componentElement, rectangle, world)
		{

		}

		/// <summary>
		/// Initializes the physics properties of this component.
		/// </summary>
		public override void InitializePhysics()
		{
			Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
			Body.BodyType = BodyType.Static;
			Body.Restitution = 0.0f;
			Body.Friction = 0.0f;
			Body.FixedRotation = true;
			Body.IgnoreGravity = true;
			// Reports contact only with the player and, as a sensor, never pushes it. The player's
			// collision handlers turn the overlap into paralysis.
			Body.CollisionCategories = PhysicsCategory.Paralyzer;
			Body.CollidesWith = PhysicsCategory.Player;
			Body.IsSensor = true;
			Body.SleepingAllowed = true;
			Body.IgnoreCCD = true;
			// Position is in display units; its center becomes the body position, around which the
			// rectangle was created.
			Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);

			base.InitializePhysics();
		}
	}
}
