/*
 * Holds a sequence of colors, each shown for its own duration; Update steps through them in a
 * loop, and Color returns the entry that is current. Parse builds instances from text in three
 * ways: "r,g,b[,ms]" entries joined by '|', named presets that map to fixed triples or to the
 * laser cycle, or plain white for missing, empty or unknown input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class Multicolor
    {
        /// <summary>
        /// A TimeSpan left at its default of zero means the entry never advances.
        /// </summary>
        public struct MulticolorComponent
        {
            public Color Color { get; set; }
            public TimeSpan TimeSpan { get; set; }
        }

        protected int index;

        /// <summary>
        /// TimeSpan elapsed since the last increment.
        /// </summary>
        protected TimeSpan elapsedTime;

        protected IList<MulticolorComponent> multicolorComponents;

        public Color Color
        {
            get
            {
                // Indexing assumes at least one entry; an instance built from an empty list throws
                // here.
                return multicolorComponents[index].Color;
            }
        }

        public Multicolor(IList<MulticolorComponent> multicolorComponents)
        {
            this.multicolorComponents = multicolorComponents;
        }

        public Multicolor(int r, int g, int b)
        {
            MulticolorComponent mc = new MulticolorComponent()
            {
                Color = new Color(r, g, b),
                TimeSpan = TimeSpan.Zero
            };

            multicolorComponents = new List<MulticolorComponent>();
            multicolorComponents.Add(mc);
        }

        public void Update(SimpleGameTime gameTime)
        {
            // Cycling stops on a single entry or on any entry with zero duration, so "255,0,0,100
            // | 0,0,255" shows red for 100 ms and then stays blue.
            if (multicolorComponents.Count > 1 && multicolorComponents[index].TimeSpan > TimeSpan.Zero)
            {
                elapsedTime += gameTime.ElapsedGameTime;

                if (multicolorComponents[index].TimeSpan <= elapsedTime) IncrementIndex();
            }
        }

        protected void IncrementIndex()
        {
            index++;
            // After the last entry the index wraps to 0, so the laser cycle runs 0, 1, 2, 0 and so
            // on, 50 ms per entry.
            if (index == multicolorComponents.Count) index = 0;

            // Resetting discards overshoot: with a 50 ms entry and 40 ms updates, the switch
            // happens at 80 ms and the next entry starts timing from zero.
            elapsedTime = TimeSpan.Zero;
        }

        public static Multicolor Parse(XElement e)
        {
            // A null element, or one without a Color attribute, gives plain white.
            if (e == null || e.Attribute("Color") == null) return Parse(string.Empty);
            else return Parse(e.Attribute("Color").Value);
        }

        public static Multicolor Parse(string colorString)
        {
            List<MulticolorComponent> components = new List<MulticolorComponent>();

            if (string.IsNullOrEmpty(colorString))
            {
                components.Add(new MulticolorComponent()
                {
                    Color = Color.White
                });
            }
            else
            {
                // Lowercasing makes preset names case-insensitive, and trimming lets the
                // first-character test below skip leading spaces.
                colorString = colorString.ToLower().Trim();

                // A leading letter means a preset name; anything else is parsed as numbers.
                if (char.IsLetter(colorString[0]))
                {
                    // Special color class
                    if (colorString == "laser")
                    {
                        return LaserColor;
                    }
                    else if (colorString == "collider1")
                    {
                        return Parse("128,255,0");
                    }
                    else if (colorString == "collider2")
                    {
                        return Parse("255,128,0");
                    }
                    else if (colorString == "collider3")
                    {
                        return Parse("150,0,255");
                    }
                    else if (colorString == "bonus1")
                    {
                        return Parse("0,100,220");
                    }
                    else if (colorString == "bonus1a")
                    {
                        return Parse("0,50,110");
                    }
                    else if (colorString == "bonus2")
                    {
                        return Parse("0,100,220");
                    }
                    else if (colorString == "bonus2a")
                    {
                        return Parse("160,0,160");
                    }
                    else if (colorString == "bonus2b")
                    {
                        return Parse("0,160,160");
                    }
                    else if (colorString == "bonus2c")
                    {
                        return Parse("160,160,0");
                    }
                    else
                    {
                        return Parse(string.Empty);
                    }
                }
                else
                {
                    foreach (string s in colorString.Split('|'))
                    {
                        // Each entry needs at least three comma-separated integers: fewer raise
                        // IndexOutOfRangeException, and non-numbers raise FormatException from
                        // int.Parse. An optional fourth value is the duration in ms.
                        string[] values = s.Trim().Split(',');
                        components.Add(new MulticolorComponent()
                        {
                            Color = new Color(int.Parse(values[0].Trim()), int.Parse(values[1].Trim()), int.Parse(values[2].Trim())),
                            TimeSpan = values.Length < 4 ? TimeSpan.Zero : TimeSpan.FromMilliseconds(int.Parse(values[3].Trim()))
                        });
                    }
                }
            }

            return new Multicolor(components);
        }

        protected static string LaserColorString
        {
            // Three laser colors, 50 ms each.
            get { return "255,160,160,50 | 255,255,160,50 | 255,255,255,50"; }
        }
        public static Multicolor LaserColor
        {
            get { return Parse(LaserColorString); }
        }
    }
}
