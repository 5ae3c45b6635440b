/*
 * Draws one texture over the entity's rectangle every frame, and moves that rectangle whenever a
 * PositionChanged message arrives, casting the data to Position. It keeps no state of its own,
 * never stops drawing, and passes every message and draw call on to the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class GenericGraphicsComponent : GraphicsComponent
    {
        public GenericGraphicsComponent(Entity entity,
            XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch) :
            base(entity, componentElement, rectangle, content, spriteBatch)
        {            
            Entity.MessageManager.AddMessageListener(MessageType.PositionChanged, this);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            SpriteBatch.Draw(Texture, Rectangle, Color);

            base.OnDraw(gameTime);
        }

        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.PositionChanged)
            {
                SetPosition((Position)data);
            }

            base.ReceiveMessage(type, data);
        }
    }
}
