/*
 * Broadcasts RestartGame when the player freshly presses Enter, Space, gamepad A or either mouse
 * button. If a Time attribute is given, it also broadcasts after that many milliseconds of active
 * play. As in the player input, isDisabled holds the previous pressed state so that only the
 * transition from released to pressed counts.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Input
{
    public class RestartGameInputComponent : Component
    {
        #region Protected Fields

        protected Game game;

        protected bool isDisabled;

        protected TimeSpan timeElapsed;

        protected TimeSpan timeMax;

        protected bool isTimeEnabled;

        #endregion

        #region Initialization



        public RestartGameInputComponent(Entity entity, XElement componentElement, Game game)
            : base(entity, componentElement)
        {
            this.game = game;

            // Starting disabled means a button still held from the previous screen cannot restart
            // at once.
            isDisabled = true;

            timeElapsed = TimeSpan.Zero;

            if (componentElement.Attribute("Time") == null)
            {
                isTimeEnabled = false;
                timeMax = TimeSpan.Zero;
            }
            else
            {
                isTimeEnabled = true;
                // Time is whole milliseconds parsed with int.Parse; a non-integer value throws
                // during construction.
                timeMax = TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("Time").Value));
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!game.IsActive) return;

            bool isPressed = GetPressedState();
            if (isPressed && !isDisabled)
            {
                Go();
            }
            isDisabled = isPressed;

            if (isTimeEnabled)
            {
                // Time accumulates only while the window is active, because of the early return
                // above.
                timeElapsed += gameTime.ElapsedGameTime;

                // Once reached, this stays true, since timeElapsed is never reset, so Go runs on
                // every later active update.
                if (timeElapsed >= timeMax)
                {
                    Go();
                }
            }
        }

        protected void Go()
        {
            Entity.MessageManager.SendBroadcast(MessageType.RestartGame, null);
        }

        protected bool GetPressedState()
        {
            KeyboardState keyboardState = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();
            GamePadState gamePadState = GamePad.GetState(PlayerIndex.One);

            return keyboardState.IsKeyDown(Keys.Enter) || keyboardState.IsKeyDown(Keys.Space) || gamePadState.Buttons.A == ButtonState.Pressed || mouseState.LeftButton == ButtonState.Pressed || mouseState.RightButton == ButtonState.Pressed;
        }

        #endregion

        #region Public Methods

        public override void Pause(bool isPaused)
        {
            // A button held across pause or resume counts as already pressed and must be released
            // first.
            isDisabled = true;

            base.Pause(isPaused);
        }

        #endregion
    }
}
