// A plain stand-in for Silverlight's System.Windows.Media fonts: they only name a font here,
// since MonoGame's content pipeline builds the game's sprite fonts.
using System.IO;

namespace System.Windows.Media
{
    public class FontSource
    {
        public FontSource(Stream stream)
        {
        }
    }

    public class FontFamily
    {
        public string Source { get; }

        public FontFamily(string familyName)
        {
            Source = familyName;
        }
    }
}
