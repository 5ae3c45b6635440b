/*
 * Draws one fixed string from the Text attribute, in the font named by the Font attribute, at the
 * component's location and color.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class TextGraphicsComponent : GraphicsComponent
    {
        protected SpriteFont font;
        protected string text;
        protected Vector2 position;

        public TextGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            font = Content.Load<SpriteFont>(GameUtilities.FontPath + componentElement.Attribute("Font").Value);
            text = componentElement.Attribute("Text").Value;

            // With IsRectangleCenter true, the rectangle's X and Y are taken as the text's center.
            // For example, text measuring 100 by 20 at X 400, Y 300 becomes a 100 by 20 rectangle
            // at 350, 290.
            if (componentElement.Attribute("IsRectangleCenter") != null && bool.Parse(componentElement.Attribute("IsRectangleCenter").Value))
            {
                Vector2 newSize = font.MeasureString(text);
                Reposition(new Rectangle(Rectangle.X - (int)Math.Round(newSize.X / 2), Rectangle.Y - (int)Math.Round(newSize.Y / 2), (int)Math.Round(newSize.X), (int)Math.Round(newSize.Y)));
            }
        }


        protected override void OnDraw(SimpleGameTime gameTime)
        {
            SpriteBatch.DrawString(font, text, Location, Color);
        }
    }
}
