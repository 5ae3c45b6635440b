/*
 * Converts lengths and positions between pixels and simulation meters using one fixed ratio of 100
 * pixels per meter. The ToDisplayUnits overloads multiply by that ratio, and the ToSimUnits
 * overloads divide by it, so a round trip returns the input up to float rounding.
 */
using Microsoft.Xna.Framework;

namespace ParticleManLibrary
{
    /// <summary>
    /// Converts between display units (pixels) and physics simulation units (meters)
    /// </summary>
    public static class ConvertUnits
    {
        /// <summary>
        /// The number of pixels in one simulation meter
        /// </summary>
        private const float displayUnitsToSimUnitsRatio = 100f;

        public static float ToDisplayUnits(float simUnits)
        {
            return simUnits * displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToDisplayUnits(Vector2 simUnits)
        {
            return simUnits * displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToDisplayUnits(float x, float y)
        {
            return new Vector2(x, y) * displayUnitsToSimUnitsRatio;
        }

        public static float ToSimUnits(float displayUnits)
        {
            // A 250-pixel width becomes 2.5 meters here, and ToDisplayUnits turns 2.5 back into
            // 250.
            return displayUnits / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToSimUnits(Vector2 displayUnits)
        {
            return displayUnits / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToSimUnits(float x, float y)
        {
            return new Vector2(x, y) / displayUnitsToSimUnitsRatio;
        }
    }
}
