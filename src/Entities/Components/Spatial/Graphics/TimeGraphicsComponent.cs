/*
 * Draws the level timer as two digits. It starts at 99 and counts down one unit per 500 ms in
 * Normal mode, and at 0 it broadcasts Kill. The "Complete" event moves it through PreTally, Tally
 * and PostTally. Tally turns each remaining unit into a Points broadcast, or all of them at once
 * if the player presses a button. PostTally then moves to another screen. The "PreComplete" and
 * "PostComplete" events pause and resume updates. A Kill broadcast stops the timer unless
 * IsCompleteOnDeath is set.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public class TimeGraphicsComponent : GraphicsComponent
    {
        #region Protected Fields

        protected Game game;

        protected GameSettings gameSettings;

        protected SpriteFont font;

        protected Color color;

        protected Color flashingColor;

        protected SoundEffect soundPoint, soundPointEnd, soundTick;

        protected int timeLeft;

        protected bool enabled;

        protected int pointsPerTick = 2;

        protected int? screenOnComplete;

        protected bool restartOnComplete;

        protected bool isTallyEnabled;

        protected bool isCompleteOnDeath;

        protected TimeSpan timeElapsed;

        protected TimeSpan timeTick;

        protected TimeSpan timeHalfTick;

        protected TimeSpan timePreTally;

        protected TimeSpan timeTally;

        protected TimeSpan timePostTally;

        protected Mode mode;

        protected bool isPressDisabled;

        #endregion

        #region Initialization



        public TimeGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch, GameSettings gameSettings, Game game)
            : base(entity, componentElement, rectangle, content, spriteBatch)
        {
            this.game = game;

            this.gameSettings = gameSettings;

            font = Content.Load<SpriteFont>(GameUtilities.FontPath + "Atari20");

            color = Color.White;

            flashingColor = new Color(255, 0, 0);

            if (!gameSettings.IsAudioMuted)
            {
                soundPoint = Content.Load<SoundEffect>(gameSettings.AudioPath + "TimePoint");

                soundPointEnd = Content.Load<SoundEffect>(gameSettings.AudioPath + "1Up");

                soundTick = Content.Load<SoundEffect>(gameSettings.AudioPath + "TimeTick");
            }

            timeLeft = 99;

            enabled = true;

            screenOnComplete = componentElement.Attribute("GoToScreen") != null ? (int?)int.Parse(componentElement.Attribute("GoToScreen").Value) : null;

            restartOnComplete = componentElement.Attribute("Restart") != null && bool.Parse(componentElement.Attribute("Restart").Value);

            // The tally is on unless the attribute is present and false.
            isTallyEnabled = componentElement.Attribute("IsTallyEnabled") == null || bool.Parse(componentElement.Attribute("IsTallyEnabled").Value);

            isCompleteOnDeath = componentElement.Attribute("IsCompleteOnDeath") != null && bool.Parse(componentElement.Attribute("IsCompleteOnDeath").Value);

            timeElapsed = TimeSpan.Zero;

            timeTick = TimeSpan.FromMilliseconds(500);

            // Half of the 500 ms tick, 250 ms, which splits each tick into a white half and a red
            // half.
            timeHalfTick = TimeSpan.FromMilliseconds(timeTick.TotalMilliseconds / 2);

            timePreTally = TimeSpan.FromMilliseconds(1000);

            // One unit is tallied about every 1.9 base frames.
            timeTally = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 1.9);

            timePostTally = TimeSpan.FromMilliseconds(2000);

            mode = Mode.Normal;

            Vector2 size = font.MeasureString(timeLeft.ToString());
            // Centres the text on the configured point by the measured size of "99". For example,
            // a point at (400,300) and text 40×20 gives the rectangle (380,290,40,20).
            Reposition(new Rectangle(Rectangle.X - (int)Math.Round(size.X / 2), Rectangle.Y - (int)Math.Round(size.Y / 2), (int)(Math.Round(size.X)), (int)(Math.Round(size.Y))));

            isPressDisabled = true;

            Entity.MessageManager.AddBroadcastListener(MessageType.Kill, this);

            Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!game.IsActive) return;

            if (!enabled) return;

            timeElapsed += gameTime.ElapsedGameTime;

            if (mode == Mode.Normal)
            {
                if (timeElapsed >= timeTick && timeLeft > 0)
                {
                    timeElapsed = TimeSpan.Zero;
                    // The timer resets only when it decrements, so once the count is 0 the elapsed
                    // time keeps growing.
                    timeLeft--;

                    if (timeLeft == 0)
                    {
                        // This component also hears the Kill and disables itself, unless
                        // isCompleteOnDeath is set.
                        Entity.MessageManager.SendBroadcast(MessageType.Kill, 1);
                    }
                    else if (timeLeft < 10)
                    {
                        // Below 10, the tick sound plays on even values only: 8, 6, 4 and 2.
                        if (timeLeft % 2 == 0 && !gameSettings.IsAudioMuted)
                            soundTick.Play(0.4f, 0, 0);
                    }
                }

                // In the last ten units, the digits are white for the first 250 ms after each
                // decrement and red after that; at 0 they stay red.
                if (timeLeft < 10 && timeElapsed > timeHalfTick)
                    color = flashingColor;
                else
                    color = Color.White;

            }
            else if (mode == Mode.PreTally)
            {
                if (!isTallyEnabled)
                {
                    timeElapsed = TimeSpan.Zero;

                    // No break follows, so the check below also runs; timeElapsed is now zero, so
                    // it passes only if timePreTally is zero.
                    mode = Mode.PostTally;
                }
                if (timeElapsed >= timePreTally)
                {
                    timeElapsed = TimeSpan.Zero;

                    // With nothing left to tally, it goes straight to the final wait.
                    mode = timeLeft > 0 ? Mode.Tally : Mode.PostTally;
                }
            }
            else if (mode == Mode.Tally)
            {
                if (timeElapsed >= timeTally && timeLeft > 0)
                {
                    bool isPressed = GetPressedState();

                    // Only a fresh press skips. The first one awards all remaining units in one
                    // Points broadcast: 40 left gives Points.TimeTick × 40, the same total as
                    // tallying them one by one.
                    if (isPressed && !isPressDisabled)
                    {
                        Entity.MessageManager.SendBroadcast(MessageType.Points, new Points(Points.TimeTick * timeLeft));

                        timeElapsed = TimeSpan.Zero;

                        timeLeft = 0;

                        mode = Mode.PostTally;
                    }
                    else
                    {
                        // The pressed state is only sampled on tally steps, so the release and the
                        // new press must fall on different steps.
                        isPressDisabled = isPressed;

                        // The sound test uses the value before it drops, so it plays on every
                        // other unit.
                        if (!gameSettings.IsAudioMuted && timeLeft % 2 == 0) soundPoint.Play(0.12f, 0, 0);

                        Entity.MessageManager.SendBroadcast(MessageType.Points, new Points(Points.TimeTick));

                        timeElapsed = TimeSpan.Zero;

                        timeLeft--;

                        if (timeLeft == 0)
                        {
                            mode = Mode.PostTally;
                        }
                    }
                }
            }
            else if (mode == Mode.PostTally)
            {
                if (timeElapsed >= timePostTally)
                {
                    // After 2 s this repeats every update. RestartGame is sent first when set;
                    // then GoToScreen goes out if a screen was configured, otherwise NextScreen.
                    if (restartOnComplete)
                        Entity.MessageManager.SendBroadcast(MessageType.RestartGame, null);

                    if (screenOnComplete != null)
                        Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, screenOnComplete.Value);
                    else
                        Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }
            }
        }

        protected bool GetPressedState()
        {
            KeyboardState keyboardState = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            return keyboardState.IsKeyDown(Keys.Enter) || keyboardState.IsKeyDown(Keys.Space) || gamePadState.Buttons.A == ButtonState.Pressed || mouseState.LeftButton == ButtonState.Pressed || mouseState.RightButton == ButtonState.Pressed;
        }

        protected override void OnDraw(SimpleGameTime gameTime)
        {
            // The "00" format pads to two digits, so 7 is drawn as "07".
            SpriteBatch.DrawString(font, timeLeft.ToString("00"), Location, color);
        }

        #endregion

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Event)
            {
                if ((string)data == "Complete")
                {
                    timeElapsed = TimeSpan.Zero;

                    mode = Mode.PreTally;

                    // A button already held when completion arrives cannot skip the tally until it
                    // is released.
                    isPressDisabled = true;
                }
                else if ((string)data == "PreComplete")
                {
                    enabled = false;
                }
                else if ((string)data == "PostComplete")
                {
                    enabled = true;
                }
            }
            else if (type == MessageType.Kill && !isCompleteOnDeath)
            {
                // Only updates stop; OnDraw keeps showing the last value.
                enabled = false;
            }

            base.ReceiveBroadcast(type, data);
        }

        protected enum Mode { Normal, PreTally, Tally, PostTally }
    }
}
