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
	/// A component that controls the physics of the fourth boss
	/// </summary>
	public class Boss4PhysicsComponent : PhysicsComponent
	{
		#region Properties
		/// <summary>
		/// The initial velocity of the boss
		/// </summary>
		protected Vector2 initialVelocity;

		/// <summary>
		/// The velocity in the previous step
		/// </summary>
		protected Vector2 previousVelocity;

		/// <summary>
		/// How fast can the boss move
		/// </summary>
		protected float maxSpeed;

		/// <summary>
		/// Maximum speed that can be added
		/// </summary>
		protected float maxSpeedCompare;

		/// <summary>
		/// The increase in speed upon collision
		/// </summary>
		protected float maxBoost;

		/// <summary>
		/// The minimum impulse for a collision to count
		/// </summary>
		protected float collisionImpulse;

		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// Creates a new Boss4PhysicsComponent
		/// </summary>
		/// <param name="entity">The entity that owns this component</param>
		/// <param name="componentElement">The XML element that defines the initial state of this component</param>
		/// <param name="rectangle">The rectangle for the physics object</param>
		/// <param name="world">The physics world</param>
		/// <param name="expressionCalculator">The expression calculator for XML</param>
		public Boss4PhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator) : base(entity, componentElement, rectangle, world)
		{
			// Initialize variables
			initialVelocity = Vector2.Zero;
			// InitialVelocity is optional. When it is absent the boss starts at rest.
			if(componentElement.Attribute("InitialVelocity") != null)
				initialVelocity = expressionCalculator.Vector2FromString(componentElement.Attribute("InitialVelocity").Value);
			// Seeding with the start velocity keeps the first update from reporting a direction
			// change for the initial heading.
			previousVelocity = initialVelocity;
			maxSpeed = (componentElement.Attribute("MaxSpeed") == null) ? 4.0f : float.Parse(componentElement.Attribute("MaxSpeed").Value, GameUtilities.CultureInfo);
			// The small margin keeps a speed that Move clamped to exactly maxSpeed from counting
			// as over the limit through float rounding.
			maxSpeedCompare = maxSpeed + 0.001f;
			// MaxBoost defaults to 12 and caps the speed while decelerating after a hard hit.
			maxBoost = (componentElement.Attribute("MaxBoost") == null) ? 12.0f : float.Parse(componentElement.Attribute("MaxBoost").Value, GameUtilities.CultureInfo);
			// CollisionImpulse defaults to 9 when absent.
			collisionImpulse = (componentElement.Attribute("CollisionImpulse") == null) ? 9.0f : float.Parse(componentElement.Attribute("CollisionImpulse").Value, GameUtilities.CultureInfo);

			// Register for messages
			Entity.MessageManager.AddMessageListener(MessageType.Move, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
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
			// Dynamic so the player and walls can push it. Restitution 1 with zero friction keeps
			// bounces from losing speed.
			Body.BodyType = BodyType.Dynamic;
			Body.Restitution = 1.0f;
            Body.Friction = 0;
			Body.FixedRotation = true;
			Body.IgnoreGravity = true;
			Body.CollisionCategories = PhysicsCategory.Boss;
			Body.CollidesWith = PhysicsCategory.Player | PhysicsCategory.Wall;
			Body.LinearDamping = LinearDamping;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

			// Physics setting location
			Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);

			// Create a collison event
			Body.FixtureList[0].AfterCollision += Fixture_AfterCollision;

			// Set the initial velocity
			Body.LinearVelocity = initialVelocity;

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
			// When the boss collides hard enough with the player, send a collision message
			if(fixtureB.CollisionCategories == PhysicsCategory.Player)
			{
				// Takes the strongest normal impulse over the contact points. With no points it
				// stays 0 and does not reach a positive threshold.
				float maxImpulse = 0.0f;
                for (int i = 0; i < contact.Manifold.PointCount; ++i)
                    maxImpulse = System.Math.Max(maxImpulse, contact.Manifold.Points[i].NormalImpulse);

				if(maxImpulse >= collisionImpulse)
				{
					Entity.MessageManager.SendMessage(MessageType.Collision, null, this);
				}
			}
		}
		#endregion

		#region Update and Draw Methods
		/// <summary>
		/// Allows the game component to update itself
		/// </summary>
		/// <param name="gameTime">Time passed since the last call to Update</param>
		protected override void OnUpdate(SimpleGameTime gameTime)
		{
			// Variables used in this method
			Vector2 moveVector;
			float length;

            // Enforce the maximum speeds
            if (Body.LinearVelocity.Length() > maxSpeedCompare)
            {
                // Decelerate if the boss goes over the set maximum
                moveVector = Body.LinearVelocity;
                // Sheds 0.1 per base frame of elapsed time. For example, speed 5 with one base
                // frame elapsed becomes 4.9, and with two base frames, 4.8.
                length = moveVector.Length() - 0.1f * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
                moveVector.Normalize();
                moveVector *= length;

                // Enforce the maximum increase rate
                if (moveVector.Length() > maxBoost)
                {
                    // Even while slowing down, the speed never stays above maxBoost. For example,
                    // after a hit to 20 with maxBoost 12, it drops straight to 12.
                    moveVector.Normalize();
                    moveVector *= maxBoost;
                }

                Body.LinearVelocity = moveVector;
            }

			// Let other components know if we're changing direction
			if(previousVelocity.X <= 0 && Body.LinearVelocity.X > 0 || previousVelocity.X >= 0 && Body.LinearVelocity.X < 0)
			{
				// Only X is stored here. Y is compared separately below.
				previousVelocity.X = Body.LinearVelocity.X;
				Entity.MessageManager.SendMessage(MessageType.DirectionXChanged, Body.LinearVelocity.X, this);
			}
			if(previousVelocity.Y <= 0 && Body.LinearVelocity.Y > 0 || previousVelocity.Y >= 0 && Body.LinearVelocity.Y < 0)
			{
				// Only the signs of previousVelocity decide later messages. Zero counts as both
				// signs, so leaving zero in either direction fires a change.
				previousVelocity = Body.LinearVelocity;
				Entity.MessageManager.SendMessage(MessageType.DirectionYChanged, Body.LinearVelocity.Y, this);
			}

			// Rounding is done because otherwise there are collision glitches
			SetPosition(new Vector2(
				(int) System.Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.X)),
				(int) System.Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.Y))));
			// Sent after rounding, so listeners get whole-pixel coordinates.
			Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);
			
			base.OnUpdate(gameTime);
		}
		#endregion

		#region Message Handling Methods
		/// <summary>
		/// Receives a message
		/// </summary>
		/// <param name="type">The type of message</param>
		/// <param name="data">The data in the message</param>
		public override void ReceiveMessage(MessageType type, object data)
		{
			// The parent Entity requests to move
			if(type == MessageType.Move)
			{
				// data must be a Vector2, or the unboxing cast throws.
				Move((Vector2) data);
			}

			base.ReceiveMessage(type, data);
		}

		/// <summary>
		/// Receives a broadcast
		/// </summary>
		/// <param name="type">The type of broadcast</param>
		/// <param name="data">The data in the broadcast</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			// An event when this boss is defeated
			if(type == MessageType.Event)
			{
				// Non-string data throws on the cast. Null data does not match and nothing is
				// hidden.
				if((string) data == "PreComplete")
					Entity.MessageManager.SendMessage(MessageType.Hide, null, this);
			}

			base.ReceiveBroadcast(type, data);
		}
		#endregion

		/// <summary>
		/// Moves the boss
		/// </summary>
		/// <param name="direction">How the boss should move</param>
		protected void Move(Vector2 direction)
		{
			// For example, a direction of (300, 0) adds 2 to the X velocity.
			direction /= 150.0f; // Slow down the boss movement

			// Simulate acceleration until the speed limit
			Vector2 moveVector = Body.LinearVelocity;
			moveVector.X += direction.X;
			moveVector.Y += direction.Y;

			// Enforce the maximum speed
			if(moveVector.Length() > maxSpeed)
			{
				// Rescales to exactly maxSpeed and keeps the direction. For example, (3, 4) with
				// maxSpeed 4 becomes (2.4, 3.2).
				moveVector.Normalize();
				moveVector *= maxSpeed;
			}

			Body.LinearVelocity = moveVector;
		}
	}

}
