/*
 * Drives the player's physics body in the physics world, turning move, jump, boost, stop and kill
 * messages into velocity changes and reporting position and direction back through the entity's
 * message manager. The constructor reads tuning values from the XML element and subscribes to
 * messages, InitializePhysics builds the body disabled, and the first OnUpdate enables it and
 * broadcasts the starting size and direction. Each update then applies delayed damping and boost,
 * slows any overspeed, detects sign changes in velocity, copies the body position to display units
 * and wraps it across the play area. Collision and separation callbacks keep the paralyzed,
 * lifting and boost flags that Move and OnUpdate read.
 */
using System;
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
	public class PlayerPhysicsComponent : PhysicsComponent
	{
		/// <summary>
		/// In jump mode, Move ignores vertical input and Jump messages are honoured.
		/// </summary>
		protected bool isJumpMode;
        protected bool isPaddleMode;
		/// <summary>
		/// Stores the velocity last reported through DirectionXChanged and DirectionYChanged, so
		/// only sign changes produce messages.
		/// </summary>
		protected Vector2 center;
		protected bool isDead;
		protected bool isParalyzed;
		protected bool isInitialDataReported;
		protected bool isLifting;
		protected bool isStopped;
		protected bool isWrapEnabled;
		protected bool endOnWrap;
		protected bool ignoreGravity;
		protected float restitution;
        protected float friction;
		protected float maxSpeed;
		/// <summary>
		/// Overspeed threshold used in OnUpdate, set slightly above maxSpeed so a body moving at
		/// exactly maxSpeed after Move's clamp does not get slowed.
		/// </summary>
		protected float maxSpeedCompare;
		protected float maxBoost;
		protected Vector2 previousVelocity;
		protected Vector2 initialVelocity;
		/// <summary>
		/// Wrap bounds in display units, extended by half the body size so the body fully leaves
		/// the screen before wrapping.
		/// </summary>
		protected Vector2 minPosition, maxPosition;
		protected TimeSpan delayDampingMax;
		protected TimeSpan delayDampingElapsed;
		/// <summary>
		/// While true, the body has zero linear damping; OnUpdate restores LinearDamping once
		/// delayDampingElapsed reaches delayDampingMax.
		/// </summary>
		protected bool delayDamping;
		/// <summary>
		/// applyBoost keeps boost applied every frame while touching a boost area; afterBoost makes
		/// OnUpdate apply it once more after separation.
		/// </summary>
		protected bool applyBoost;
		protected bool afterBoost;
		protected Vector2 boost;

		/// <summary>
		/// Constructor, initializes a new instance of the PlayerPhysicsComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
		/// <param name="rectangle">A Rectangle object.</param>
		/// <param name="world">A World object.</param>
        /// <param name="expressionCalculator">An ExpressionCalculator object.</param>
        public PlayerPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, world)
		{
            isJumpMode = (componentElement.Attribute("IsJumpMode") != null && bool.Parse(componentElement.Attribute("IsJumpMode").Value) == true);
            isPaddleMode = (componentElement.Attribute("IsPaddleMode") != null && bool.Parse(componentElement.Attribute("IsPaddleMode").Value) == true);
			isDead = false;
            isParalyzed = false;
			isInitialDataReported = false;
			isLifting = false;
			isStopped = false;
			// Wrapping defaults to on when the attribute is absent, unlike the other flags, which
			// default to off.
			isWrapEnabled = (componentElement.Attribute("IsWrapEnabled") == null || bool.Parse(componentElement.Attribute("IsWrapEnabled").Value) == true);
			endOnWrap = (componentElement.Attribute("EndOnWrap") != null && bool.Parse(componentElement.Attribute("EndOnWrap").Value) == true);
            ignoreGravity = (componentElement.Attribute("IgnoreGravity") != null && bool.Parse(componentElement.Attribute("IgnoreGravity").Value) == true);
			restitution = componentElement.Attribute("Restitution") == null ? 1.0f : float.Parse(componentElement.Attribute("Restitution").Value, GameUtilities.CultureInfo);
            friction = GameUtilities.GetFriction(componentElement);
			maxSpeed = componentElement.Attribute("MaxSpeed") == null ? 4.0f : float.Parse(componentElement.Attribute("MaxSpeed").Value, GameUtilities.CultureInfo);
			// With the default maxSpeed of 4.0 the threshold is 4.001.
			maxSpeedCompare = maxSpeed + 0.001f;
			maxBoost = componentElement.Attribute("MaxBoost") == null ? 12.0f : float.Parse(componentElement.Attribute("MaxBoost").Value, GameUtilities.CultureInfo);
			initialVelocity = Vector2.Zero;
			if (componentElement.Attribute("InitialVelocity") != null) initialVelocity = expressionCalculator.Vector2FromString(componentElement.Attribute("InitialVelocity").Value);
			delayDamping = false;
			if (componentElement.Attribute("DelayLinearDamping") != null)
			{
				delayDamping = true;
				// The attribute is a whole number of milliseconds, so "500" delays damping by half
				// a second.
				delayDampingMax = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("DelayLinearDamping").Value));
			}
			// Starting from the initial velocity means the first update reports no direction
			// change unless the body's velocity sign differs from it.
			previousVelocity = initialVelocity;
			int windowWidth = expressionCalculator.Calculate("WindowWidth");
            int playTop = expressionCalculator.Calculate("PlayTop");
            int playHeight = expressionCalculator.Calculate("PlayHeight");
            // Example: with HalfSize.X of 16 and windowWidth of 800, X wraps when the center goes
            // below -16 or reaches 816.
            minPosition = new Vector2(-(int)HalfSize.X, playTop - (int)HalfSize.Y);
            // The extra Scale term pushes the bottom bound one scaled unit further down than the
            // top bound is pushed up.
            maxPosition = new Vector2(windowWidth + (int)HalfSize.X, playTop + playHeight + (int)HalfSize.Y + (1.0f * Scale));
			applyBoost = false;
			afterBoost = false;
            boost = Vector2.Zero;

			Entity.MessageManager.AddMessageListener(MessageType.Move, this);
            Entity.MessageManager.AddMessageListener(MessageType.Jump, this);
			Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.AdjustPlayerPosition, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.PlayerMove, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.PlayerStop, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.PlayerBoost, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerBoostSingle, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.ParticlesMerging, this);
		}

		/// <summary>
		/// Initializes the physics properties of this component.
		/// </summary>
		public override void InitializePhysics()
		{
            // Paddle mode uses a rectangle of the full size; otherwise a circle whose radius is
            // half the width, so Size.Y does not shape the circle.
            if (isPaddleMode)
                Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
            else
                Body = BodyFactory.CreateCircle(World, ConvertUnits.ToSimUnits(Size.X / 2), 0.0f);

            Body.BodyType = BodyType.Dynamic;
			Body.Restitution = restitution;
            Body.Friction = friction;
			Body.FixedRotation = true;
			Body.CollisionCategories = PhysicsCategory.Player;
            Body.IgnoreGravity = ignoreGravity;
            // The body stays disabled until the first OnUpdate, so it does not move before the
            // initial size and direction are broadcast.
            Body.Enabled = false;
			Body.SleepingAllowed = true;
			Body.IgnoreCCD = true;
			Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
			Body.OnSeparation += Body_OnSeparation;
			Body.OnCollision += Body_OnCollision;
			Body.LinearVelocity = initialVelocity;

			// With delayed damping the body coasts undamped at first; OnUpdate assigns the
			// configured LinearDamping later.
			if (!delayDamping) Body.LinearDamping = LinearDamping;
			else Body.LinearDamping = 0.0f;

            base.InitializePhysics();
		}

		/// <summary>
		/// Updates the state of this component.
		/// </summary>
		/// <param name="gameTime">A GameTime object, provides a snapshot of timing values.</param>
        protected override void OnUpdate(SimpleGameTime gameTime)
		{
			if (delayDamping)
			{
				delayDampingElapsed += gameTime.ElapsedGameTime;

				if (delayDampingElapsed >= delayDampingMax)
				{
					delayDamping = false;
				    Body.LinearDamping = LinearDamping;
				}
			}

			if (applyBoost || afterBoost)
			{
				afterBoost = false;
				// Boost is scaled by frame time relative to GameUtilities.BaseFrameLength, so a
				// frame twice the base length gets twice the push.
				Move(boost * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength), true);
			}

			// Runs once, on the first update after InitializePhysics, enabling the body and giving
			// listeners the size and starting direction.
			if (!isInitialDataReported)
			{
				Body.Enabled = true;
				isInitialDataReported = true;
				Entity.MessageManager.SendBroadcast(MessageType.PlayerSize, Size);
				Entity.MessageManager.SendMessage(MessageType.DirectionXChanged, Body.LinearVelocity.X, this);
				Entity.MessageManager.SendMessage(MessageType.DirectionYChanged, Body.LinearVelocity.Y, this);
			}

			// Overspeed only arises from boosts, jumps or the physics step, since Move caps
			// ordinary input at maxSpeed.
			if (Body.LinearVelocity.Length() > maxSpeedCompare)
			{
				Vector2 vector = Body.LinearVelocity;
				float velocity = vector.Length();
                // Bleeds off 0.1 speed per base-length frame; for example a speed of 6.0 over one
                // base frame becomes 5.9, and this repeats until speed falls to maxSpeedCompare or
                // below.
                velocity = velocity - (0.1f * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength));
				vector.Normalize();
				vector *= velocity;

				// The overspeed is also capped at maxBoost, so no speed above maxBoost survives
				// this step.
				if (vector.Length() > maxBoost)
				{
					vector.Normalize();
					vector *= maxBoost;
				}

				Body.LinearVelocity = vector;
			}

			// Fires only when X becomes strictly positive from zero or less, or strictly negative
			// from zero or more; coming to rest at zero sends nothing.
			if ((previousVelocity.X <= 0.0f && Body.LinearVelocity.X > 0.0f) || (previousVelocity.X >= 0.0f && Body.LinearVelocity.X < 0.0f))
			{
				previousVelocity.X = Body.LinearVelocity.X;
				Entity.MessageManager.SendMessage(MessageType.DirectionXChanged, Body.LinearVelocity.X, this);
			}

            if ((previousVelocity.Y <= 0.0f && Body.LinearVelocity.Y > 0.0f) || (previousVelocity.Y >= 0.0f && Body.LinearVelocity.Y < 0.0f))
            {
                // The whole stored vector is replaced here, so this also refreshes the stored X
                // value.
                previousVelocity = Body.LinearVelocity;
                Entity.MessageManager.SendMessage(MessageType.DirectionYChanged, Body.LinearVelocity.Y, this);
            }

			// Display position is rounded to whole pixels from the simulated body position before
			// wrap checks use it.
			SetPosition(new Vector2((int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.X)), (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.Y))));

            // endOnWrap alone also enables the bound checks, even when wrapping is disabled.
            if (isWrapEnabled || endOnWrap)
			{
				bool isWrap = false;

				// The min checks run before the max checks; a body wrapped to maxPosition - 1 is
				// not caught again by the following >= maxPosition test.
				if (Position.Center.X < minPosition.X)
				{
					isWrap = true;
					SetPosition(new Vector2(maxPosition.X - 1, Position.Center.Y));
				}

				if (Position.Center.Y < minPosition.Y)
				{
					isWrap = true;
					SetPosition(new Vector2(Position.Center.X, maxPosition.Y - 1));
				}

				if (Position.Center.X >= maxPosition.X)
				{
					isWrap = true;
					SetPosition(new Vector2(minPosition.X, Position.Center.Y));
				}

				if (Position.Center.Y >= maxPosition.Y)
				{
					isWrap = true;
					SetPosition(new Vector2(Position.Center.X, minPosition.Y));
				}

				if (isWrap)
				{
					// Ending on wrap broadcasts Complete and returns before PositionChanged and
					// PlayerPositionChanged are sent, leaving the body's simulated position
					// unchanged.
					if (endOnWrap)
					{
						Entity.MessageManager.SendBroadcast(MessageType.Event, "Complete");
						return;
					}
					else
						Body.Position = new Vector2(ConvertUnits.ToSimUnits(Position.Center.X), ConvertUnits.ToSimUnits(Position.Center.Y));
				}
			}

			Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);
			Entity.MessageManager.SendBroadcast(MessageType.PlayerPositionChanged, Position);
		}

		/// <summary>
		/// Receives a component message.
		/// </summary>
		/// <param name="type">Type of the message.</param>
		/// <param name="data">Data of the message, an object.</param>
		public override void ReceiveMessage(MessageType type, object data)
		{
			if (type == MessageType.Move)
			{
				Vector2 direction = (Vector2)data;
				// Jump mode leaves vertical motion to gravity and Jump messages.
				if (isJumpMode) direction.Y = 0.0f;
				Move(direction, false);
			}
            else if (type == MessageType.Jump)
            {
                // A jump is allowed while on a lift or when vertical speed rounds to zero at four
                // decimals, meaning the body is resting.
                if (isJumpMode && (isLifting || Math.Round(Body.LinearVelocity.Y, 4) == 0))
                {
                    // calculates the step size, and also with a bit slack for a better feel of the gameplay
                    float stepSize = (float)Math.Sqrt(Math.Abs(Body.LinearVelocity.X) + (maxSpeed * 2.0f));

                    // reverse gravity direction, and normalizes the vector for uniformity
                    Vector2 vector = new Vector2(Body.LinearVelocity.X, -1.0f * maxSpeed * 2.0f);
                    // Example: X speed 0 and maxSpeed 4 give stepSize sqrt(8) ≈ 2.83 and direction
                    // (0, -1), so the final velocity is about (0, -7.07) after the 2.5 factor.
                    vector.Normalize();

                    // applies the stepsize to the vector
                    vector *= stepSize;

                    // applies the vector to the player object, but increase it a bit for a better jump arc
                    Body.LinearVelocity = new Vector2(vector.X * 2.5f, vector.Y * 2.5f);
                }
            }
			else if (type == MessageType.Kill)
			{
				// isDead stops all later Move calls; Body.Enabled false takes the body out of the
				// simulation.
				isDead = true;
				Body.LinearVelocity = Vector2.Zero;
				Body.Enabled = false;
			}

			base.ReceiveMessage(type, data);
		}

		/// <summary>
		/// Receives a broadcast message.
		/// </summary>
		/// <param name="type">Type of the message.</param>
		/// <param name="data">Data of the message, an object.</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			if (type == MessageType.AdjustPlayerPosition)
			{
				Vector2 value = (Vector2)data;
				// The offset is added to the current display center, then converted to simulation
				// units.
				Body.Position = ConvertUnits.ToSimUnits(Position.Center.X + value.X, Position.Center.Y + value.Y);
			}
            else if (type == MessageType.PlayerMove)
            {
                Move((Vector2)data, false);
            }
			else if (type == MessageType.PlayerBoost)
			{
				applyBoost = true;
				// The boost vector keeps being applied in OnUpdate until separation from a Boost
				// fixture clears applyBoost.
				boost = (Vector2)data;
			}
            else if (type == MessageType.PlayerBoostSingle)
            {
                // A single boosted Move, capped at maxBoost instead of maxSpeed.
                Move((Vector2)data, true);
            }
			else if (type == MessageType.PlayerStop)
			{
				// Nothing in this class clears isStopped, so every later Move call is ignored.
				isStopped = true;
				Body.LinearVelocity = Vector2.Zero;
			}
            else if (type == MessageType.ParticlesMerging)
            {
                Vector2 value = (Vector2)data;
                // The received point is treated as a top-left corner; adding half the size gives
                // the body center.
                value.X += Size.X / 2;
                value.Y += Size.Y / 2;
                Body.Position = ConvertUnits.ToSimUnits(value.X, value.Y);
            }

			base.ReceiveBroadcast(type, data);
		}

		/// <summary>
		/// Signals the end of a collision.
		/// </summary>
		/// <param name="fixtureA">The Fixture of this object.</param>
		/// <param name="fixtureB">The Fixture of the other object.</param>
		protected void Body_OnSeparation(Fixture fixtureA, Fixture fixtureB)
		{
			// Categories are compared for equality, so a fixture with combined category bits
			// matches none of these branches.
			if (fixtureB.CollisionCategories == PhysicsCategory.Paralyzer)
			{
				isParalyzed = false;
				Entity.MessageManager.SendMessage(MessageType.Paralyzed, isParalyzed, this);
			}
			else if (fixtureB.CollisionCategories == PhysicsCategory.Lift)
			{
				isLifting = false;
			}
			else if (fixtureB.CollisionCategories == PhysicsCategory.Boost)
			{
				applyBoost = false;
				afterBoost = true;
			}
		}

		/// <summary>
		/// Signals a collision.
		/// </summary>
		/// <param name="fixtureA">The Fixture of this object.</param>
		/// <param name="fixtureB">The Fixture of the other object.</param>
		/// <param name="contact">A Contact object.</param>
		/// <returns>True if this component is to collide with the other component otherwise not.</returns>
		protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
		{
			// Returning false for pellets and dark matter lets the player pass through them
			// without a physical response; other categories collide normally.
			if (fixtureB.CollisionCategories == PhysicsCategory.Paralyzer)
			{
				isParalyzed = true;
				Entity.MessageManager.SendMessage(MessageType.Paralyzed, isParalyzed, this);
			}
			else if (fixtureB.CollisionCategories == PhysicsCategory.Pellet)
			{
				return false;
			}
			else if (fixtureB.CollisionCategories == PhysicsCategory.DarkMatter)
			{
				return false;
			}
			else if (fixtureB.CollisionCategories == PhysicsCategory.Lift)
			{
				isLifting = true;
			}
			
			return true;
		}

		/// <summary>
		/// Adjusts the given speed so that it adhere to game dynamics.
		/// </summary>
		/// <param name="direction">A Vector2 object, the speed to adjust.</param>
		/// <param name="isBoost">If a value is given true then this method is called from boost mode.</param>
		protected void Move(Vector2 direction, bool isBoost)
		{
            // Input is dropped entirely while paralyzed, dead or stopped, and no Moved message is
            // sent.
            if (!isParalyzed && !isDead && !isStopped)
            {
                // Input is scaled down by 150; in jump mode while airborne it is divided by a
                // further 5 for weaker air control.
                direction /= 150.0f;
                if (isJumpMode && !isLifting && Math.Round(Body.LinearVelocity.Y, 4) != 0) direction /= 5.0f;
                Vector2 vector = Body.LinearVelocity;
                float velocity = vector.Length();
                vector.X = vector.X + direction.X;
                vector.Y = vector.Y + direction.Y;

                // Already above maxSpeed, the body is clamped to its current speed, so input can
                // steer but not accelerate; boosts clamp at maxBoost instead.
                if (isBoost || velocity > maxSpeed)
                {
                    float max = isBoost ? maxBoost : velocity;

                    if (vector.Length() > max)
                    {
                        vector.Normalize();
                        vector *= max;
                    }
                }
                else if (vector.Length() > maxSpeed)
                {
                    vector.Normalize();
                    vector *= maxSpeed;
                }

                Body.LinearVelocity = vector;

                Entity.MessageManager.SendMessage(MessageType.Moved, null, this);
            }
		}
	}
}
