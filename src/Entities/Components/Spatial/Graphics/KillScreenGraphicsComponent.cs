/*
 * Fills the right half of the window with a grid of 40-pixel cells that randomly flash characters
 * or solid blocks, with the flash rate ramping up over time. OnUpdate steps through phases in
 * order using the wait, overall and done flags. First comes a 2200 ms pause. Then, for 6500 ms,
 * every cell is updated while the shared likelihood climbs from 1 to 99. Last is a 6000 ms hold,
 * after which NextScreen is broadcast once. OnDraw draws every cell on every frame, whatever the
 * phase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class KillScreenGraphicsComponent : GraphicsComponent
    {
        #region Nested class --------------------------------------------------
        /// <summary>
        /// Class representing a text element that can appear on the screen
        /// </summary>
        protected class KillScreenComponent
        {
            #region constructor ---------------------------------------------------
            public KillScreenComponent(SpriteBatch spriteBatch, Texture2D texture, SpriteFont font, Vector2 position)
            {
                this.spriteBatch = spriteBatch;
                this.texture = texture;
                this.font = font;
                this.position = position;
                // When a cell shows a block instead of a character, it fills this 40x40 square,
                // which matches the grid spacing used by the outer constructor.
                rectangle = new Rectangle((int)position.X, (int)position.Y, 40, 40);

                textColor = Color.White;
                blockColor = Color.Black;
            }
            #endregion

            #region member vars ---------------------------------------------------
            protected SpriteBatch spriteBatch;
            protected Texture2D texture;
            protected SpriteFont font;
            protected Vector2 position;
            protected Rectangle rectangle;
            protected Color textColor, blockColor;

            protected TimeSpan displayingMax;
            protected TimeSpan displayingElapsed;
            protected bool displaying;
            private char displayChar;
            #endregion

            #region update/draw method --------------------------------------------
            public void Update(SimpleGameTime gameTime, int likelihood)
            {
                if (displaying)
                {
                    displayingElapsed += gameTime.ElapsedGameTime;
                    if (displayingElapsed >= displayingMax)
                    {
                        displayingElapsed = TimeSpan.Zero;
                        displaying = false;
                    }
                }
                else
                {
                    // The odds are one in (1000 minus likelihood percent of 1000). Likelihood 1
                    // gives Next(0, 990), about a 1-in-990 chance per update. Likelihood 99 gives
                    // Next(0, 10), a 1-in-10 chance. OnUpdate stops raising likelihood at 99, so
                    // the upper bound never drops below 10.
                    if (Random.Next(0, 1000 - (int)Math.Round(1000f * (likelihood / 100f))) == 0)
                    {
                        // The draw r runs from 0 to likelihood + 4, and the flash lasts 100 - r
                        // frames, floored at 8 frames on the next line. At likelihood 1 a flash
                        // lasts 95 to 100 frames. At 99 it lasts 8 to 100 frames.
                        double newMax = (100 - Random.Next(Math.Min(0, likelihood), likelihood + 5)) * GameUtilities.BaseFrameLength;
                        displayingMax = TimeSpan.FromMilliseconds(Math.Max(newMax, GameUtilities.BaseFrameLength * 8));
                        displaying = true;
                        // Codes 48 to 107 cover '0' through 'k'.
                        displayChar = (char)(48 + Random.Next(0, 60));
                    }
                }
            }

            public void Draw(SimpleGameTime gameTime)
            {
                if (displaying)
                {
                    // Digits and capital letters are drawn as text, which is 36 of the 60 possible
                    // codes. The punctuation and lowercase codes show a black block instead.
                    if (displayChar < ':' || displayChar > '@' && displayChar < '[')
                        spriteBatch.DrawString(font, displayChar.ToString(), position, textColor);
                    else
                        spriteBatch.Draw(texture, rectangle, blockColor);
                }
            }
            #endregion
        }
        #endregion

        #region constructor ---------------------------------------------------
        public KillScreenGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle,
                                      ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            SpriteFont font = content.Load<SpriteFont>(GameUtilities.FontPath + "Atari26");

            int xMax = expressionCalculator.Calculate("WindowWidth");
            int xStart = xMax / 2;
            int yMax = expressionCalculator.Calculate("WindowHeight");

            killScreenComponents = new List<KillScreenComponent>();

            // Example for an 800x600 window: columns 400 to 760 and rows 0 to 560 give 150 cells.
            // The condition drops the two leftmost columns (400 and 440) for rows 200 through 400,
            // which removes 12 cells and leaves 138.
            for (int itY = 0; itY < yMax; itY += 40)
            {
                for (int itX = xStart; itX < xMax; itX += 40)
                {
                    if (itX > xStart + 40 || itY < 200 || itY > yMax - 200)
                        killScreenComponents.Add(
                            new KillScreenComponent(
                                SpriteBatch,
                                Texture,
                                font,
                                new Vector2(itX, itY)));
                }
            }

            waitMax = TimeSpan.FromMilliseconds(2200);
            waitElapsed = TimeSpan.Zero;
            wait = true;

            stepMax = TimeSpan.FromMilliseconds(40);
            stepElapsed = TimeSpan.Zero;

            likelihood = 1;

            overallMax = TimeSpan.FromMilliseconds(6500);
            overallElapsed = TimeSpan.Zero;
            overall = true;

            doneMax = TimeSpan.FromMilliseconds(6000);
            doneElapsed = TimeSpan.Zero;
            done = true;
        }
        #endregion

        #region member vars ---------------------------------------------------
        protected IList<KillScreenComponent> killScreenComponents;

        protected TimeSpan waitMax;
        protected TimeSpan waitElapsed;
        protected bool wait;

        protected TimeSpan stepMax;
        protected TimeSpan stepElapsed;
        protected int likelihood;

        protected TimeSpan overallMax;
        protected TimeSpan overallElapsed;
        protected bool overall;

        protected TimeSpan doneMax;
        protected TimeSpan doneElapsed;
        protected bool done;
        #endregion
        
        #region OnUpdate method -----------------------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (wait)
            {
                waitElapsed += gameTime.ElapsedGameTime;
                if (waitElapsed >= waitMax)
                {
                    wait = false;
                }
            }
            else if (overall)
            {
                overallElapsed += gameTime.ElapsedGameTime;
                if (overallElapsed >= overallMax)
                {
                    overall = false;
                }

                // Raising likelihood by one every 40 ms takes 98 steps to get from 1 to 99, about
                // 3.9 s. The remainder of the 6.5 s phase runs at the top rate.
                if (likelihood < 99)
                {
                    stepElapsed += gameTime.ElapsedGameTime;
                    if (stepElapsed >= stepMax)
                    {
                        stepElapsed = TimeSpan.Zero;
                        likelihood++;
                    }
                }

                foreach (KillScreenComponent ksc in killScreenComponents)
                {
                    ksc.Update(gameTime, likelihood);
                }
            }
            else if (done)
            {
                // Cells are no longer updated in this phase. Whatever each cell was showing when
                // the previous phase ended stays on screen.
                doneElapsed += gameTime.ElapsedGameTime;
                if (doneElapsed >= doneMax)
                {
                    done = false;
                    // Clearing done first means this broadcast fires only once. After that every
                    // phase is over and OnUpdate only calls the base.
                    this.Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }
            }

            base.OnUpdate(gameTime);
        }
        #endregion

        #region OnDraw method -------------------------------------------------
        protected override void OnDraw(SimpleGameTime gameTime)
        {
            foreach (KillScreenComponent component in killScreenComponents)
            {
                component.Draw(gameTime);
            }

            base.OnDraw(gameTime);
        }
        #endregion
    }
}
