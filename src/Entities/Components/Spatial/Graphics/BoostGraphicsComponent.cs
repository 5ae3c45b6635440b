/*
 * Picks a three-frame boost animation from the direction of the Boost vector in the component's
 * XML, and draws the current frame at the entity's position, which it tracks through
 * PositionChanged messages. The axis comes from the larger of the vector's absolute X and Y, and
 * the direction from that component's sign. Each frame is queued for 100 ms.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class BoostGraphicsComponent : GraphicsComponent
    {
        public BoostGraphicsComponent(Entity entity,
            XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch,
            ExpressionCalculator expressionCalculator) :
            base(entity, componentElement, rectangle, content, spriteBatch)
        {
            Vector2 boost = expressionCalculator.Vector2FromString(componentElement.Attribute("Boost").Value);

            // Ties go horizontal: (2,-2) has equal magnitudes and a positive X, so it uses the
            // Boost0 set; a zero vector also lands on Boost0.
            if (Math.Abs(boost.X) >= Math.Abs(boost.Y))
            {
                if (boost.X < 0)
                {
                    AddTexture("Boost180-1", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost180-2", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost180-3", TimeSpan.FromMilliseconds(100));
                }
                else
                {
                    AddTexture("Boost0-1", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost0-2", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost0-3", TimeSpan.FromMilliseconds(100));
                }
            }
            else
            {
                // Example: (-3,5) has the larger |Y| and a positive Y, giving Boost270; (1,-4)
                // gives Boost90.
                if (boost.Y < 0)
                {
                    AddTexture("Boost90-1", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost90-2", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost90-3", TimeSpan.FromMilliseconds(100));
                }
                else
                {
                    AddTexture("Boost270-1", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost270-2", TimeSpan.FromMilliseconds(100));
                    AddTexture("Boost270-3", TimeSpan.FromMilliseconds(100));
                }
            }

            Entity.MessageManager.AddMessageListener(MessageType.PositionChanged, this);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            // Draws whatever texture MultiTexture currently exposes, filling Rectangle, tinted by
            // Color.
            SpriteBatch.Draw(MultiTexture.Texture, Rectangle, Color);
            
            base.OnDraw(gameTime);
        }

        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.PositionChanged)
            {
                // PositionChanged data must be a Position; any other object makes the cast throw.
                SetPosition((Position)data);
            }

            base.ReceiveMessage(type, data);
        }
    }
}
