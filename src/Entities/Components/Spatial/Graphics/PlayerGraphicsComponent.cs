/*
 * Draws the player sprite and the visual effects that messages switch on and off: a red and white
 * flash for a countdown, an alpha pulse while paralyzed or frozen, a small random shake while
 * rumbling, and centered speech text above the player. When killed, it hides the sprite and bursts
 * it into 52 square particles kept and drawn here. On the final boss collision it hides the
 * sprite, tells sibling components to hide, and hands the particles, tagged with merge IDs, to a
 * particle system through broadcasts. It shows the sprite again when a ParticlesMerged broadcast
 * arrives. Update advances the timers and particles, and Draw renders with the state they
 * produced.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics {

    public class PlayerGraphicsComponent : GraphicsComponent {

        protected ExpressionCalculator expressionCalculator;

        protected SpriteFont font;
        protected Texture2D particleTexture;
        protected List<Particle> particles;
        protected float colorAlpha;
        protected Color color;
        protected Color flashingColor;

        protected TimeSpan countdownMax;
        /// <summary>
        /// Twice countdownMax: past countdownMax the color turns white, and past this value it
        /// turns back to the flashing color and the timer restarts.
        /// </summary>
        protected TimeSpan countdownMaxDouble; // to prevent fluctuation
        protected TimeSpan countdownElapsed;
        protected bool isCountdown;

        protected TimeSpan paralyzedMax;
        protected TimeSpan paralyzedElapsed;
        protected bool isParalyzed;
        protected bool isFrozen;
        /// <summary>
        /// Cleared by Kill and BossCollisionFinal and set again only by ParticlesMerged; particles
        /// are still drawn while this is false.
        /// </summary>
        protected bool isVisible = true;

        protected TimeSpan rumbleMax;
        protected TimeSpan rumbleElapsed;
        protected bool isRumbling;
        protected Vector2 rumbleAdjust;

        protected bool isTalking;
        protected string talkingText;

        public PlayerGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, content, spriteBatch) {

            this.expressionCalculator = expressionCalculator;

            particles = new List<Particle>();

            // Each time this much game time passes, the alpha toggles between 1.0 and 0.5.
            paralyzedMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength - 0.5);
            paralyzedElapsed = TimeSpan.Zero;
            isParalyzed = false;
            isFrozen = false;

            // A new random shake offset is chosen each time this much game time has passed, so the
            // offset stays in place across several frames.
            rumbleMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 2.0 * 0.95f);
            rumbleElapsed = TimeSpan.Zero;
            isRumbling = false;
            rumbleAdjust = Vector2.Zero;

            isTalking = false;
            talkingText = null;

            colorAlpha = 1.0f;
            color = Color.White;
            flashingColor = new Color(255, 150, 150);
            countdownMax = TimeSpan.FromMilliseconds(100);
            countdownMaxDouble = TimeSpan.FromMilliseconds(200);
            countdownElapsed = TimeSpan.Zero;
            isCountdown = false;

            Entity.MessageManager.AddMessageListener(MessageType.PositionChanged, this);
            Entity.MessageManager.AddMessageListener(MessageType.Countdown, this);
            Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
            Entity.MessageManager.AddMessageListener(MessageType.Paralyzed, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerFrozen, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerTalking, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.BossCollisionFinal, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ParticlesMerged, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.Rumble, this);

            SetTexture("Player");
            font = Content.Load<SpriteFont>(GameUtilities.FontPath + "Atari20");
            particleTexture = Content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Motion");
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            // Trace with the 100 and 200 ms limits: the countdown starts in the flashing color,
            // turns white once more than 100 ms has passed, and turns back to the flashing color
            // with the timer reset once more than 200 ms has passed. This gives about 100 ms of
            // each color.
            if (isCountdown) { // constantly flashes to red
                countdownElapsed += gameTime.ElapsedGameTime;
                if (countdownElapsed > countdownMax) {
                    if (countdownElapsed > countdownMaxDouble) { // to prevent fluctuation
                        color = flashingColor;
                        countdownElapsed = TimeSpan.Zero;
                    }
                    else {
                        color = Color.White;
                    }
                }
            }

            // Frozen and paralyzed share one timer and one alpha, so either flag keeps the pulse
            // running.
            if (isParalyzed || isFrozen) { // fades in and out
                paralyzedElapsed += gameTime.ElapsedGameTime;
                if (paralyzedElapsed >= paralyzedMax) {
                    paralyzedElapsed = TimeSpan.Zero;
                    // The alpha only ever takes the values 1.0 and 0.5, so this exact comparison
                    // picks the other value.
                    if (colorAlpha == 1.0f) colorAlpha = 0.5f; else colorAlpha = 1.0f;
                }
            }

            if (isRumbling) { // shaking effect
                rumbleElapsed += gameTime.ElapsedGameTime;
                if (rumbleElapsed >= rumbleMax) {
                    rumbleElapsed = TimeSpan.Zero;
                    // Random.Next excludes its upper bound, so each axis offset is one of -2, -1,
                    // 0 or 1 pixels.
                    rumbleAdjust = new Vector2(Random.Next(-2, 2), Random.Next(-2, 2));
                }
            }

            // update particle lists
            if (particles.Count > 0) {
                // Walks backwards so that RemoveAt does not shift any index that has not been
                // checked yet.
                for (int i = particles.Count - 1; i >= 0; i--)
                    if (particles[i].IsDead)
                        particles.RemoveAt(i);
                foreach (Particle particle in particles) particle.Update(gameTime);
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime) {

            if (isVisible) {

                if (isRumbling) {
                    // The shake offset is added only while rumbling, so the stored offset is
                    // ignored once rumbling stops.
                    SpriteBatch.Draw(Texture, Position.Motion + rumbleAdjust, null, color * colorAlpha, 0.0f, Vector2.Zero, Scale / 2.58f, SpriteEffects.None, 0.0f);
                }
                else {
                    SpriteBatch.Draw(Texture, Position.Motion, null, color * colorAlpha, 0.0f, Vector2.Zero, Scale / 2.58f, SpriteEffects.None, 0.0f);
                }

                if (isTalking) { // above the player
                    // The text is centered on the player's center X and placed 40 pixels above the
                    // top of the sprite.
                    SpriteBatch.DrawString(font, talkingText, expressionCalculator.GetHorizontallyCenteredTextPosition(font, talkingText, new Vector2(Position.Center.X, Position.Motion.Y - 40)), Color.White);
                }
            }

            if (particles.Count > 0) {
                foreach (Particle particle in particles) particle.Draw(gameTime);
            }
        }

        public override void ReceiveMessage(MessageType type, object data) {

            if (type == MessageType.PositionChanged) {
                SetPosition((Position)data);
            }
            else if (type == MessageType.Countdown) {
                // A repeated message with the same value returns early, so it neither restarts the
                // flash timer nor resets the color.
                if (isCountdown == (bool)data) return;
                countdownElapsed = TimeSpan.Zero;
                isCountdown = (bool)data;
                if (isCountdown) color = flashingColor; else color = Color.White;
            }
            else if (type == MessageType.Kill) {
                isVisible = false;
                // False keeps the burst in this component's own list, where the particles fade out
                // by opacity and are drawn even though the sprite is hidden.
                CreateParticles(false);
            }
            else if (type == MessageType.Paralyzed) {
                isParalyzed = (bool)data;
                // The alpha is reset to full and the timer restarted, so the pulse always begins
                // from an opaque sprite and stopping never leaves it half transparent.
                colorAlpha = 1.0f;
                paralyzedElapsed = TimeSpan.Zero;
            }

            base.ReceiveMessage(type, data);
        }

        public override void ReceiveBroadcast(MessageType type, object data) {

            if (type == MessageType.BossCollisionFinal) {
                isVisible = false;
                Entity.MessageManager.SendMessage(MessageType.Hide, null, this);
                // True sends the particles out through broadcasts with merge IDs instead of
                // keeping them here; the sprite reappears only when ParticlesMerged arrives.
                CreateParticles(true);
            }
            else if (type == MessageType.ParticlesMerged) {
                isVisible = true;
                Entity.MessageManager.SendMessage(MessageType.Show, null, this);
            }
            else if (type == MessageType.PlayerFrozen) {
                isFrozen = (bool)data;
                colorAlpha = 1.0f;
                paralyzedElapsed = TimeSpan.Zero;
            }
            else if (type == MessageType.Rumble) {
                rumbleElapsed = TimeSpan.Zero;
                isRumbling = (bool)data;
            }
            else if (type == MessageType.PlayerTalking) {
                talkingText = ((string)data);
                // Null or empty text turns talking off, so sending an empty string clears the
                // speech.
                isTalking = (!string.IsNullOrEmpty(talkingText));
            }

            base.ReceiveBroadcast(type, data);
        }

        /// <summary>
        /// Splits the sprite into an 8 by 8 grid of cells and creates one particle per cell,
        /// leaving out cells near the corners so the burst is roughly round.
        /// </summary>
        protected void CreateParticles(bool useParticleSystemAndMergeId) {
            int number = 8;
            // Cell size is the width divided by 8 and rounded; for example, a width of 40 gives
            // 5-pixel cells. The same size is used for the vertical spacing.
            int size = (int)Math.Round(Size.X / number);

            for (int i = 0; i < number; i++) {
                for (int j = 0; j < number; j++) {

                    // Rows 0 and 7 keep only columns 2 to 5, rows 1 and 6 keep columns 1 to 6, and
                    // the four middle rows keep all 8 columns. That gives 4+4+6+6+32 = 52
                    // particles.
                    if (j == 0 || j == number - 1) {
                        // corners
                        if (i < 2 || i > number - 3) continue;
                    }
                    else if (j == 1 || j == number - 2) {
                        // next to the corners
                        if (i < 1 || i > number - 2) continue;

                    }

                    // Each particle starts at the top-left corner of its cell, offset by 2 pixels
                    // up and to the left.
                    ParticleSettings settings = new ParticleSettings(new Vector2(Location.X - 2.0f + i * size, Location.Y - 2.0f + j * size));
                    settings.IsPositionCenter = false;
                    settings.Quadrant = ParticleQuadrant.Any;
                    settings.SizeMin = size;
                    settings.SizeMax = size * 2;
                    settings.VelocityFactorMin = 0.4f;
                    settings.VelocityFactorMax = 0.8f;

                    if (!useParticleSystemAndMergeId) {
                        settings.Life = ParticleLife.Opacity;
                        settings.LifeSpanMin = TimeSpan.FromMilliseconds(1500);
                        settings.LifeSpanMax = TimeSpan.FromMilliseconds(2200);
                    }
                    else {
                        settings.Life = ParticleLife.Velocity;
                        settings.VelocityDamping = 0.005f;
                    }

                    // Corner blocks of 2 by 2 cells get a fixed quadrant, and the rest keep Any.
                    // For example, i=1, j=1 gets quadrant Two and i=6, j=7 gets quadrant Four.
                    if (i < number / 4) {
                        if (j < number / 4) settings.Quadrant = ParticleQuadrant.Two;
                        else if (j >= number * 3 / 4) settings.Quadrant = ParticleQuadrant.Three;
                    }
                    else if (i >= number * 3 / 4) {
                        if (j < number / 4) settings.Quadrant = ParticleQuadrant.One;
                        else if (j >= number * 3 / 4) settings.Quadrant = ParticleQuadrant.Four;
                    }

                    if (useParticleSystemAndMergeId) {
                        // The merge ID is the cell's linear index as text; for example, i=3, j=2
                        // gives "26".
                        Entity.MessageManager.SendBroadcast(MessageType.Particle, new Particle(SpriteBatch, particleTexture, Color, settings, (i * number + j).ToString()));
                    }
                    else {
                        particles.Add(new Particle(SpriteBatch, particleTexture, Color, settings));
                    }
                }
            }
        }
    }
}
