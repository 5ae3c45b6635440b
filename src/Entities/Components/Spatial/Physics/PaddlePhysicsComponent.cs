/*
 * Controls a paddle as a kinematic rectangle body that moves only horizontally in response to Move
 * messages. Its speed is capped, and after each physics step its position is clamped inside the
 * play area and copied back to the component. On contact with the player it broadcasts a
 * PlayerMove bounce based on where the player hit. The player's last position and half width come
 * from broadcasts that must arrive before a collision for the bounce test to use them. A Kill
 * broadcast stops and disables the body and turns Move into a no-op.
 */
using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using System.Xml.Linq;
using FarseerPhysics.Dynamics.Contacts;
using System;
using FarseerPhysics.Factories;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics {

    public class PaddlePhysicsComponent : PhysicsComponent {

        /// <summary>
        /// Cap on the length of the body's velocity in simulation units per second; for example, a
        /// velocity of (6, 0) is scaled to (5, 0).
        /// </summary>
        protected const float maxSpeed = 5.0f;
        protected bool isDead;
        protected bool isDisabled;
        protected Vector2 previousVelocity;

        /// <summary>
        /// Right edge of the play area used for clamping, computed once from the expression
        /// calculator's PlayRight value.
        /// </summary>
        protected int playRight;

        protected Position playerPosition;
        protected int playerWidthHalf;
        protected int paddleWidthHalf;

        public PaddlePhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, world) {

            isDead = false;
            isDisabled = false;
            previousVelocity = Vector2.Zero;

            playRight = expressionCalculator.Calculate("PlayRight");
            paddleWidthHalf = Rectangle.Width / 2;

            Entity.MessageManager.AddMessageListener(MessageType.Move, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.Kill, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerPositionChanged, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerSize, this);
        }

        public override void InitializePhysics() {

            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
            Body.BodyType = BodyType.Kinematic;

            Body.Restitution = 0;
            Body.Friction = 0;
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;
            Body.CollisionCategories = PhysicsCategory.Paddle;
            // The paddle only registers contacts with bodies in the Player category.
            Body.CollidesWith = PhysicsCategory.Player;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;

            Body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);

            Body.OnCollision += new OnCollisionEventHandler(Body_OnCollision);

            base.InitializePhysics();
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            Vector2 linearVelocity = Body.LinearVelocity;

            // cap velocity
            float speed = linearVelocity.Length();
            if (speed > maxSpeed) Body.LinearVelocity = (maxSpeed / speed) * linearVelocity;

            // so that the paddle doesn't hang in place between velocity direction switches
            if ((previousVelocity.X <= 0 && Body.LinearVelocity.X > 0) || (previousVelocity.X >= 0 && Body.LinearVelocity.X < 0)) {
                previousVelocity = Body.LinearVelocity;
            }

            if ((previousVelocity.Y <= 0 && Body.LinearVelocity.Y > 0) || (previousVelocity.Y >= 0 && Body.LinearVelocity.Y < 0)) {
                previousVelocity = Body.LinearVelocity;
            }

            // align position with body position
            SetPosition(new Vector2((int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.X)), (int)Math.Round(ConvertUnits.ToDisplayUnits(Body.Position.Y))));

            // keep paddle within bounds
            if (Position.Center.X < paddleWidthHalf + 10) {
                SetPosition(new Vector2(paddleWidthHalf + 10, Position.Center.Y));
                Body.Position = ConvertUnits.ToSimUnits(Position.Center);
            }
            else if (Position.Center.X >= playRight - (paddleWidthHalf + 10)) {
                SetPosition(new Vector2(playRight - (paddleWidthHalf + 10), Position.Center.Y));
                Body.Position = ConvertUnits.ToSimUnits(Position.Center);
            }

            // send new position to graphics component
            Entity.MessageManager.SendMessage(MessageType.PositionChanged, Position, this);
        }

        public override void ReceiveMessage(MessageType type, object data) {
            if (type == MessageType.Move) {
                Move((Vector2)data);
            }
            base.ReceiveMessage(type, data);
        }

        public override void ReceiveBroadcast(MessageType type, object data) {

            if (type == MessageType.Kill) {
                isDead = true;

                Body.LinearVelocity = Vector2.Zero;
                Body.Enabled = false;
            }
            else if (type == MessageType.PlayerPositionChanged) {
                playerPosition = (Position)data;
            }
            else if (type == MessageType.PlayerSize) {
                // Stores half the broadcast player width, rounded, for the overlap test in the
                // collision handler.
                playerWidthHalf = (int)Math.Round(((Vector2)data).X / 2.0f);
            }
            base.ReceiveBroadcast(type, data);
        }

        protected void Move(Vector2 force) {

            if (!isDead) {
                // The input is divided by 60 and added to the current X velocity, and vertical
                // velocity is forced to 0. For example, a force of (120, 0) adds 2 to the X
                // velocity.
                force /= 60.0f;
                Body.LinearVelocity = new Vector2(Body.LinearVelocity.X + force.X, 0.0f);

                //cap velocity
                Vector2 linearVelocity = Body.LinearVelocity;
                float speed = linearVelocity.Length();
                if (speed > maxSpeed) Body.LinearVelocity = (maxSpeed / speed) * linearVelocity;
            }
        }

        protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact) {

            // Positive dx means the player's center is to the right of the paddle's center.
            float dx = playerPosition.Center.X - Position.Center.X;

            // The bounce applies only while the centers are closer than the two half widths
            // combined. The horizontal push grows with the offset: dx of 10 gives (70, -150).
            if (!isDisabled && Math.Abs(dx) < paddleWidthHalf + playerWidthHalf) { 
                Entity.MessageManager.SendBroadcast(MessageType.PlayerMove, new Vector2(dx * 7, -150));
            }
            else {
                // Once a contact fails the overlap test, the flag stays set, and this component
                // never sends PlayerMove again.
                isDisabled = true;
            }

            // Returning false tells the physics engine to ignore the contact, so the paddle never
            // pushes the player physically; the bounce comes only from the broadcast.
            return false;
        }
    }
}
