/*
 * Turns keyboard, mouse and gamepad state into name-entry broadcasts, but only while a
 * NameEntryEnabled broadcast has switched it on. NameEntrySelect is sent on the update where a
 * confirm input goes down. Held Left or Right becomes NameEntryMove steps of -1 or 1: one step at
 * once, then, after a hold delay, repeated steps whose rate follows frame time. The fields
 * isDisabled, moveAmount and timeHeldElapsed carry this state from one update to the next.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Input
{
    public class NameEntryInputComponent : Component
    {
        protected Game game;
        protected GameSettings gameSettings;

        /// <summary>
        /// Holds whether a confirm input was down on the previous update; it starts true so a press
        /// already held when the component appears doesn't select.
        /// </summary>
        protected bool isDisabled;
        protected bool isNameEntryActive;

        protected int windowCenterX;
        protected int windowCenterY;
        protected Vector2 mousePositionPrevious;
        /// <summary>
        /// moveAmount counts toward plus or minus moveAmountMax; reaching either bound sends one
        /// move and sets the count back to 0.
        /// </summary>
        protected int moveAmountMax;
        protected int moveAmount;

        protected TimeSpan timeHeldMax;
        protected TimeSpan timeHeldElapsed;

        public NameEntryInputComponent(Entity entity, XElement componentElement, ExpressionCalculator expressionCalculator, GameSettings gameSettings, Game game)
            : base(entity, componentElement)
        {
            this.game = game;
            this.gameSettings = gameSettings;

            isDisabled = true;
            isNameEntryActive = false;

            moveAmountMax = 100;

            moveAmount = 0;

            timeHeldMax = TimeSpan.FromMilliseconds(500);
            timeHeldElapsed = TimeSpan.Zero;

            Entity.MessageManager.AddBroadcastListener(MessageType.NameEntryEnabled, this);
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // Input is ignored while the game window is not active.
            if (!game.IsActive) return;
            if (!isNameEntryActive) return;

            bool isPressed = GetPressedState();
            // Select fires only on the change from not pressed to pressed, so holding Enter sends
            // one NameEntrySelect rather than one per update.
            if (isPressed && !isDisabled)
            {
                Entity.MessageManager.SendBroadcast(MessageType.NameEntrySelect, null);
            }
            isDisabled = isPressed;

            KeyboardState keyboardState = Keyboard.GetState();
            if (keyboardState.IsKeyDown(Keys.Left) || keyboardState.IsKeyDown(Keys.Right))
            {
                // A new hold starts at a full plus or minus moveAmountMax, so the first step goes
                // out on this same update. Setting the count to 0 first drops any partial count
                // left from the last hold. Left wins when both keys are down.
                if (timeHeldElapsed == TimeSpan.Zero)
                {
                    moveAmount = 0;
                    moveAmount += keyboardState.IsKeyDown(Keys.Left) ? -1 * moveAmountMax : moveAmountMax;
                }
                timeHeldElapsed += gameTime.ElapsedGameTime;
                // After 500 ms held, each update adds 25 per base frame length of elapsed time. At
                // exactly one base frame per update that is 25, so a step goes out every fourth
                // update.
                if (timeHeldElapsed > timeHeldMax)
                {
                    float moveIncrement = 25f * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
                    moveAmount += keyboardState.IsKeyDown(Keys.Left) ? -1 * (int)Math.Round(moveIncrement) : (int)Math.Round(moveIncrement);
                }
            }
            else
            {
                timeHeldElapsed = TimeSpan.Zero;
            }

            if (moveAmount >= moveAmountMax)
            {
                Entity.MessageManager.SendBroadcast(MessageType.NameEntryMove, 1);
                moveAmount = 0;
            }
            else if (moveAmount <= -1 * moveAmountMax)
            {
                Entity.MessageManager.SendBroadcast(MessageType.NameEntryMove, -1);
                moveAmount = 0;
            }
        }

        protected void Reset()
        {
        }

        protected bool GetPressedState()
        {
            KeyboardState keyboardState = Keyboard.GetState();
            MouseState mouseState = Mouse.GetState();
            GamePadState gamepadState = GamePad.GetState(Microsoft.Xna.Framework.PlayerIndex.One);
            // Enter, Space, the first gamepad's A button, or either mouse button counts as a
            // press.
            return keyboardState.IsKeyDown(Keys.Enter)
                || keyboardState.IsKeyDown(Keys.Space)
                || gamepadState.Buttons.A == ButtonState.Pressed
                || mouseState.LeftButton == ButtonState.Pressed
                || mouseState.RightButton == ButtonState.Pressed;
        }

        public override void Pause(bool isPaused)
        {
            // Treats input as already held on resume, so a button kept down across the pause
            // doesn't select.
            isDisabled = true;
            if (!isPaused)
            {
                Reset();
            }
            base.Pause(isPaused);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            // The broadcast data must be a bool; it switches the component on or off.
            if (type == MessageType.NameEntryEnabled) isNameEntryActive = (bool)data;
            base.ReceiveBroadcast(type, data);
        }
    }
}
