/*
 * Draws the player's remaining lives as a row of player icons, each with a bow overlay, and keeps
 * the lives count in step with broadcasts. SubtractLife, ExtraLife and SetLives change the count,
 * PlayerUpgrade cycles the bow image, and LivesRequest is answered with a LivesResponse carrying
 * the count. The slot rectangles are laid out once in the constructor, and OnDraw uses the first
 * playerLivesRemaining of them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class LivesGraphicsComponent : GraphicsComponent
    {
        /// <summary>
        /// OnDraw indexes the seven-slot lists by this count, so it must stay from 0 to
        /// playerLivesRemainingMax.
        /// </summary>
        protected int playerLivesRemaining;
        protected int playerLivesRemainingMax = 7;

        protected IList<Rectangle> rectangles;

        protected int bowNumber;
        protected int maxBows = 4;
        protected Texture2D bowTexture;
        protected IList<Rectangle> bowRectangles;

        protected Color color = Color.White;

        public LivesGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            playerLivesRemaining = GameUtilities.DefaultLivesRemaining;

            // A missing or non-numeric BowNumber attribute throws here.
            bowNumber = int.Parse(componentElement.Attribute("BowNumber").Value);
            SetBowTexture();

            rectangles = new List<Rectangle>();
            bowRectangles = new List<Rectangle>();
            int width = 40;
            // Lays out seven slots 40 pixels apart. With Rectangle.Left at 100, the icons start at
            // x 100, 140, up to 340, each 20 by 20. Each bow overlay sits one pixel up and left of
            // its icon, at 9 by 9.
            for (int end = Rectangle.Left + (playerLivesRemainingMax * width), i = Rectangle.Left; i < end; i += width)
            {
                rectangles.Add(new Rectangle(i, Rectangle.Top, 20, 20));
                bowRectangles.Add(new Rectangle(i - 1, Rectangle.Top - 1, 9, 9));
            }

            Entity.MessageManager.AddBroadcastListener(MessageType.SubtractLife, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ExtraLife, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PlayerUpgrade, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.SetLives, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.LivesRequest, this);

            SetTexture("Player");
        }

        protected void SetBowTexture()
        {
            // Bow 3, for example, loads "Textures" + separator + "Bow03".
            bowTexture = Content.Load<Texture2D>(@"Textures" + GameUtilities.PathSeparator + "Bow" + bowNumber.ToString("00"));
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            for (int i = 0; i < playerLivesRemaining; i++)
            {
                SpriteBatch.Draw(Texture, rectangles[i], color);
                SpriteBatch.Draw(bowTexture, bowRectangles[i], color);
            }
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.SubtractLife)
            {
                // At zero lives, a further SubtractLife broadcasts GoToScreen 990 instead of going
                // negative.
                if (playerLivesRemaining > 0) playerLivesRemaining--;
                else Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, 990);
            }
            else if (type == MessageType.ExtraLife)
            {
                if (playerLivesRemaining < playerLivesRemainingMax) playerLivesRemaining++;
            }
            else if (type == MessageType.SetLives)
            {
                playerLivesRemaining = (int)data;
            }
            else if (type == MessageType.PlayerUpgrade)
            {
                bowNumber++;
                // Bow numbers cycle 1 through maxBows, so 4 wraps to 1.
                if (bowNumber > maxBows) bowNumber = 1;
                SetBowTexture();
            }
            else if (type == MessageType.LivesRequest)
            {
                Entity.MessageManager.SendBroadcast(MessageType.LivesResponse, playerLivesRemaining);
            }


            base.ReceiveBroadcast(type, data);
        }
    }
}
