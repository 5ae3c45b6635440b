/*
 * Draws the player's bow sprite beside the player and moves it with the entity. PositionChanged
 * messages recompute the draw position from the entity's center through Adjust. DirectionXChanged,
 * as a message or a broadcast, swaps which side of the player the bow sits on and mirrors the
 * sprite, and Show, Hide and Kill toggle visibility. PlayerUpgrade broadcasts cycle the bow image.
 * A Rumble broadcast turns on a jitter whose offset OnUpdate re-rolls about every second frame and
 * OnDraw adds to the position.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class PlayerBowGraphicsComponent : GraphicsComponent
    {
        protected Vector2 position;
        protected bool isVisible = true;
        protected float scale;
        protected int bowNumber;
        protected int maxBows = 4;

        protected int adjustX;
        protected int adjustY;
        /// <summary>
        /// Either +1 or -1: -1 puts the bow on the left, unflipped, and +1 puts it on the right,
        /// mirrored.
        /// </summary>
        protected int adjustPositive;
        protected int minorAdjustX;
        protected int halfWidth;
        protected int halfHeight;

        protected TimeSpan rumbleMax;
        protected TimeSpan rumbleElapsed;
        protected bool isRumbling;
        protected Vector2 rumbleAdjust;

        protected bool isFlashing;
        protected MultiTexture multiTexture;

        public PlayerBowGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            bowNumber = int.Parse(componentElement.Attribute("BowNumber").Value);

            // Just under two base frames, so the jitter offset changes about every second frame.
            rumbleMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 2 * 0.95f);
            rumbleElapsed = TimeSpan.Zero;
            isRumbling = false;
            rumbleAdjust = Vector2.Zero;

            halfWidth = rectangle.Width / 2;
            halfHeight = rectangle.Height / 2;

            // Adjust
            adjustPositive = -1;
            // Offsets are worked out once from the rectangle. For a 40 by 40 rectangle, halfWidth
            // and halfHeight are 20, adjustX is -10, adjustY is -round(4.44) = -4, and
            // minorAdjustX is round(-5.71) = -6.
            adjustX = -1 * (int)Math.Round(halfWidth / 2.0);
            adjustY = -1 * (int)Math.Round(halfHeight * (2 / 9.0));
            minorAdjustX = (int)Math.Round(adjustX * (20 / 35.00));
            position = new Vector2(
                rectangle.X + rectangle.Width / 2,
                rectangle.Y + rectangle.Height / 2
                );
            // Vector2 is a struct, so Adjust's parameter is a copy of position, and writing
            // position.X inside it doesn't change the Y it reads.
            Adjust(position);

            // Scale is 0.2 for a 40-pixel-wide rectangle and grows in proportion to the width.
            scale = 0.2f * (rectangle.Width / 40f);

            // IsFlashing is optional; when true, the four bow images cycle every 50 ms and are
            // drawn instead of the single texture.
            isFlashing = componentElement.Attribute("IsFlashing") != null && bool.Parse(componentElement.Attribute("IsFlashing").Value);

            if (isFlashing)
            {
                AddTexture("Bow01", TimeSpan.FromMilliseconds(50));
                AddTexture("Bow02", TimeSpan.FromMilliseconds(50));
                AddTexture("Bow03", TimeSpan.FromMilliseconds(50));
                AddTexture("Bow04", TimeSpan.FromMilliseconds(50));
            }

            // InitialReverse is optional; when true, the bow starts as if the player had turned
            // left.
            if (componentElement.Attribute("InitialReverse") != null && bool.Parse(componentElement.Attribute("InitialReverse").Value)) DirectionXChanged(-1.0f);

            Entity.MessageManager.AddMessageListener(MessageType.PositionChanged, this);
            Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
            Entity.MessageManager.AddMessageListener(MessageType.DirectionXChanged, this);
            Entity.MessageManager.AddMessageListener(MessageType.Show, this);
            Entity.MessageManager.AddMessageListener(MessageType.Hide, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerUpgrade, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.DirectionXChanged, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.Rumble, this);

            SetTexture(GetBowTextureName());
        }

        protected string GetBowTextureName() { return "Bow" + bowNumber.ToString("00"); }

        protected void Adjust(Vector2 newPosition)
        {
            // With the 40 by 40 values, -1 gives x = centerX - 20 - 10 + 6 = centerX - 24, and +1
            // gives centerX + 20 - 10 - 6 = centerX + 4. Either way y is centerY - 24. The
            // incoming coordinates are truncated to whole pixels first.
            position.X = (int)newPosition.X + (halfWidth * adjustPositive) + adjustX + (minorAdjustX * adjustPositive);
            position.Y = (int)newPosition.Y - halfHeight + adjustY;
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (isRumbling)
            {
                rumbleElapsed += gameTime.ElapsedGameTime;

                // Each time rumbleMax passes, the timer restarts and a new offset is picked on
                // each axis from Random.Next(-2, 2).
                if (rumbleElapsed >= rumbleMax)
                {
                    rumbleElapsed = TimeSpan.Zero;
                    rumbleAdjust = new Vector2(Random.Next(-2, 2), Random.Next(-2, 2));
                }
            }
            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            if (isVisible)
            {
                if (isRumbling)
                {
                    // Flips horizontally when adjustPositive is +1, matching the right-side
                    // placement.
                    SpriteBatch.Draw(
                        isFlashing ? MultiTexture.Texture : Texture,
                        position + rumbleAdjust,
                        null,
                        Color,
                        0,
                        Vector2.Zero,
                        scale,
                        adjustPositive > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                        0
                        );
                }
                else
                {
                    SpriteBatch.Draw(
                        isFlashing ? MultiTexture.Texture : Texture,
                        position,
                        null,
                        Color,
                        0,
                        Vector2.Zero,
                        scale,
                        adjustPositive > 0 ? SpriteEffects.FlipHorizontally : SpriteEffects.None,
                        0
                        );
                }
            }
        }

        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.PositionChanged)
            {
                // The data must be a Position; only its Center is used.
                Adjust(((Position)data).Center);
            }
            else if (type == MessageType.Kill)
            {
                isVisible = false;
            }
            else if (type == MessageType.DirectionXChanged)
            {
                DirectionXChanged((float)data);
            }
            else if (type == MessageType.Show)
            {
                isVisible = true;
            }
            else if (type == MessageType.Hide)
            {
                isVisible = false;
            }

            base.ReceiveMessage(type, data);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.PlayerUpgrade)
            {
                bowNumber++;
                if (bowNumber > maxBows) bowNumber = 1;
                SetTexture(GetBowTextureName());
            }
            else if (type == MessageType.DirectionXChanged)
            {
                DirectionXChanged((float)data);
            }
            else if (type == MessageType.Rumble)
            {
                rumbleElapsed = TimeSpan.Zero;
                // The data must be a bool. Restarting the timer means the last offset stays in use
                // until the first re-roll, a full rumbleMax later.
                isRumbling = (bool)data;
            }

            base.ReceiveBroadcast(type, data);
        }

        protected void DirectionXChanged(float directionX)
        {
            // Switches only when the direction points toward the side the bow is on now. Moving
            // left with the bow on the left moves it right; moving right with it on the right
            // moves it left; a direction of zero changes nothing.
            if (directionX < 0 && adjustPositive < 0) adjustPositive = 1;
            else if (directionX > 0 && adjustPositive > 0) adjustPositive = -1;
        }
    }
}
