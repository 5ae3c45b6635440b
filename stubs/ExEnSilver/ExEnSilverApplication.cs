// A plain stand-in for ExEn's Silverlight layer and the plug-in that starts it: only what the game calls.
// Its entry does the plug-in's part: the InitParams Width and Height from the command line, a MainPage, then SetupMainPage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Xna.Framework;

namespace ExEnSilver
{
    public abstract class ExEnSilverApplication : Application
    {
        protected abstract void SetupMainPage(MainPage mainPage);

        public static void Main(string[] args)
        {
            // The plug-in creates the application class that the manifest names
            Type appType = typeof(ExEnSilverApplication).Assembly.GetTypes().First(t => t.IsSubclassOf(typeof(ExEnSilverApplication)));
            ExEnSilverApplication app = (ExEnSilverApplication)Activator.CreateInstance(appType);
            app.Host.InitParams["Width"] = args.Length > 0 ? args[0] : "960";
            app.Host.InitParams["Height"] = args.Length > 1 ? args[1] : "720";
            app.SetupMainPage(new MainPage());
        }
    }

    /// <summary>
    /// The plug-in's page: its focus is the game window's focus
    /// </summary>
    public class MainPage
    {
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        public UIElementCollection Children { get; }

        public MainPage()
        {
            Children = new UIElementCollection(this);
        }

        public class UIElementCollection : List<Game>
        {
            private readonly MainPage page;

            public UIElementCollection(MainPage page)
            {
                this.page = page;
            }

            public new void Add(Game game)
            {
                base.Add(game);
                game.Activated += (sender, e) => page.GotFocus?.Invoke(page, new RoutedEventArgs());
                game.Deactivated += (sender, e) => page.LostFocus?.Invoke(page, new RoutedEventArgs());
            }
        }
    }

    public class SpriteFontTTF
    {
        public SpriteFontTTF(FontSource fontSource, FontFamily fontFamily, double fontSize)
        {
        }
    }

    public static class SilverlightFontTranslations
    {
        /// <summary>
        /// ExEn's font translation: MonoGame's content pipeline builds the sprite fonts, so nothing is kept
        /// </summary>
        public static void Add(string name, SpriteFontTTF font)
        {
        }
    }

    public static class GameExtensions
    {
        /// <summary>
        /// Runs the game loop
        /// </summary>
        public static void Play(this Game game)
        {
            game.Run();
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public static class SongExtensions
    {
        /// <summary>
        /// ExEn's preload hint: MonoGame's ContentManager has loaded the song already
        /// </summary>
        public static void HintBeginPreload(this Song song)
        {
        }
    }
}
