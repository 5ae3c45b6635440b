using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Xml.Linq;
using System;

namespace ParticleManLibrary.Entities.Components.Input {

    public class WarpInputComponent : Component {

        protected Game game;
        protected TimeSpan continueMax;
        protected TimeSpan continueElapsed;

        public WarpInputComponent(Entity entity, XElement componentElement, Game game) : base(entity, componentElement) {

            this.game = game;

            continueMax = TimeSpan.FromSeconds(3);
            continueElapsed = TimeSpan.Zero;
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            if (!game.IsActive)
                return;

            if (GetPressedState()) {
                continueElapsed += gameTime.ElapsedGameTime;
                if (continueElapsed >= continueMax) {
                    Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, 998);
                }
            }
            else {
                continueElapsed = TimeSpan.Zero;
            }
        }

        protected bool GetPressedState() {
            KeyboardState keyboardState = Keyboard.GetState();
            return (keyboardState.IsKeyDown(Keys.Enter) && keyboardState.IsKeyDown(Keys.Space));
        }

        public override void Pause(bool isPaused) {
            continueElapsed = TimeSpan.Zero;
            base.Pause(isPaused);
        }
    }
}
