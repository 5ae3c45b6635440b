/*
 * Keeps a list of particles: each update drops dead ones and updates the rest, and each draw draws
 * all of them. The center field is read from the PlayCenterX and PlayCenterY expressions at
 * construction.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class PoofGraphicsComponent : GraphicsComponent
    {
        protected Game game;
        protected bool isDone;
        protected List<Particle> particles;
        protected Vector2 center;

        public PoofGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator, Game game)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            this.game = game;
            isDone = false;
            particles = new List<Particle>();
            center = new Vector2(expressionCalculator.Calculate("PlayCenterX"), expressionCalculator.Calculate("PlayCenterY"));

            SetTexture("Motion");
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // Particles freeze while the game window is inactive.
            if (!game.IsActive) return;

            // Update Particles
            if (particles.Count > 0)
            {
                // Walking backward lets RemoveAt run without skipping the element that shifts into
                // the removed index. Removal happens before the foreach because changing a List
                // during foreach throws.
                for (int i = particles.Count - 1; i >= 0; i--) if (particles[i].IsDead) particles.RemoveAt(i);
                foreach (Particle particle in particles) particle.Update(gameTime);
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            // Draw Particles
            if (particles.Count > 0)
            {
                foreach (Particle particle in particles) particle.Draw(gameTime);
            }

            base.OnDraw(gameTime);
        }
    }
}
