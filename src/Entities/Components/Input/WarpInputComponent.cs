/*
 * Watches for Enter and Space held down together and broadcasts a GoToScreen message with the
 * fixed value 998 once the hold reaches three seconds of game time. Releasing either key or
 * pausing resets the timer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;
using System;

namespace ParticleManLibrary.Entities.Components.Input {

    public class WarpInputComponent : Component {

        protected Game game;
        protected TimeSpan holdMax;
        protected TimeSpan holdElapsed;

        public WarpInputComponent(Entity entity, XElement componentElement, Game game) : base(entity, componentElement) {

            this.game = game;

            holdMax = TimeSpan.FromSeconds(3);
            holdElapsed = TimeSpan.Zero;
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            if (!game.IsActive)
                return;

            if (GetPressedState()) {
                // The timer is not reset after the broadcast, so the message is sent again on
                // every update for as long as both keys stay held; an inactive game leaves the
                // timer untouched.
                holdElapsed += gameTime.ElapsedGameTime;
                if (holdElapsed >= holdMax) {
                    Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, 998);
                }
            }
            else {
                holdElapsed = TimeSpan.Zero;
            }
        }

        protected bool GetPressedState() {
            KeyboardState keyboardState = Keyboard.GetState();
            return (keyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyDown(Keys.Space));
        }

        public override void Pause(bool isPaused) {
            holdElapsed = TimeSpan.Zero;
            base.Pause(isPaused);
        }
    }
}
