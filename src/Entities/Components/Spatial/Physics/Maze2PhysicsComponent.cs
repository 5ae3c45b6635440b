/*
 * Moves a single 60-pixel square through a chain of waypoints laid out around the play center, and
 * turns any contact with the player into a Kill broadcast. The constructor builds the waypoints
 * and one seeker that starts at waypoint 5. InitializePhysics then creates one body per seeker.
 * Each OnUpdate advances the seekers and copies their positions onto the bodies by index, so the
 * two lists must keep the same length and order. OnDraw renders each seeker as a square in the
 * animated laser color.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ParticleManLibrary.Entities.Components.Spatial.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    public class Maze2PhysicsComponent : PhysicsComponent
    {        
        #region constructor ---------------------------------------------------
        public Maze2PhysicsComponent(Entity entity, XElement componentElement, World world,
            ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, new Rectangle(), world)
        {
            this.expressionCalculator = expressionCalculator;

            this.spriteBatch = spriteBatch;
            multicolor = Multicolor.LaserColor;
            texture = content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Motion");
            size = 60;
            halfSize = size / 2;

            // The waypoints must exist before the seeker list indexes into them.
            CreateWaypoints();

            // Index 5 is the top-row point at PlayCenterX - 74, PlayCenterY - 70.
            seekers = new List<WaypointSeeker>
                {
                    new WaypointSeeker(waypoints[5], WaypointSeekerDirection.Right),
                };
        }
        #endregion

        #region member vars ---------------------------------------------------
        protected ExpressionCalculator expressionCalculator;
        protected SpriteBatch spriteBatch;
        protected Multicolor multicolor;
        protected Texture2D texture;
        protected int size, halfSize;
        protected IList<Body> bodies;
        protected IList<Waypoint> waypoints;
        protected IList<WaypointSeeker> seekers;
        #endregion

        #region InitializePhysics method --------------------------------------
        public override void InitializePhysics()
        {
            bodies = new List<Body>();

            for (int i = 0; i < seekers.Count; i++)
            {
                // The body matches the 60-pixel drawn square once pixels are converted to
                // simulation units.
                Body body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(size), ConvertUnits.ToSimUnits(size), 0f);
                body.BodyType = BodyType.Dynamic;
                body.Restitution = 0f;
                body.Friction = 0f;
                body.FixedRotation = true;
                body.IgnoreGravity = true;
                body.LinearVelocity = Vector2.Zero;
                body.LinearDamping = 0f;
                // Being a Wall that collides only with Player, the body ignores everything else in
                // the world.
                body.CollisionCategories = PhysicsCategory.Wall;
                body.CollidesWith = PhysicsCategory.Player;
                body.SleepingAllowed = true;
                body.IgnoreCCD = true;
                // Starting the body at the seeker's position keeps the body and the drawing
                // aligned before the first update.
                body.Position = ConvertUnits.ToSimUnits(seekers[i].Position);
                body.OnCollision += body_OnCollision;
                bodies.Add(body);
            }

            base.InitializePhysics();
        }
        #endregion

        #region OnUpdate method -----------------------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            multicolor.Update(gameTime);

            for (int i = 0; i < seekers.Count; i++)
            {
                seekers[i].Update(gameTime);
                // The position is set directly each frame rather than driven by velocity, so the
                // body follows the seeker's path exactly, whatever the simulation did to it in
                // between.
                bodies[i].Position = ConvertUnits.ToSimUnits(seekers[i].Position);
            }
            
            base.OnUpdate(gameTime);
        }
        #endregion

        #region body OnCollision ----------------------------------------------
        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, FarseerPhysics.Dynamics.Contacts.Contact contact)
        {
            // In Farseer, fixtureA is this body's own fixture and fixtureB is the other one. Only
            // contacts with the player send Kill.
            if (fixtureB.CollisionCategories == PhysicsCategory.Player)
            {
                this.Entity.MessageManager.SendBroadcast(MessageType.Kill, null);
            }

            // Returning false tells Farseer to disable the contact, so the player passes through
            // without a collision response.
            return false;
        }
        #endregion
        
        #region OnDraw methods ------------------------------------------------
        protected override void OnDraw(SimpleGameTime gameTime)
        {
            foreach (WaypointSeeker seeker in seekers)
            {
                Vector2 position = new Vector2(seeker.Position.X, seeker.Position.Y);
                // Subtracting halfSize centers the square on the seeker. With size 60, a seeker at
                // (400, 300) is drawn at (370, 270, 60, 60).
                position.X -= halfSize;
                position.Y -= halfSize;
                spriteBatch.Draw(texture, new Rectangle((int)position.X, (int)position.Y, size, size), multicolor.Color);
            }

            base.OnDraw(gameTime);
        }
        #endregion
        
        protected void CreateWaypoints()
        {
            // Coordinates are expressions that the ExpressionCalculator evaluates against
            // PlayCenterX and PlayCenterY, so the maze moves with the play area.
            waypoints = new List<Waypoint>();
            
            //top row
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 390, PlayCenterY - 234"))); //top left corner
            // The top row zigzags from left to right between PlayCenterY - 234 and PlayCenterY -
            // 70, at x offsets of 390, 230 and 74 on each side of the center.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 390, PlayCenterY - 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 230, PlayCenterY - 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 230, PlayCenterY - 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 74, PlayCenterY - 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 74, PlayCenterY - 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 74, PlayCenterY - 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 74, PlayCenterY - 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 230, PlayCenterY - 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 230, PlayCenterY - 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 390, PlayCenterY - 70")));
            
            //middle row
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 390, PlayCenterY + 70")));
            // The middle row runs back from right to left between PlayCenterY + 70 and PlayCenterY
            // + 234, and ends at index 21 in the bottom-left corner.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 230, PlayCenterY + 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 230, PlayCenterY + 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 74, PlayCenterY + 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 74, PlayCenterY + 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 74, PlayCenterY + 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 74, PlayCenterY + 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 230, PlayCenterY + 234")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 230, PlayCenterY + 70")));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 390, PlayCenterY + 70")));
            // After the last add, a loop links each waypoint to the next by index, forming one
            // open chain of 22 points from 0 to 21.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 390, PlayCenterY + 234")));

            //connect waypoints
            for (int i = 0; i < waypoints.Count - 1; i++)
                waypoints[i].AddSibling(waypoints[i + 1]);
        }
    }
}
