/*
 * Emits a stream of particles from the entity's center at a fixed interval, with their size and
 * speed scaled by the entity's size. Once a Kill message arrives, it stops all updating and
 * drawing. The constructor picks the color from the optional PelletType attribute. Dead particles
 * are pruned from the list each time a new one is spawned.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    /// <summary>
    /// Spatial graphics component used to show the effect of a pellet
    /// </summary>
    public class PelletGraphicsComponent : GraphicsComponent
    {
        protected List<Particle> particles;
        protected TimeSpan timeElapsed, timeBetweenParticles;
        protected bool isDead = false;

        public PelletGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle,
                                      ContentManager content, SpriteBatch spriteBatch)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            particles = new List<Particle>();

            // The attribute is optional and lowercased, so "Photon" also matches. A missing or
            // empty value takes the default color, and any other value skips SetColor entirely.
            string pelletType = componentElement.Attribute("PelletType") == null ? null : componentElement.Attribute("PelletType").Value.ToLower();
            if (string.IsNullOrEmpty(pelletType))
                SetColor(0x56, 0xee, 0xf9);
            else if (pelletType == "photon")
                SetColor(0xf9, 0xee, 0xa0);

            timeElapsed = TimeSpan.Zero;
            // Spawns one particle every 5.4 base frames.
            timeBetweenParticles = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 6 * 0.9f);

            SetTexture("Motion");
            // Kill is received as a direct message, not a broadcast.
            this.Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
        }

        #region OnUpdate and OnDraw methods -----------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!isDead)
            {
                timeElapsed += gameTime.ElapsedGameTime;

                if (timeElapsed >= timeBetweenParticles)
                {
                    // The timer is reset to zero rather than reduced by the interval, so any
                    // overshoot past the interval is dropped.
                    timeElapsed = TimeSpan.Zero;
                    ParticleSettings particleSettings = new ParticleSettings(Position.Center);
                    // Example for a 12x12 entity: sizes run from 4 to 8 and velocity factors from
                    // 0.2 to 0.35. The minimum velocity scales with width and the maximum with
                    // height.
                    particleSettings.SizeMin = (int)Math.Round(Size.X * 2f / 6f);
                    particleSettings.SizeMax = (int)Math.Round(Size.X * 4f / 6f);
                    particleSettings.VelocityFactorMin = 0.2f * (Size.X / 12f);
                    particleSettings.VelocityFactorMax = 0.35f * (Size.Y / 12f);
                    particles.Add(new Particle(SpriteBatch, Texture, Color, particleSettings));

                    //delete dead particles
                    for (int i = particles.Count - 1; i >= 0; i--)
                    {
                        // Walking backward keeps RemoveAt from shifting items that have not been
                        // checked yet into an index already passed.
                        if (particles[i].IsDead)
                        {
                            particles.RemoveAt(i);
                        }
                    }
                }

                //update particles
                foreach (Particle particle in particles)
                {
                    particle.Update(gameTime);
                }
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            if (!isDead)
            {
                //draw particles
                foreach (Particle particle in particles)
                {
                    particle.Draw(gameTime);
                }
            }
        }
        #endregion

        #region ReceiveMessage method -----------------------------------------
        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.Kill)
            {
                isDead = true;
            }

            base.ReceiveMessage(type, data);
        }
        #endregion
    }
}
