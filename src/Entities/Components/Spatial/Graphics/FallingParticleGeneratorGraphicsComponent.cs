/*
 * Emits particles from random points inside its rectangle, each flying outward from the center
 * faster the farther out it starts, and winds down after a "PreComplete" Event broadcast. OnUpdate
 * first advances the slowdown phase, which every BaseFrameLength ms trims the velocity scale and
 * adjusts the gap between particles. It then emits a particle whenever the gap has elapsed. After
 * 3400 ms of slowing, done is set and emission stops; particles are handed off as Particle
 * broadcasts rather than drawn here.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class FallingParticleGeneratorGraphicsComponent : GraphicsComponent
    {
        protected Microsoft.Xna.Framework.Vector2 playerPosition = Vector2.Zero;

        protected Vector2 center;
        protected Vector2 edgeDistance;

        protected Rectangle smallRectangle;
        
        /// <summary>
        /// TimeSpan between generation of particles.
        /// </summary>
        protected TimeSpan betweenMax;

        /// <summary>
        /// TimeSpan that has elapsed since last generated particle.
        /// </summary>
        protected TimeSpan betweenElapsed;

        /// <summary>
        /// TimeSpan for this component to slow down before finished.
        /// </summary>
        protected TimeSpan slowingMax;

        /// <summary>
        /// TimeSpan that has passed in slowing down phase.
        /// </summary>
        protected TimeSpan slowingElapsed;

        protected bool slowing;

        /// <summary>
        /// How much to change betweenMax and velocity with each iteration.
        /// </summary>
        protected TimeSpan incrementMax;

        protected TimeSpan incrementElapsed;

        protected float velocityFactor = 1;

        protected bool done;

        public FallingParticleGeneratorGraphicsComponent(Entity entity,
            XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch,
            World world) :
            base(entity, componentElement, rectangle, content, spriteBatch)
        {
            // Integer division truncates, so a rectangle at Left 0 with width 101 has a center X
            // of 50.
            center = new Vector2(Rectangle.Left + Rectangle.Width / 2, Rectangle.Top + Rectangle.Height / 2);
            edgeDistance = Vector2.Zero;

            smallRectangle = new Rectangle(
                (int)Math.Round(Rectangle.Left + Rectangle.Width * 0.2f),
                (int)Math.Round(Rectangle.Top + Rectangle.Height * 0.2f),
                (int)Math.Round(Rectangle.Width * 0.6f),
                (int)Math.Round(Rectangle.Height * 0.6f));

            // With no TimeBetween attribute the gap defaults to 1.9 base frame lengths; a given
            // value is read as milliseconds using the game's culture.
            float timeBetween = componentElement.Attribute("TimeBetween") == null ? (float)(GameUtilities.BaseFrameLength * 1.9) :
                float.Parse(componentElement.Attribute("TimeBetween").Value, GameUtilities.CultureInfo);
            betweenMax = TimeSpan.FromMilliseconds(timeBetween);
            betweenElapsed = TimeSpan.Zero;

            slowingMax = TimeSpan.FromMilliseconds(3400);
            slowingElapsed = TimeSpan.Zero;

            slowing = false;

            incrementMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength);
            incrementElapsed = TimeSpan.Zero;

            done = false;

            Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (slowing)
            {
                incrementElapsed += gameTime.ElapsedGameTime;

                if (incrementElapsed >= incrementMax)
                {
                    incrementElapsed = TimeSpan.Zero;

                    // Starting from 1, about 200 steps bring the scale to 0, where it is pinned,
                    // so particles emitted after that get zero velocity.
                    velocityFactor -= 0.005f;
                    if (velocityFactor <= 0) velocityFactor = 0;

                    betweenMax = TimeSpan.FromMilliseconds(betweenMax.TotalMilliseconds + .10f);
                }

                slowingElapsed += gameTime.ElapsedGameTime;

                // done is never cleared, so emission does not resume even if another PreComplete
                // arrives.
                if (slowingElapsed >= slowingMax)
                {
                    slowing = false;
                    done = true;
                }
            }

            if (!done)
            {
                betweenElapsed += gameTime.ElapsedGameTime;

                if (betweenElapsed >= betweenMax)
                {
                    // Resetting to zero drops any overshoot, so the real interval is the gap
                    // rounded up to whole updates.
                    betweenElapsed = TimeSpan.Zero;

                    // Spawn points stay 20 px inside every edge of the rectangle.
                    ParticleSettings settings = new ParticleSettings(new Vector2(
                        Random.Next(Rectangle.Left + 20, Rectangle.Right - 20), Random.Next(Rectangle.Top + 20, Rectangle.Bottom - 20)));

                    float x = 0;

                    // Horizontal speed is the offset from center divided by HalfSize.X, times 15:
                    // with HalfSize.X of 100, a point 50 px left of center gets x = -15 * 0.5 =
                    // -7.5.
                    if (settings.Position.X < center.X)
                    {
                        x = -15 * ((center.X - settings.Position.X) / HalfSize.X);
                    }
                    else
                    {
                        x = 15 * ((settings.Position.X - center.X) / HalfSize.X);
                    }

                    // The same rule with 11.25 applies vertically, so points above center move up
                    // (negative Y) and points below move down.
                    if (settings.Position.Y < center.Y)
                    {
                        settings.ManualVelocity =
                            new Vector2(x,
                                -11.25f * ((center.Y - settings.Position.Y) / HalfSize.Y));
                    }
                    else
                    {
                        settings.ManualVelocity =
                            new Vector2(x,
                                11.25f * ((settings.Position.Y - center.Y) / HalfSize.Y));
                    }

                    settings.UseManualVelocity = true;
                    // Scaling after the direction is fixed lets the slowdown shrink speed without
                    // turning particles.
                    settings.ManualVelocity *= velocityFactor;

                    settings.LifeOpacityFactor = 1.0f;

                    settings.LifeSpanMin = TimeSpan.FromMilliseconds(800);
                    settings.LifeSpanMax = TimeSpan.FromMilliseconds(800);

                    settings.SizeMin = 2;
                    settings.SizeMax = 4;
                    settings.SizeChange = 0.25f;

                    Entity.MessageManager.SendBroadcast(MessageType.Particle, new Particle(SpriteBatch, Texture, Color.White, settings));
                }
            }

            base.OnUpdate(gameTime);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Event)
            {
                // Data is cast to string, so Event broadcasts must carry a string or null; only
                // "PreComplete" matters here.
                if ((string)data == "PreComplete")
                {
                    slowing = true;
                }
            }

            base.ReceiveBroadcast(type, data);
        }
    }
}
