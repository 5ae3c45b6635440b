/*
 * Broadcasts a NextScreen message when Enter or Space goes from released to pressed while the game
 * window is active. A key already held does not trigger it.
 */
using System;
using System.Xml.Linq;


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Input {
    public class StartInputComponent : Component {
        protected Game game;

        protected bool isDisabled;

        public StartInputComponent(Entity entity, XElement componentElement, Game game)
            : base(entity, componentElement) {

            this.game = game;

            // Starting disabled means a key held at creation sends nothing until it is released.
            this.isDisabled = true;
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {
            // Returning here leaves isDisabled unchanged while the window is inactive.
            if (!this.game.IsActive) return;

            Boolean pressedState = this.GetPressedState();

            if (pressedState && !this.isDisabled) {
                this.Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
            }

            // Storing this frame's state provides edge detection. A held key keeps isDisabled
            // true, so only a release followed by a new press sends NextScreen.
            this.isDisabled = pressedState;
        }

        protected Boolean GetPressedState() {
            KeyboardState ks = Keyboard.GetState();

            return (ks.IsKeyDown(Keys.Enter)) ||
                   (ks.IsKeyDown(Keys.Space));
        }

        public override void Pause(Boolean isPaused) {
            // Pausing or resuming requires a release before the next press counts.
            this.isDisabled = true;

            base.Pause(isPaused);
        }
    }
}
