/*
 * Moves four waypoint seekers along a fixed graph of 64 maze waypoints, drawing each with an
 * animated texture. Each seeker gets a kinematic physics body that follows it and broadcasts a
 * Kill message when it touches the player. The constructor builds the waypoint graph and places
 * the seekers. InitializePhysics then creates one body per seeker in the same order, so bodies[i]
 * always tracks seekers[i]. Each update advances the colour and texture animations, moves every
 * seeker and copies its position onto its body. Drawing renders each seeker as a 30 px square
 * centred on its position.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using ParticleManLibrary.Entities.Components.Spatial.Graphics;
using FarseerPhysics.Factories;
using FarseerPhysics.Dynamics.Contacts;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    /// <summary>
    /// Waypoint coordinates are expression strings evaluated in the constructor, so the maze is
    /// laid out around whatever PlayCenterX and PlayCenterY evaluate to.
    /// </summary>
    public class Maze1PhysicsComponent : PhysicsComponent
    {
        #region Instance variables

        /// <summary>
        /// Used by CreateWaypoints to turn coordinate expressions into vectors, so it must be
        /// assigned before that call.
        /// </summary>
        protected ExpressionCalculator expressionCalculator;
        protected SpriteBatch spriteBatch;
        protected Multicolor multicolor;
        protected MultiTexture multiTexture;
        /// <summary>
        /// size is the side in pixels of both the drawn square and the physics box. halfSize must
        /// stay size / 2 so the drawn square is centred on the body.
        /// </summary>
        protected int size, halfSize;
        /// <summary>
        /// Parallel to seekers: entry i follows seeker i. It stays null until InitializePhysics
        /// runs.
        /// </summary>
        protected IList<Body> bodies;
        /// <summary>
        /// Holds 64 points in ten rows. Indices are fixed by insertion order in CreateWaypoints,
        /// and both the seeker starts and the sibling links depend on them.
        /// </summary>
        protected IList<Waypoint> waypoints;
        protected IList<WaypointSeeker> seekers;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an renderable component.
        /// </summary>
        /// <param name="entity">Component's entity.</param>
        /// <param name="componentElement">Component's XML element.</param>
        /// <param name="world">Physics world.</param>
        /// <param name="content">Content manager.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        /// <param name="expressionCalculator">Expression calculator.</param>
        public Maze1PhysicsComponent(Entity entity, XElement componentElement, World world, ContentManager content, SpriteBatch spriteBatch,
            ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, new Rectangle(), world)
        {
            this.expressionCalculator = expressionCalculator;
            this.spriteBatch = spriteBatch;
            this.multicolor = Multicolor.LaserColor;
            this.multiTexture = new MultiTexture();
            // Both frames are registered with a 200 ms duration.
            multiTexture.AddTexture(content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Ghost1"), TimeSpan.FromMilliseconds(200));
            multiTexture.AddTexture(content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Ghost2"), TimeSpan.FromMilliseconds(200));

            size = 30;
            halfSize = 15;
            // CreateWaypoints must run before the seekers are built, because they take their
            // waypoints by index.
            CreateWaypoints();
            seekers = new List<WaypointSeeker>();
            // Waypoints 7 and 14 sit on the second row at x −360 and +360; 45 and 52 sit on the
            // eighth row at the same x offsets. In each pair, the left seeker starts heading Right
            // and the right seeker heads Left, so they move towards each other.
            seekers.Add(new WaypointSeeker(waypoints[7], WaypointSeekerDirection.Right));
            seekers.Add(new WaypointSeeker(waypoints[14], WaypointSeekerDirection.Left));
            seekers.Add(new WaypointSeeker(waypoints[45], WaypointSeekerDirection.Right));
            seekers.Add(new WaypointSeeker(waypoints[52], WaypointSeekerDirection.Left));
        }

        #endregion

        #region Methods

        public override void InitializePhysics()
        {
            // Creates one body per seeker in list order, so OnUpdate can pair them by index.
            bodies = new List<Body>();
            for (int i = 0; i < seekers.Count; i++)
            {
                // Farseer's rectangle is centred on the body position, so the 30 px box sits where
                // the sprite is drawn. The density of 0 does not matter for a kinematic body.
                Body body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(size), ConvertUnits.ToSimUnits(size), 0);
                // A kinematic body is not pushed by forces or contacts. OnUpdate moves it by
                // setting Position directly.
                body.BodyType = BodyType.Kinematic;
                body.Restitution = 0;
                body.Friction = 0;
                body.FixedRotation = true;
                body.IgnoreGravity = true;
                body.LinearVelocity = Vector2.Zero;
                body.LinearDamping = 0;
                // The body is in the Wall category and collides only with Player, so no other
                // category reaches the handler.
                body.CollisionCategories = PhysicsCategory.Wall;
                body.CollidesWith = PhysicsCategory.Player;
                body.SleepingAllowed = true;
                body.IgnoreCCD = true;
                body.Position = ConvertUnits.ToSimUnits(seekers[i].Position);
                // Each body attaches the handler separately, but all of them share
                // body_OnCollision.
                body.OnCollision += new OnCollisionEventHandler(body_OnCollision);
                bodies.Add(body);
            }

            base.InitializePhysics();
        }

        /// <summary>
        /// Each seeker moves first, and its body is then set to the new position, so the body and
        /// the sprite share one position in this frame.
        /// </summary>
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            multicolor.Update(gameTime);
            multiTexture.Update(gameTime);
            for (int i = 0; i < seekers.Count; i++)
            {
                seekers[i].Update(gameTime);
                // Seeker positions are in display pixels; ConvertUnits turns them into simulation
                // units for Farseer.
                bodies[i].Position = ConvertUnits.ToSimUnits(seekers[i].Position);
            }

            base.OnUpdate(gameTime);
        }

        /// <summary>
        /// In Farseer's handler, fixtureA belongs to this body and fixtureB to the other one. Only
        /// a fixture whose category is exactly Player triggers the broadcast; one with Player
        /// combined with other flags fails the equality test.
        /// </summary>
        private bool body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            if (fixtureB.CollisionCategories == PhysicsCategory.Player)
            {
                Entity.MessageManager.SendBroadcast(MessageType.Kill, null);
            }

            // Returning false tells Farseer to disable the contact, so the player passes through
            // while the Kill message is still sent.
            return false;
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            foreach (WaypointSeeker seeker in seekers)
            {
                // Shifting by halfSize turns the centre into the top-left corner. Example: a
                // seeker at (300, 200) is drawn from (285, 185) to (315, 215).
                Vector2 position = new Vector2(seeker.Position.X, seeker.Position.Y);
                position.X -= halfSize;
                position.Y -= halfSize;
                // The current animation frame is tinted with the current multicolour value. The
                // int casts truncate fractional positions.
                spriteBatch.Draw(multiTexture.Texture, new Rectangle((int)position.X, (int)position.Y, size, size), multicolor.Color);
            }

            base.OnDraw(gameTime);
        }

        /// <summary>
        /// Builds ten rows of waypoints from top to bottom, then links neighbours. Rows are v = 60
        /// px apart, except for the h1 = 80 px gap after the second row. The y offsets from
        /// PlayCenterY are therefore −280, −220, −140, −80, −20, 40, 100, 160, 220 and 280.
        /// </summary>
        protected void CreateWaypoints()
        {
            int v, h1, position;
            v = 60;
            h1 = 80;
            position = 0;

            waypoints = new List<Waypoint>();
            // The running offset is appended as text, so for position 140 the string reads
            // "PlayCenterX - 240, PlayCenterY - 280 + 140" and the calculator evaluates the sum.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 450, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 450, PlayCenterY - 280 + " + position)));
            position += v;
            // Second row, indices 6 to 15: the widest row, spanning x −450 to +450.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 450, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 450, PlayCenterY - 280 + " + position)));
            position += h1;
            // Third row, indices 16 to 21, placed after the larger h1 gap.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            position += v;
            // Fourth row, indices 22 to 25.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 360, PlayCenterY - 280 + " + position)));
            position += v;
            // Fifth row, indices 26 to 29.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            position += v;
            // Sixth row, indices 30 to 37.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 360, PlayCenterY - 280 + " + position)));
            position += v;
            // Seventh row, indices 38 to 43.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 360, PlayCenterY - 280 + " + position)));
            position += v;
            // Eighth row, indices 44 to 53, with the same x positions as the second row.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 450, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 360, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 450, PlayCenterY - 280 + " + position)));
            position += v;
            // Ninth row, indices 54 to 57.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 80, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            position += v;
            // Last row, indices 58 to 63, with the same x positions as the first row.
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 450, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX - 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 160, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 240, PlayCenterY - 280 + " + position)));
            waypoints.Add(new Waypoint(expressionCalculator.Vector2FromString("PlayCenterX + 450, PlayCenterY - 280 + " + position)));

            // Every link joins two points on the same row or in the same column, and each pair
            // appears once, listed from its lower index. Example: 0 (x −450, top row) links right
            // to 1 (x −240) and down to 6 (x −450, second row).
            waypoints[0].AddSibling(waypoints[1]);
            waypoints[0].AddSibling(waypoints[6]);
            waypoints[1].AddSibling(waypoints[8]);
            waypoints[2].AddSibling(waypoints[9]);
            // A same-row link can cross the centre: 2 (x −160) joins 3 (x +160) because the top
            // row has no points between them.
            waypoints[2].AddSibling(waypoints[3]);
            waypoints[3].AddSibling(waypoints[12]);
            waypoints[4].AddSibling(waypoints[5]);
            waypoints[4].AddSibling(waypoints[13]);
            waypoints[5].AddSibling(waypoints[15]);
            waypoints[6].AddSibling(waypoints[7]);
            waypoints[7].AddSibling(waypoints[8]);
            // A column link can skip rows that have no point at that x. 7 (x −360, second row)
            // joins 22 on the fourth row because the third row has no point at −360.
            waypoints[7].AddSibling(waypoints[22]);
            waypoints[8].AddSibling(waypoints[9]);
            waypoints[8].AddSibling(waypoints[16]);
            waypoints[9].AddSibling(waypoints[10]);
            waypoints[10].AddSibling(waypoints[11]);
            waypoints[10].AddSibling(waypoints[18]);
            waypoints[11].AddSibling(waypoints[12]);
            waypoints[11].AddSibling(waypoints[19]);
            waypoints[12].AddSibling(waypoints[13]);
            waypoints[13].AddSibling(waypoints[14]);
            waypoints[13].AddSibling(waypoints[21]);
            waypoints[14].AddSibling(waypoints[15]);
            waypoints[14].AddSibling(waypoints[25]);
            waypoints[16].AddSibling(waypoints[17]);
            waypoints[17].AddSibling(waypoints[18]);
            waypoints[17].AddSibling(waypoints[23]);
            waypoints[19].AddSibling(waypoints[20]);
            waypoints[20].AddSibling(waypoints[21]);
            waypoints[20].AddSibling(waypoints[24]);
            waypoints[22].AddSibling(waypoints[23]);
            waypoints[22].AddSibling(waypoints[30]);
            waypoints[23].AddSibling(waypoints[24]);
            waypoints[23].AddSibling(waypoints[27]);
            waypoints[24].AddSibling(waypoints[25]);
            waypoints[24].AddSibling(waypoints[28]);
            waypoints[25].AddSibling(waypoints[37]);
            waypoints[26].AddSibling(waypoints[27]);
            waypoints[26].AddSibling(waypoints[31]);
            waypoints[27].AddSibling(waypoints[32]);
            waypoints[28].AddSibling(waypoints[29]);
            waypoints[28].AddSibling(waypoints[35]);
            waypoints[29].AddSibling(waypoints[36]);
            waypoints[30].AddSibling(waypoints[31]);
            waypoints[30].AddSibling(waypoints[38]);
            waypoints[32].AddSibling(waypoints[33]);
            waypoints[33].AddSibling(waypoints[34]);
            waypoints[33].AddSibling(waypoints[40]);
            waypoints[34].AddSibling(waypoints[35]);
            waypoints[34].AddSibling(waypoints[41]);
            waypoints[36].AddSibling(waypoints[37]);
            waypoints[37].AddSibling(waypoints[43]);
            waypoints[38].AddSibling(waypoints[39]);
            waypoints[38].AddSibling(waypoints[45]);
            waypoints[39].AddSibling(waypoints[40]);
            waypoints[39].AddSibling(waypoints[47]);
            waypoints[41].AddSibling(waypoints[42]);
            waypoints[42].AddSibling(waypoints[43]);
            waypoints[42].AddSibling(waypoints[50]);
            waypoints[43].AddSibling(waypoints[52]);
            waypoints[44].AddSibling(waypoints[45]);
            waypoints[44].AddSibling(waypoints[58]);
            waypoints[45].AddSibling(waypoints[46]);
            waypoints[46].AddSibling(waypoints[47]);
            waypoints[46].AddSibling(waypoints[59]);
            waypoints[47].AddSibling(waypoints[48]);
            waypoints[48].AddSibling(waypoints[49]);
            waypoints[48].AddSibling(waypoints[55]);
            waypoints[49].AddSibling(waypoints[50]);
            waypoints[49].AddSibling(waypoints[56]);
            waypoints[50].AddSibling(waypoints[51]);
            waypoints[51].AddSibling(waypoints[52]);
            waypoints[51].AddSibling(waypoints[62]);
            waypoints[52].AddSibling(waypoints[53]);
            waypoints[53].AddSibling(waypoints[63]);
            waypoints[54].AddSibling(waypoints[55]);
            waypoints[54].AddSibling(waypoints[60]);
            waypoints[56].AddSibling(waypoints[57]);
            waypoints[57].AddSibling(waypoints[61]);
            waypoints[58].AddSibling(waypoints[59]);
            waypoints[59].AddSibling(waypoints[60]);
            waypoints[60].AddSibling(waypoints[61]);
            waypoints[61].AddSibling(waypoints[62]);
            // These final links chain 58 through 63 along the bottom row.
            waypoints[62].AddSibling(waypoints[63]);
        }
        #endregion
    }
}
