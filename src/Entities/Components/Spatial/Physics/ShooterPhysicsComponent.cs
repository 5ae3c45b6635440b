/*
 * Fires rectangular kinematic bodies from the component's center at a fixed interval, each moving
 * with a constant velocity taken from the Direction attribute. A body is removed once it leaves
 * the window enlarged by twice the shot size on every side. Shots can kill the player on contact,
 * or act as lifts that collide with the player without that handler. The Preinitialize attribute
 * fast-forwards the world before play so shots are already spread along their path. Those shots
 * stay disabled between InitializePhysics and PostInitialize.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ParticleManLibrary.Entities.Components.Spatial.Graphics;
using FarseerPhysics.Dynamics;
using System.Xml.Linq;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using System;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics {

    public class ShooterPhysicsComponent : PhysicsComponent {

        protected SpriteBatch spriteBatch;
        protected Texture2D texture;
        protected Multicolor multicolor;
        protected Vector2 windowSize;

        protected IList<Body> bodies;
        protected Vector2 direction;
        protected Vector2 minPosition;
        protected Vector2 maxPosition;
        protected bool isDeadly;
        protected bool isLift;
        protected float restitution;
        protected float friction;

        protected TimeSpan preinitialize;
        protected TimeSpan intervalMax;
        protected TimeSpan intervalElapsed;
        protected float intervalStep;

        public ShooterPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world, ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, world) {

            this.spriteBatch = spriteBatch;

            texture = content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Motion");
            // A missing Color attribute falls back to white; the multicolor is advanced every
            // update and used to tint each shot.
            multicolor = componentElement.Attribute("Color") == null ? Multicolor.Parse("255,255,255") : Multicolor.Parse(componentElement.Attribute("Color").Value);
            windowSize = new Vector2(expressionCalculator.Calculate("WindowWidth"), expressionCalculator.Calculate("WindowHeight"));

            // Bounds extend two shot sizes beyond each window edge. For example, 10 by 10 shots in
            // an 800 by 480 window are kept between (-20, -20) and (820, 500), so they leave the
            // screen completely before removal.
            minPosition = new Vector2(-((int)Size.X * 2), -((int)Size.Y * 2));
            maxPosition = new Vector2((int)windowSize.X + Size.X * 2, (int)windowSize.Y + Size.Y * 2);

            isDeadly = componentElement.Attribute("IsDeadly") != null && bool.Parse(componentElement.Attribute("IsDeadly").Value);
            isLift = componentElement.Attribute("IsLift") != null && bool.Parse(componentElement.Attribute("IsLift").Value);
            // With no Restitution attribute, lifts get 0 and other shots get 1.
            restitution = componentElement.Attribute("Restitution") == null ? (isLift ? 0.0f : 1.0f) : float.Parse(componentElement.Attribute("Restitution").Value, GameUtilities.CultureInfo);
            friction = GameUtilities.GetFriction(componentElement);
            // Direction and Interval have no default, so the component's element must carry both
            // attributes.
            direction = expressionCalculator.UncalculatedVector2FromString(componentElement.Attribute("Direction").Value);

            preinitialize = componentElement.Attribute("Preinitialize") == null ? TimeSpan.Zero : TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Preinitialize").Value));
            intervalMax = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Interval").Value));
            intervalElapsed = TimeSpan.Zero;
            // Length in milliseconds of each simulated physics step used during preinitialization.
            intervalStep = 100;

            bodies = new List<Body>();
        }

        public override void InitializePhysics() {

            TimeSpan preinitializeElapsed = TimeSpan.Zero;
            // Each pass simulates one interval in 100 ms steps and then spawns through OnUpdate.
            // For example, Preinitialize 1000 with Interval 400 runs three passes, the totals
            // after each being 400, 800 and 1200, and each pass makes four 0.1 second steps.
            while (preinitializeElapsed < preinitialize) {

                preinitializeElapsed += intervalMax;
                // Messages are locked while the world is stepped here. World.Step advances every
                // body in the world, not just this component's shots.
                Entity.MessageManager.Lock();

                for (float elapsed = 0.0f; elapsed < intervalMax.TotalMilliseconds; elapsed += intervalStep) {
                    World.Step((float)(intervalStep * 0.001)); // logic update
                }

                Entity.MessageManager.Unlock();
                // Passing exactly the interval as elapsed time makes OnUpdate spawn a new shot and
                // drop any that already left the bounds.
                OnUpdate(new SimpleGameTime(false) { ElapsedGameTime = intervalMax });
            }

            // Shots made during preinitialization stay frozen until PostInitialize enables them
            // again.
            foreach (Body body in bodies)
                body.Enabled = false;

            base.InitializePhysics();
        }

        public override void PostInitialize() {

            foreach (Body body in bodies)
                body.Enabled = true;

            base.PostInitialize();
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            multicolor.Update(gameTime);

            intervalElapsed += gameTime.ElapsedGameTime;
            // The timer restarts from zero instead of carrying the overshoot, so the gap between
            // shots rounds up to whole updates.
            if (intervalElapsed >= intervalMax) {

                intervalElapsed = TimeSpan.Zero;

                // Every shot gets a new body of the component's size, placed at its center, with
                // its velocity set directly to the Direction value and no damping.
                Body body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0.0f);
                body.BodyType = BodyType.Kinematic;

                body.Restitution = restitution;
                body.Friction = friction;

                body.FixedRotation = true;
                body.IgnoreGravity = true;
                body.LinearDamping = 0.0f;
                body.CollisionCategories = isLift ? PhysicsCategory.Lift : PhysicsCategory.Shot;
                body.CollidesWith = PhysicsCategory.Player;
                body.SleepingAllowed = true;
                body.IgnoreCCD = true;

                body.Position = ConvertUnits.ToSimUnits(Position.Center.X, Position.Center.Y);
                body.LinearVelocity = direction;

                if (isDeadly) {
                    // The kill handler is attached only to deadly shots; other shots, lifts
                    // included, get no collision handler.
                    body.OnCollision += new OnCollisionEventHandler(body_OnCollision);
                }

                bodies.Add(body);
            }

            for (int i = 0; i < bodies.Count; i++) {
                Vector2 position = ConvertUnits.ToDisplayUnits(bodies[i].Position);
                if (position.X < minPosition.X || position.X >= maxPosition.X || position.Y < minPosition.Y || position.Y >= maxPosition.Y) {
                    World.RemoveBody(bodies[i]);
                    bodies.RemoveAt(i);
                    // Stepping back after RemoveAt makes the next shot, which moved into index i,
                    // get checked too.
                    i--;
                }
            }

            base.OnUpdate(gameTime);
        }

        bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact) {
            // The kill broadcast is sent only when the other fixture is in the Player category.
            if (isDeadly && fixtureB.CollisionCategories == PhysicsCategory.Player) {
                Entity.MessageManager.SendBroadcast(MessageType.Kill, null);
            }
            // Returning false makes the physics engine ignore the contact, so a deadly shot passes
            // through the player instead of pushing it.
            return false;
        }

        protected override void OnDraw(SimpleGameTime gameTime) {

            for (int i = 0; i < bodies.Count; i++) {
                Vector2 position = ConvertUnits.ToDisplayUnits(bodies[i].Position);
                // The body position is the shot's center, so half the size is subtracted to get
                // the top-left corner.
                position.X -= HalfSize.X;
                position.Y -= HalfSize.Y;
                // The drawn rectangle is 1 pixel larger than the body on every side.
                spriteBatch.Draw(texture, new Rectangle((int)position.X - 1, (int)position.Y - 1, (int)Size.X + 2, (int)Size.Y + 2), multicolor.Color);
            }

            base.OnDraw(gameTime);
        }
    }
}
