/*
 * Emits small grey particles on a fixed timer at random points inside the component's rectangle.
 * Each particle is sent by broadcast message, with its direction and speed scaled by the physics
 * world's gravity. The base graphics update runs after the emission check on every update.
 */
using System;
using System.Xml.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    /// <summary>
    /// Graphics component which generates small particles affected by gravity.
    /// </summary>
    public class GravityParticleGeneratorGraphicsComponent : GraphicsComponent
    {
        #region Instance variables

        protected Vector2 gravity;
        protected Color color;
        protected TimeSpan betweenMax, betweenElapsed;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a gravity particle generator graphics component.
        /// </summary>
        /// <param name="entity">Component's entity.</param>
        /// <param name="componentElement">Component's XML element.</param>
        /// <param name="rectangle">Rectangle defining position.</param>
        /// <param name="content">Content manager.</param>
        /// <param name="spriteBatch">Sprite batch.</param>
        public GravityParticleGeneratorGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content,
            SpriteBatch spriteBatch, World world) :
            base(entity, componentElement, rectangle, content, spriteBatch)
        {
            // Gravity is copied once here, so later changes to the world's gravity do not affect
            // new particles.
            gravity = world.Gravity;
            color = new Color(100, 100, 100);
            // TimeBetween is in milliseconds. Without it the interval is 1.9 times
            // GameUtilities.BaseFrameLength.
            float betweenMaxMillis = componentElement.Attribute("TimeBetween") == null ? (float)(GameUtilities.BaseFrameLength * 1.9) :
                float.Parse(componentElement.Attribute("TimeBetween").Value, GameUtilities.CultureInfo);
            betweenMax = TimeSpan.FromMilliseconds(betweenMaxMillis);
            betweenElapsed = TimeSpan.Zero;
        }

        #endregion

        #region Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            betweenElapsed += gameTime.ElapsedGameTime;
            // Example: with TimeBetween "50" and 16.7 ms frames, elapsed time reaches 16.7, 33.4
            // and then 50.1, so a particle is emitted on the third update. Resetting to zero drops
            // the leftover time, so at most one particle is emitted per update.
            if (betweenElapsed >= betweenMax)
            {
                betweenElapsed = TimeSpan.Zero;
                // Spawn points lie at least 20 px inside each edge. If the rectangle is under 40
                // px wide or tall, the lower bound exceeds the upper one and Random.Next throws.
                ParticleSettings particleSettings = new ParticleSettings(new Vector2(Random.Next(Rectangle.Left + 20, Rectangle.Right - 20),
                    Random.Next(Rectangle.Top + 20, Rectangle.Bottom - 20)));
                particleSettings.LifeOpacityFactor = 0.4f;
                particleSettings.LifeSpanMin = TimeSpan.FromMilliseconds(500);
                particleSettings.LifeSpanMax = TimeSpan.FromMilliseconds(700);
                particleSettings.SizeMin = 8;
                particleSettings.SizeMax = 12;
                particleSettings.Direction = gravity;
                // Scaling both factors by the gravity magnitude makes particle speed follow the
                // strength of gravity as well as its direction.
                particleSettings.VelocityFactorMin *= gravity.Length();
                particleSettings.VelocityFactorMax *= gravity.Length();
                Entity.MessageManager.SendBroadcast(MessageType.Particle, new Particle(SpriteBatch, Texture, color, particleSettings));
            }

            base.OnUpdate(gameTime);
        }

        #endregion
    }
}
