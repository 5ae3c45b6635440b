#region Using Statements
using System.Xml.Linq;

using Microsoft.Xna.Framework;

using FarseerPhysics.Factories;

#endregion

// The following is for Silverlight
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Collision;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
	/// <summary>
	/// A component that controls the physics of the first boss
	/// </summary>
	public class Boss1PhysicsComponent : PhysicsComponent
	{
		#region Properties
		/// <summary>
		/// Area where the player is allowed to play
		/// </summary>
		protected Rectangle playArea;

		/// <summary>
		/// Whether movement is up
		/// </summary>
		protected bool directionUp;

		/// <summary>
		/// Current number of collisions
		/// </summary>
		protected int collisionCount;

		/// <summary>
		/// Total number of collisions to be considered complete
		/// </summary>
		protected int totalCollisions;

		/// <summary>
		/// The minimum impulse for a collision to count
		/// </summary>
		protected float collisionImpulse;

		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// Creates a new Boss1PhysicsComponent
		/// </summary>
		/// <param name="entity">The entity that owns this component</param>
		/// <param name="componentElement">The XML element that defines the initial state of this component</param>
		/// <param name="rectangle">The rectangle for the physics object</param>
		/// <param name="world">The physics world</param>
		/// <param name="expressionCalculator">The expression calculator for XML</param>
		public Boss1PhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator) : base(entity, componentElement, rectangle, world)
		{
			// Initialize variables
            playArea = expressionCalculator.GetRectangleFromString("PlayLeft, PlayTop, PlayWidth, PlayHeight");
			// The boss starts out moving up. ReceiveBroadcast recomputes this on every player
			// move.
			directionUp = true;
			collisionCount = 0;
			// TotalCollisions is required. If it is missing, .Value throws, and a non-integer
			// fails int.Parse.
			totalCollisions = int.Parse(componentElement.Attribute("TotalCollisions").Value);
			// CollisionImpulse is optional and defaults to 10. It is parsed with the game culture
			// so the decimal separator matches the XML.
			collisionImpulse = (componentElement.Attribute("CollisionImpulse") == null) ? 10.0f : float.Parse(componentElement.Attribute("CollisionImpulse").Value, GameUtilities.CultureInfo);

			// Register for messages
			Entity.MessageManager.AddBroadcastListener(MessageType.PlayerPositionChanged, this);
		}
		#endregion

		#region General Methods
		/// <summary>
		/// Initializes the physics for this component
		/// </summary>
		public override void InitializePhysics()
		{
			// Initialize the physics body for this component
			Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0);
			// Kinematic because the body is placed directly from the player's mirrored position
			// instead of being pushed by contacts.
			Body.BodyType = BodyType.Kinematic;
			Body.Restitution = 1.0f;
			Body.Friction = 0f;
			Body.FixedRotation = true;
			Body.IgnoreGravity = true;
			Body.CollisionCategories = PhysicsCategory.Boss;
			// Only player contacts reach the collision handler, which still checks the category of
			// fixtureB.
			Body.CollidesWith = PhysicsCategory.Player;
			Body.LinearDamping = LinearDamping;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

			// Physics setting location
			Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);

			// Create a collison event
			Body.FixtureList[0].AfterCollision += Fixture_AfterCollision;

			base.InitializePhysics();
		}
		#endregion

		#region Event Handling Methods
		/// <summary>
		/// Called when there's collision between two bodies
		/// </summary>
		/// <param name="fixtureA">The boss fixture</param>
		/// <param name="fixtureB">What the boss is colliding with</param>
		/// <param name="contact">Information about the collision</param>
		protected void Fixture_AfterCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			// When the boss collides with the player, send a message back to move the player, then send a collision message
			// Stop sending the message if we're at the total number of collisions
			if(fixtureB.CollisionCategories == PhysicsCategory.Player)
			{
				// Takes the strongest normal impulse over the manifold's contact points. With no
				// points it stays 0, and the hit counts only if collisionImpulse is 0 or less.
				float maxImpulse = 0.0f;
                for (int i = 0; i < contact.Manifold.PointCount; ++i)
                    maxImpulse = System.Math.Max(maxImpulse, contact.Manifold.Points[i].NormalImpulse);

				if(maxImpulse >= collisionImpulse)
				{
					collisionCount++;
					// The final counted hit still sends Collision but no longer pushes the player.
					// For example, with TotalCollisions 3, only the first two hits push.
					if(collisionCount < totalCollisions)
						Entity.MessageManager.SendBroadcast(MessageType.PlayerMove, new Vector2(0.0f, directionUp ? -500 : 500));
					Entity.MessageManager.SendMessage(MessageType.Collision, null, this);
				}
			}
		}
		#endregion

		#region Message Handling Methods
		/// <summary>
		/// Receives a broadcast
		/// </summary>
		/// <param name="type">The type of broadcast</param>
		/// <param name="data">The data in the broadcast</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			// Whenever the player's location has changed, need to update the boss position
			if(type == MessageType.PlayerPositionChanged)
			{
				// data must be a Position, or the cast throws.
				Position position = (Position) data;

                // A bit hacky because the boss will mirror the position of the player according to the center of the play area
                Vector2 newPosition = new Vector2(playArea.Left + playArea.Width - position.Center.X, Rectangle.Height + playArea.Top + playArea.Height - position.Center.Y + 20);

				// This runs before SetPosition, so Position still holds the old spot for the
				// comparison.
				directionUp = newPosition.Y <= Position.Center.Y;
				// The body is moved in sim units to match the display position set next, keeping
				// physics and drawing in agreement.
				Body.Position = ConvertUnits.ToSimUnits(newPosition);

				SetPosition(newPosition);
				Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);
			}

			base.ReceiveBroadcast(type, data);
		}
		#endregion
	}

}
