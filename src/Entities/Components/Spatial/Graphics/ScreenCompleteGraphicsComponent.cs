/*
 * Draws its texture over the component rectangle as a translucent black layer. An optional Opacity
 * attribute sets its strength and defaults to 0.6.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class ScreenCompleteGraphicsComponent : GraphicsComponent
    {
        #region constructor ---------------------------------------------------
        public ScreenCompleteGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle,
                                      ContentManager content, SpriteBatch spriteBatch)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            // Parsing uses GameUtilities.CultureInfo, so the decimal format follows that culture
            // and not the current thread's culture.
            opacity =
                componentElement.Attribute("Opacity") != null ?
                    float.Parse(componentElement.Attribute("Opacity").Value, GameUtilities.CultureInfo) :
                    0.6f;
        }
        #endregion

        #region member vars ---------------------------------------------------
        protected TimeSpan elapsed;        
        protected float opacity;
        #endregion
        
        #region OnUpdate and OnDraw methods -----------------------------------
        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            // Multiplying a color scales every channel, including alpha, so 0.6 gives black at
            // roughly alpha 153.
            SpriteBatch.Draw(Texture, Rectangle, Color.Black * opacity);
        }
        #endregion

    }
}
