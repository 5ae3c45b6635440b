/*
 * Turns keyboard input into movement and jump messages for the player entity, and only polls while
 * the game window is active. Enter or Space sends one Jump per press: isDisabled keeps the
 * previous update's pressed state, so a held key does not repeat. The arrow keys build a direction
 * that is scaled by frame time. In paddle mode the movement is horizontal and goes only to the
 * owning entity; otherwise it is also broadcast to every listener. A PlayerFrozen broadcast stops
 * arrow movement but not jumping, and unpausing or the "Go" event calls Reset.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace ParticleManLibrary.Entities.Components.Input
{
    public class PlayerInputComponent : Component
    {
        #region Protected Fields

        protected Game game;

        protected ExpressionCalculator expressionCalculator;

        protected GameSettings gameSettings;

        protected int windowCenterX, windowCenterY;

        protected bool gatherMouseInput;

        protected int gatherMouseInputId;

        protected Vector2 mousePositionPrevious;

        protected bool isFrozen;

        protected bool isPaddleMode;

        protected bool isDisabled;

        protected float keyboardMultiplier, touchMultiplier;

        #endregion

        #region Initialization



        public PlayerInputComponent(Entity entity, XElement componentElement, ExpressionCalculator expressionCalculator, GameSettings gameSettings, Game game)
            : base(entity, componentElement)
        {
            this.game = game;

            this.expressionCalculator = expressionCalculator;

            this.gameSettings = gameSettings;

            // Starts true so that Enter or Space already held when the component is created sends
            // no Jump until it is released and pressed again.
            isDisabled = true;

            isFrozen = false;

            // Paddle mode is off unless the IsPaddleMode attribute is present; a value that
            // bool.Parse cannot read throws. Only non-paddle players subscribe to PlayerFrozen.
            isPaddleMode = componentElement.Attribute("IsPaddleMode") != null && bool.Parse(componentElement.Attribute("IsPaddleMode").Value);

            if (!isPaddleMode) Entity.MessageManager.AddBroadcastListener(MessageType.PlayerFrozen, this);

            // An absent attribute gives 1. The value is parsed with GameUtilities.CultureInfo, so
            // the decimal separator does not depend on the machine's culture.
            keyboardMultiplier = componentElement.Attribute("KeyboardMultiplier") == null ? 1 : float.Parse(componentElement.Attribute("KeyboardMultiplier").Value, GameUtilities.CultureInfo);

            touchMultiplier = componentElement.Attribute("TouchMultiplier") == null ? 1 : float.Parse(componentElement.Attribute("TouchMultiplier").Value, GameUtilities.CultureInfo);

            Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
        }

        #endregion

        #region Protected Methods

        protected bool GetPressedState()
        {
            KeyboardState keyboardState = Keyboard.GetState();

            return keyboardState.IsKeyDown(Keys.Enter) || keyboardState.IsKeyDown(Keys.Space);
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!game.IsActive) return;

            bool isPressed = GetPressedState();
            if (isPressed && !isDisabled)
            {
                Entity.MessageManager.SendMessage(MessageType.Jump, null, this);
            }
            isDisabled = isPressed;

            if (!isFrozen)
            {
                Vector2 direction = Vector2.Zero;
                if (Keyboard.GetState().IsKeyDown(Keys.Down)) direction.Y += 1;
                if (Keyboard.GetState().IsKeyDown(Keys.Up)) direction.Y -= 1;
                if (Keyboard.GetState().IsKeyDown(Keys.Left)) direction.X -= 1;
                if (Keyboard.GetState().IsKeyDown(Keys.Right)) direction.X += 1;
                if (direction != Vector2.Zero)
                {
                    // Speed is 22 units per base frame times the multiplier, scaled by the real
                    // frame length. With multiplier 1, Right and Up held and a frame twice
                    // BaseFrameLength, (1,-1) becomes (44,-44); diagonals are not normalized.
                    direction *= 22 * keyboardMultiplier * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);

                    if (isPaddleMode)
                    {
                        // A paddle moves only sideways, so Up and Down are dropped; with only Up
                        // or Down held, the message still goes out carrying a zero vector.
                        direction.Y = 0;

                        Entity.MessageManager.SendMessage(MessageType.Move, direction, this);
                    }
                    else
                    {
                        Entity.MessageManager.SendMessage(MessageType.Move, direction, this);
                        Entity.MessageManager.SendBroadcast(MessageType.Move, direction);
                    }
                }
            }
        }

        protected void Reset()
        {
        }

        #endregion

        #region Public Methods

        public override void Pause(bool isPaused)
        {
            if (!isPaused)
            {
                Reset();
            }

            base.Pause(isPaused);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.PlayerFrozen)
            {
                // Data must be a boxed bool; true stops arrow movement until a later PlayerFrozen
                // broadcast carries false.
                isFrozen = (bool)data;
            }
            else if (type == MessageType.Event)
            {
                // Event data is cast to string, so a non-string payload throws here; "Go" is what
                // the final boss intro broadcasts when it finishes.
                if ((string)data == "Go")
                {
                    Reset();
                }
            }

            base.ReceiveBroadcast(type, data);
        }

        #endregion
    }
}
