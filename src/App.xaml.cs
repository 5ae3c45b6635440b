/*
 * Sets up the Silverlight host page for the game. It connects page focus changes to the game and
 * registers one embedded TrueType font at several point sizes as sprite-font translations. It then
 * builds the game at the size the host supplies, adds it to the page and starts it.
 */
using System;
using System.Windows;
using System.Windows.Media;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using ExEnSilver;

namespace ParticleManLibrary
{
    public class App : ExEnSilverApplication
    {
        protected ParticleManExEnGame game;

#region Overriden Methods

        protected override void SetupMainPage(MainPage mainPage)
        {
            // Focus changes drive pausing: losing focus pauses the game manager and switches to
            // the play prompt, and gaining focus resumes play.
            mainPage.LostFocus += mainPage_LostFocus;
            mainPage.GotFocus += mainPage_GotFocus;

            // Every size registered below shares this font stream and family; each key ends in the
            // point size it is built at, for example Atari26 is built at 26.
            var fontSource = new FontSource(Application.GetResourceStream(new Uri("/ParticleManLibrary;component/Content/Fonts/ATARCC_.TTF", UriKind.Relative)).Stream);
            var fontFamily = new FontFamily("Atari Classic Chunky");
            SilverlightFontTranslations.Add("Atari09", new SpriteFontTTF(fontSource, fontFamily, 9));
            SilverlightFontTranslations.Add("Atari11", new SpriteFontTTF(fontSource, fontFamily, 11));
            SilverlightFontTranslations.Add("Atari14", new SpriteFontTTF(fontSource, fontFamily, 14));
            SilverlightFontTranslations.Add("Atari18", new SpriteFontTTF(fontSource, fontFamily, 18));
            SilverlightFontTranslations.Add("Atari20", new SpriteFontTTF(fontSource, fontFamily, 20));
            SilverlightFontTranslations.Add("Atari26", new SpriteFontTTF(fontSource, fontFamily, 26));
            SilverlightFontTranslations.Add("Atari32", new SpriteFontTTF(fontSource, fontFamily, 32));
            SilverlightFontTranslations.Add("Atari36", new SpriteFontTTF(fontSource, fontFamily, 36));
            SilverlightFontTranslations.Add("Atari48", new SpriteFontTTF(fontSource, fontFamily, 48)); 

            // Width and Height must be present in the host's init parameters as integer text. A
            // missing key or non-numeric value throws here, and the game is never created.
            int width = int.Parse(this.Host.InitParams["Width"]);
            int height = int.Parse(this.Host.InitParams["Height"]);
            game = new ParticleManExEnGame(width, height);
            // The game is placed in the page's visual tree before Play starts it.
            mainPage.Children.Add(game);
            game.Play();
        }
        
#endregion
#region Event Handlers

        protected void mainPage_GotFocus(object sender, RoutedEventArgs e)
        {
            game.OnFocusChanged(true);
        }

        protected void mainPage_LostFocus(object sender, RoutedEventArgs e)
        {
            game.OnFocusChanged(false);
        }
        
#endregion
    }
}
