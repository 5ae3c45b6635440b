using System.Xml.Linq;
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
	/// <summary>
	/// A PhysicsComponent class for a pad that boosts the player passing over it.
	/// </summary>
	public class BoostPhysicsComponent : PhysicsComponent
	{
		/// <summary>
		/// The boost given to the player
		/// </summary>
		protected Vector2 boost;

		/// <summary>
		/// Constructor, initializes a new instance of the BoostPhysicsComponent class.
		/// </summary>
		/// <param name="entity">An Entity object, to which this component is added.</param>
		/// <param name="componentElement">An XElement object, contains component initialization data.</param>
		/// <param name="rectangle">A Rectangle object.</param>
		/// <param name="world">A World object.</param>
		/// <param name="expressionCalculator">An ExpressionCalculator object.</param>
		public BoostPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator)
			: base(entity, componentElement, rectangle, world)
		{
			boost = expressionCalculator.Vector2FromString(componentElement.Attribute("Boost").Value);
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
			Body.CollisionCategories = PhysicsCategory.Boost;
			Body.CollidesWith = PhysicsCategory.Player;
			Body.IsSensor = true;
			Body.SleepingAllowed = true;
			Body.IgnoreCCD = true;
			Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
			Body.OnCollision += Body_OnCollision;

			base.InitializePhysics();
		}

		/// <summary>
		/// Signals a collision, boosting the player until it separates from this pad.
		/// </summary>
		/// <param name="fixtureA">The Fixture of this object.</param>
		/// <param name="fixtureB">The Fixture of the other object.</param>
		/// <param name="contact">A Contact object.</param>
		/// <returns>True if this component is to collide with the other component otherwise not.</returns>
		protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			Entity.MessageManager.SendBroadcast(MessageType.PlayerBoost, boost);
			return true;
		}
	}
}
