/*
 * Game hosted in the page. It sizes the back buffer, and when content loads it creates the game
 * manager plus a font and texture for the play prompt. Each frame it either forwards update and
 * draw to the manager or, while unfocused, draws a static play prompt. Focus is pushed in from
 * outside through OnFocusChanged, which also pauses or resumes the manager. Because both Update
 * and Draw check that flag, game logic only advances while the game has focus.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary
{
    public class ParticleManExEnGame : Game
    {
        /// <summary>
        /// Defaults to false until the first focus notification, so the play prompt is what is
        /// drawn first.
        /// </summary>
        protected bool isFocused;

        protected GraphicsDeviceManager graphics;
        protected GameManager gameManager;
        protected int width;
        protected int height;

        float[] square_vertices = new float[]
            {
                -0.5f, -0.5f,
                 0.5f, -0.5f,
                -0.5f,  0.5f,
                 0.5f,  0.5f
            };
        byte[] square_colors = new byte[]
            {
                255, 255, 0, 255,
                0, 255, 255, 255,
                0, 0, 0, 0,
                255, 0, 255, 255
            };

        protected SpriteBatch spriteBatch;
        protected SpriteFont font;
        protected Texture2D texture;

        protected Color backgroundColor;
        protected string playText;
        protected Vector2 playTextPosition;
        protected Vector2 playButtonPosition;
        protected Vector2 playCoverPosition;

        protected TimeSpan frameMax;
        protected TimeSpan frameElapsed;

        public ParticleManExEnGame(int width, int height)
        {
            this.width = width;
            this.height = height;

            graphics = new GraphicsDeviceManager(this);
						graphics.PreferredBackBufferWidth = width;
            graphics.PreferredBackBufferHeight = height;

            // With a variable time step, each Update receives the real elapsed time, and the
            // seeker code scales that time against the base frame length.
            IsFixedTimeStep = false;
            IsMouseVisible = true;

            frameMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength);
            frameElapsed = TimeSpan.Zero;

            Content.RootDirectory = "Content";
        }

#region Methods

        public void OnFocusChanged(bool isFocused)
        {
            this.isFocused = isFocused;
            // The manager only exists after LoadContent, so a focus change before that just
            // records the flag.
            if (gameManager != null)
                gameManager.Pause(!isFocused);
        }

#endregion
#region Content Methods

        protected override void LoadContent()
        {
            // The manager is created here rather than in the constructor because it needs
            // GraphicsDevice and Content.
            gameManager = new GameManager(this, GraphicsDevice, Content, width, height);
            spriteBatch = new SpriteBatch(GraphicsDevice);
            font = Content.Load<SpriteFont>(GameUtilities.FontPath + "Atari26");
            texture = Content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Solid");

            backgroundColor = new Color(50, 50, 50);
            playText = "Play";
            // The text is centred on the viewport and shifted 21 px left. The button starts 20 px
            // past the text's right edge and 1 px lower, and the cover sits 48 px left of and 8 px
            // above the button.
            Vector2 playTextCenter = font.MeasureString(playText) / 2;
            playTextPosition = new Vector2(GraphicsDevice.Viewport.Width / 2 - playTextCenter.X - 21, GraphicsDevice.Viewport.Height / 2 - playTextCenter.Y);
            playButtonPosition = new Vector2(playTextPosition.X + playTextCenter.X * 2 + 20, playTextPosition.Y + 1);
            playCoverPosition = new Vector2(playButtonPosition.X - 48, playButtonPosition.Y - 8);

            base.LoadContent();
        }

#endregion
#region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            if (isFocused)
            {
                // Only the elapsed time is passed on, wrapped in SimpleGameTime.
                gameManager.Update(new SimpleGameTime {ElapsedGameTime = gameTime.ElapsedGameTime});
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            if (isFocused)
            {
                gameManager.Draw(new SimpleGameTime {ElapsedGameTime = gameTime.ElapsedGameTime});
            }
            else
            {
                GraphicsDevice.Clear(backgroundColor);

                spriteBatch.Begin();
                // The solid texture is drawn rotated 45 degrees at 1.5x scale. A 3x square in the
                // background colour is then drawn over it at the cover position, hiding part of
                // it. The text is drawn last, on top of both.
                spriteBatch.Draw(texture, playButtonPosition, null, Color.White, MathHelper.ToRadians(45), Vector2.Zero, 1.5f, SpriteEffects.None, 0f);
                spriteBatch.Draw(texture, playCoverPosition, null, backgroundColor, 0, Vector2.Zero, 3f, SpriteEffects.None, 0f);
                spriteBatch.DrawString(font, playText, playTextPosition, Color.White);
                spriteBatch.End();
            }

            base.Draw(gameTime);
        }

#endregion
    }
}
