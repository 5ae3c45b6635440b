/*
 * Draws its texture over the entity's rectangle until the entity receives a Kill message; after
 * that drawing stops for good, because isDead is never cleared. It listens for Kill as a direct
 * message rather than a broadcast, and still passes every message and draw call on to the base
 * class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class BreakableGraphicsComponent : GraphicsComponent
    {
        protected bool isDead;

        public BreakableGraphicsComponent(Entity entity,
            XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch) : 
            base(entity, componentElement, rectangle, content, spriteBatch)
        {
            isDead = false;

            Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            if (!isDead) SpriteBatch.Draw(Texture, Rectangle, Color);
            
            base.OnDraw(gameTime);
        }

        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.Kill)
            {
                isDead = true;
            }

            base.ReceiveMessage(type, data);
        }
    }
}
