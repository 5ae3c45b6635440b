/*
 * Draws the score header: a black band, red "1UP", "2UP" and "HIGH SCORE" labels, six-digit
 * zero-padded scores, and short-lived popups where points were earned. It keeps the 1UP total
 * itself through Points, SetPoints, PointsRequest and EnableScoring broadcasts. It raises the
 * shown high score when the player passes it or when the high score manager reports a higher one,
 * and broadcasts ExtraLife at 10,000, 20,000 and 30,000 points. Popups are added in
 * ReceiveBroadcast, aged and removed in OnUpdate, and drawn with a shadow in OnDraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class ScoreboardGraphicsComponent : GraphicsComponent
    {
        protected GameSettings gameSettings;
        protected SoundEffect sound;
        protected int windowWidth;

        /// <summary>
        /// One flag per threshold, so each extra life is awarded once per component lifetime;
        /// SetPoints does not clear these flags.
        /// </summary>
        protected bool extraLife1;
        protected bool extraLife2;
        protected bool extraLife3;

        /// <summary>
        /// When false, Points broadcasts are ignored entirely: no score change, no popup and no
        /// extra life.
        /// </summary>
        protected bool isScoringEnabled;

        /// <summary>
        /// Format of the points total, sans "UP" and "HIGH SCORE".
        /// </summary>
        protected string scoreFormat;

        /// <summary>
        /// Full format of the score, with place-holder braces intact.
        /// </summary>
        protected string scoreFormatFull;
        
        private HighScoreManager highScoreManager;

        protected int Points1Up;
        protected int Points2Up;
        protected int PointsHigh;

        /// <summary>
        /// Regular "Atari14" font.
        /// </summary>
        protected SpriteFont font;

        /// <summary>
        /// Small "Atari11" font.
        /// </summary>
        protected SpriteFont smallFont;

        protected Vector2 position1upLabel;
        protected Vector2 position1upPoints;
        protected Vector2 position2upLabel;
        protected Vector2 positionHighScoreLabel;
        protected Vector2 positionHighScorePoints;
        protected Vector2 position2upPoints;

        protected Rectangle blackoutRectangle;

        protected Color labelColor;

        protected List<PointDisplay> displays;

        public ScoreboardGraphicsComponent(Entity entity,
            XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch,
            GameSettings gameSettings, ExpressionCalculator expressionCalculator, HighScoreManager highScoreManager) : 
            base(entity, componentElement, rectangle, content, spriteBatch)
        {
            this.gameSettings = gameSettings;

            // The sound is loaded only when audio is not muted, and every Play below checks the
            // same setting.
            if (!gameSettings.IsAudioMuted)
            {
                sound = content.Load<SoundEffect>(gameSettings.AudioPath + "1Up");
            }

            windowWidth = expressionCalculator.Calculate("WindowWidth");

            extraLife1 = false;
            extraLife2 = false;
            extraLife3 = false;

            isScoringEnabled = true;

            scoreFormat = "000000";
            // Builds "{0:000000}", so 1234 shows as 001234; scores above 999999 print more digits.
            scoreFormatFull = "{0:" + scoreFormat + "}";

            this.highScoreManager = highScoreManager;

            Points1Up = 0;
            Points2Up = 0;
            PointsHigh = highScoreManager.GetHighScore();

            position1upLabel = new Vector2(68, 9);
            position1upPoints = new Vector2(40, 32);
            // The 2UP label and its points are placed relative to the right edge of the
            // component's rectangle.
            position2upLabel = new Vector2(Rectangle.Width - 125, 9);
            position2upPoints = new Vector2(Rectangle.Width - 153, 32);

            // Spans the rectangle's size but starts at the drawing origin, not at the rectangle's
            // own position.
            blackoutRectangle = new Rectangle(0, 0, Rectangle.Width, Rectangle.Height);

            labelColor = new Color(255, 65, 71);

            displays = new List<PointDisplay>();

            entity.MessageManager.AddBroadcastListener(MessageType.Points, this);
            entity.MessageManager.AddBroadcastListener(MessageType.SetPoints, this);
            entity.MessageManager.AddBroadcastListener(MessageType.PointsRequest, this);
            entity.MessageManager.AddBroadcastListener(MessageType.EnableScoring, this);

            font = Content.Load<SpriteFont>(GameUtilities.FontPath + "Atari14");
            smallFont = Content.Load<SpriteFont>(GameUtilities.FontPath + "Atari11");

            // Half the measured text width is subtracted from PlayCenterX, so the label is
            // centered on the play area; the points line is centered using the width of "000000".
            positionHighScoreLabel = expressionCalculator.Vector2FromString("PlayCenterX - " +
                ((int)Math.Round(font.MeasureString("HIGH SCORE").X/2f)).ToString() + ",9");
            positionHighScorePoints = expressionCalculator.Vector2FromString("PlayCenterX - " +
                ((int)Math.Round(font.MeasureString(scoreFormat).X/ 2f)).ToString() + ",32");
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // Picks up high scores recorded elsewhere during play.
            if (highScoreManager.GetHighScore() > PointsHigh) PointsHigh = highScoreManager.GetHighScore();

            // Each popup loses the frame's elapsed time; the i-- after RemoveAt stops the element
            // that slides into slot i from being skipped.
            for (int i = 0; i < displays.Count; i++)
            {
                displays[i].TimeLeft -= gameTime.ElapsedGameTime;
                if (displays[i].TimeLeft <= TimeSpan.Zero)
                {
                    displays.RemoveAt(i);
                    i--;
                }
            }

            base.OnUpdate(gameTime);
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            // Drawn first, so the text below sits on black.
            SpriteBatch.Draw(Texture, blackoutRectangle, Color.Black);

            SpriteBatch.DrawString(font, "1UP", position1upLabel, labelColor);
            SpriteBatch.DrawString(font, string.Format(scoreFormatFull, Points1Up), position1upPoints, Color.White);

            SpriteBatch.DrawString(font, "2UP", position2upLabel, labelColor);
            SpriteBatch.DrawString(font, string.Format(scoreFormatFull, Points2Up), position2upPoints, Color.White);

            SpriteBatch.DrawString(font, "HIGH SCORE", positionHighScoreLabel, labelColor);
            SpriteBatch.DrawString(font, string.Format(scoreFormatFull, PointsHigh), positionHighScorePoints, Color.White);

            foreach (PointDisplay display in displays)
            {
                // A black copy offset 2 px right and down acts as a shadow under the white text.
                SpriteBatch.DrawString(smallFont, display.Text, display.PositionShadow, Color.Black);
                SpriteBatch.DrawString(smallFont, display.Text, display.Position, Color.White);
            }
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Points)
            {
                if (isScoringEnabled)
                {
                    Points points = (Points)data;

                    // Positioned points get a 1000 ms popup; other points only change the score.
                    if (points.IsPositioned)
                    {
                        // Centers the popup on the point's X, then keeps it 14 px clear of the
                        // left edge and about 15 px clear of the right. Example: a 30 px wide text
                        // at X 10 would start at -5 and is pushed to 14.
                        Vector2 size = smallFont.MeasureString(points.PointValue.ToString());

                        Vector2 position = new Vector2(points.Position.X - size.X / 2f, points.Position.Y);
                        if (position.X < 14) position.X = 14;
                        else if (position.X + size.X >= windowWidth - 14) position.X = windowWidth - 15 - size.X;

                        displays.Add(new PointDisplay(points.PointValue.ToString(),
                            position, TimeSpan.FromMilliseconds(1000)));
                    }

                    Points1Up += points.PointValue;
                    // PointsHigh is only the displayed value; nothing here writes it back to the
                    // high score manager.
                    if (Points1Up > PointsHigh) PointsHigh = Points1Up;

                    // The else-if chain grants at most one life per Points message. A single jump
                    // from 9,000 to 21,000 awards the first life; the second waits for the next
                    // Points message that arrives while the total is still at least 20,000.
                    if (!extraLife1 && Points1Up >= 10000)
                    {
                        extraLife1 = true;
                        Entity.MessageManager.SendBroadcast(MessageType.ExtraLife, null);
                        if (!gameSettings.IsAudioMuted) sound.Play(0.3f, 0, 0);
                    }
                    else if (!extraLife2 && Points1Up >= 20000)
                    {
                        extraLife2 = true;
                        Entity.MessageManager.SendBroadcast(MessageType.ExtraLife, null);
                        if (!gameSettings.IsAudioMuted) sound.Play(0.3f, 0, 0);
                    }
                    else if (!extraLife3 && Points1Up >= 30000)
                    {
                        extraLife3 = true;
                        Entity.MessageManager.SendBroadcast(MessageType.ExtraLife, null);
                        if (!gameSettings.IsAudioMuted) sound.Play(0.3f, 0, 0);
                    }
                }
            }
            else if (type == MessageType.SetPoints)
            {
                Points1Up = (int)data;
                // Replacing the score also resets the shown high score to the larger of the stored
                // high score and the new total, so a higher value reached only in this session is
                // dropped.
                PointsHigh = Math.Max(highScoreManager.GetHighScore(), Points1Up);
            }
            else if (type == MessageType.PointsRequest)
            {
                // The reply goes out as a broadcast rather than a return value, so requesters must
                // listen for PointsResponse.
                Entity.MessageManager.SendBroadcast(MessageType.PointsResponse, Points1Up);
            }
            else if (type == MessageType.EnableScoring)
            {
                // Data must be a bool.
                isScoringEnabled = (bool)data;
            }

            base.ReceiveBroadcast(type, data);
        }

        public class PointDisplay
        {
            /// <summary>
            /// Cached version of PositionShadow.
            /// </summary>
            private Vector2 positionShadow;

            public string Text { get; set; }
            public Vector2 Position { get; set; }
            /// <summary>
            /// The shadow is fixed at construction from the first Position; setting Position later
            /// does not move it.
            /// </summary>
            public Vector2 PositionShadow { get { return positionShadow; } protected set { positionShadow = value; } }
            public TimeSpan TimeLeft { get; set; }

            public PointDisplay(string text, Vector2 position, TimeSpan timeLeft)
            {
                this.Text = text;
                this.Position = position;
                this.PositionShadow = new Vector2(position.X + 2, position.Y + 2);
                this.TimeLeft = timeLeft;
            }
        }
    }
}
