using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Input
{
    /// <summary>
    /// Input component that generates a message from a particular subset of pressed keys.
    /// </summary>
    public class NextScreenInputComponent : Component
    {
        #region Instance variables

        protected Game game;
        protected bool isDisabled;
        protected TimeSpan delayMax, delayElapsed;
        protected bool delay;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an input component of a particular type.
        /// </summary>
        /// <param name="entity">Component's entity.</param>
        /// <param name="componentElement">Component's XML element.</param>
        /// <param name="game">Current game.</param>
        public NextScreenInputComponent(Entity entity, XElement componentElement, Game game) :
            base(entity, componentElement)
        {
            this.game = game;
            // Starts disabled so a key already held when the screen appears has to be released
            // before it can advance.
            isDisabled = true;
            // Delay in whole milliseconds; a missing, zero or negative value means no delay and no
            // Display event.
            delayMax = componentElement.Attribute("DelayWithDisplayEvent") == null ? TimeSpan.Zero :
                TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("DelayWithDisplayEvent").Value));
            delayElapsed = TimeSpan.Zero;
            delay = delayMax > TimeSpan.Zero;
        }

        #endregion

        #region Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // While the game window is inactive the delay does not advance and keys are not read.
            if (!game.IsActive)
                return;

            // Keys are ignored until the delay runs out; then Display is broadcast once, and a key
            // held through the delay must be released first.
            if (delay)
            {
                delayElapsed += gameTime.ElapsedGameTime;
                if (delayElapsed >= delayMax)
                {
                    delay = false;
                    isDisabled = true;
                    Entity.MessageManager.SendBroadcast(MessageType.Event, "Display");
                }
            }
            else
            {
                bool pressed = GetPressedState();
                // Edge-triggered: fires only on the update where Enter or Space goes from up to
                // down, never again while held.
                if (pressed && !isDisabled)
                {
                    // EnableScoring goes out before NextScreen.
                    Entity.MessageManager.SendBroadcast(MessageType.EnableScoring, true);
                    Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
                }

                isDisabled = pressed;
            }            
        }

        protected bool GetPressedState()
        {
            KeyboardState keyboardState = Keyboard.GetState();
            return keyboardState.IsKeyDown(Keys.Enter) || keyboardState.IsKeyDown(Keys.Space);
        }

        /// <summary>
        /// Resumes or pauses the component.
        /// </summary>
        /// <param name="isPaused">Is paused or not.</param>
        public override void Pause(bool isPaused)
        {
            // A key held across pausing or resuming must be released before it counts.
            isDisabled = true;
            base.Pause(isPaused);
        }

        /// <summary>
        /// Sets the enabled state of the component.
        /// </summary>
        /// <param name="isEnabled">The state of the component.</param>
        public override void SetEnabled(bool isEnabled)
        {
            // Same release requirement after enabling or disabling.
            isDisabled = true;
            base.SetEnabled(isEnabled);
        }

        #endregion
    }
}
