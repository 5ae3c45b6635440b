using System.Globalization;
using System.Xml.Linq;

namespace ParticleManLibrary
{
    /// <summary>
    /// Values and helpers shared by the whole game
    /// </summary>
    public static class GameUtilities
    {
        /// <summary>
        /// The length of one frame in milliseconds that speeds are scaled by (60 frames a second)
        /// </summary>
        public const double BaseFrameLength = 1000.0 / 60.0;

        /// <summary>
        /// The culture that the XML numbers are written in
        /// </summary>
        public static readonly CultureInfo CultureInfo = CultureInfo.InvariantCulture;

        public const int DefaultLivesRemaining = 3;

        public const string PathSeparator = "/";

        public const string FontPath = "Fonts" + PathSeparator;

        /// <summary>
        /// Gets the friction a component element asks for, none when it doesn't
        /// </summary>
        public static float GetFriction(XElement componentElement)
        {
            return componentElement.Attribute("Friction") == null ? 0.0f : float.Parse(componentElement.Attribute("Friction").Value, CultureInfo);
        }
    }
}
