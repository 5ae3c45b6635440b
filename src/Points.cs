/*
 * Score award carried by Points broadcasts. It holds a point value and an optional screen
 * position, and static properties give the fixed award for each scoring event. The one-argument
 * constructor leaves IsPositioned false and Position at zero, while the two-argument constructor
 * marks the award as positioned.
 */
using Microsoft.Xna.Framework;

namespace ParticleManLibrary
{
    namespace Entities
    {
        public class Points
        {
#region Variables

            int pointValue;
            bool isPositioned;
            Vector2 position;

#endregion
#region Properties

            public static int Pellet
            {
                get { return 150; }
            }

            public static int Photon
            {
                get { return 300; }
            }

            public static int Boss
            {
                get { return 1000; }
            }

            public static int TimeTick
            {
                get { return 2; }
            }

            public static int Breakable
            {
                get { return 50; }
            }

            public static int DarkMatter
            {
                get { return 1000; }
            }

            public int PointValue
            {
                get { return pointValue; }
                set { pointValue = value; }
            }

            /// <summary>
            /// Readers should check this before using Position, because an unpositioned award still
            /// reports Vector2.Zero.
            /// </summary>
            public bool IsPositioned
            {
                get { return isPositioned; }
                protected set { isPositioned = value; }
            }

            public Vector2 Position
            {
                get { return position; }
                set { position = value; }
            }

#endregion
#region Constructor

            public Points(int pointValue)
            {
                PointValue = pointValue;
                IsPositioned = false;
                Position = Vector2.Zero;
            }

            public Points(int pointValue, Vector2 position)
            {
                PointValue = pointValue;
                IsPositioned = true;
                Position = position;
            }

#endregion
        }
    }
}
