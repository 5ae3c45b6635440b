/*
 * Reveals a multi-line message one step at a time, like a typewriter, and can broadcast NextScreen
 * once it is done. The Text attribute is split on '%' into lines, each with its own position and
 * optional color. Every 200 ms, OnUpdate advances totalWritten and rebuilds the visible prefix of
 * the line it falls in, and OnDraw draws whatever prefixes have been built. Once every character
 * is out and NextScreenTime was given, a timer toward NextScreen starts.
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
    public class TypewriterGraphicsComponent : GraphicsComponent
    {
        protected SpriteFont font;
        protected IList<string> textLines;
        /// <summary>
        /// The vertical step between lines is the LinePadding attribute (12 if absent) plus the
        /// measured height of the full text.
        /// </summary>
        protected float linePadding;

        protected TimeSpan writeMax;
        protected TimeSpan writeElapsed;
        protected bool write;

        /// <summary>
        /// Counts characters revealed so far across all lines, not counting the '%' separators;
        /// totalLength is the sum of the line lengths.
        /// </summary>
        protected int totalWritten;
        protected int totalLength;

        protected IList<Vector2> drawLinePositions;
        protected IList<string> drawLineTexts;
        protected IList<Color> drawLineColors;

        protected TimeSpan nextMax;
        protected TimeSpan nextElapsed;
        protected bool next;

        public TypewriterGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch, ExpressionCalculator expressionCalculator)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            font = Content.Load<SpriteFont>(GameUtilities.FontPath + componentElement.Attribute("Font").Value);
            string text = componentElement.Attribute("Text").Value;
            textLines = text.Split('%').ToList();
            linePadding = componentElement.Attribute("LinePadding") == null ? 12 : float.Parse(componentElement.Attribute("LinePadding").Value, GameUtilities.CultureInfo);
            linePadding += font.MeasureString(text).Y;

            writeMax = TimeSpan.FromMilliseconds(200);
            writeElapsed = TimeSpan.Zero;
            write = text.Length > 0;
            next = false;

            if (componentElement.Attribute("NextScreenTime") != null)
            {
                nextMax = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("NextScreenTime").Value));
                nextElapsed = TimeSpan.Zero;
                next = true;
            }

            totalWritten = 0;

            drawLinePositions = new List<Vector2>();
            drawLineTexts = new List<string>();
            drawLineColors = new List<Color>();
            for (int i = 0; i < textLines.Count; i++)
            {
                totalLength += textLines[i].Length;
                drawLinePositions.Add(new Vector2(this.Location.X, this.Location.Y + (linePadding * i)));
                drawLineTexts.Add("");
                // Per-line colors come from the attributes Color00, Color01 and so on, by line
                // index, and are white when absent.
                if (componentElement.Attribute("Color" + i.ToString("00")) == null) drawLineColors.Add(Color.White);
                else drawLineColors.Add(Multicolor.Parse(componentElement.Attribute("Color" + i.ToString("00")).Value).Color);
            }
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (write)
            {
                writeElapsed += gameTime.ElapsedGameTime;
                if (writeElapsed >= writeMax)
                {
                    writeElapsed = TimeSpan.Zero;
                    totalWritten++;

                    // Walks the lines, keeping the count of characters in earlier lines, and
                    // rebuilds only the line that totalWritten falls in. Take one line "ab cd": at
                    // 1 the prefix "ab" doesn't end in a space, so "a" shows. At 2, "ab " ends in
                    // a space, so it shows and totalWritten jumps to 3, giving the space no tick
                    // of its own. At 4 the third branch shows "ab c", and at 5 the whole line
                    // shows and writing stops.
                    int totalWrittenTemp = 0;
                    for (int i = 0; i < textLines.Count; i++)
                    {
                        // A line whose end is reached exactly is set whole, so earlier lines keep
                        // the full text they were given when passed.
                        if (totalWrittenTemp + textLines[i].Length == totalWritten)
                        {
                            drawLineTexts[i] = textLines[i];
                            break;
                        }
                        else if (totalWrittenTemp + textLines[i].Length - 1 > totalWritten)
                        {
                            drawLineTexts[i] = textLines[i].Substring(0, totalWritten - totalWrittenTemp + 1);
                            if (!drawLineTexts[i].EndsWith(" ")) drawLineTexts[i] = drawLineTexts[i].Substring(0, drawLineTexts[i].Length - 1);
                            else totalWritten++;
                            break;
                        }
                        else if (totalWrittenTemp + textLines[i].Length > totalWritten)
                        {
                            drawLineTexts[i] = textLines[i].Substring(0, totalWritten - totalWrittenTemp);
                            break;
                        }
                        else
                        {
                            totalWrittenTemp += textLines[i].Length;
                        }
                    }

                    // Writing ends once every line character is out, and the NextScreen timer
                    // begins.
                    if (totalWritten == totalLength)
                    {
                        write = false;
                    }
                }
            }
            else if (next)
            {
                nextElapsed += gameTime.ElapsedGameTime;
                // nextMax comes from NextScreenTime, in milliseconds.
                if (nextElapsed > nextMax)
                {
                    Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            for (int i = 0; i < drawLinePositions.Count; i++)
            {
                SpriteBatch.DrawString(font, drawLineTexts[i], drawLinePositions[i], drawLineColors[i]);
            }

            base.OnDraw(gameTime);
        }



    }
}
