/*
 * Opens a fixed external link in the browser when the left mouse button goes from released to
 * pressed while the game window is active. The disabled flag stores last frame's pressed state, so
 * only the press edge triggers navigation and holding the button does not repeat it.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Windows.Browser;
using System;

namespace ParticleManLibrary.Entities.Components.Input {

    public class PromoLinkInputComponent : Component {

        protected Game game;
        protected bool isDisabled;

        public PromoLinkInputComponent(Entity entity, XElement componentElement, Game game)
            : base(entity, componentElement) {

            this.game = game;
            // Starts disabled so that a button already held when the component is created must be
            // released before it can open the link.
            isDisabled = true;
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {

            if (!game.IsActive) {
                return;
            }

            bool isPressed = GetPressedState();
            if (isPressed && !isDisabled) {
                HtmlPage.Window.Navigate(new Uri("http://itunes.apple.com/us/app/ms.-particle-man/id500745010"));
            }

            // When the game is inactive the early return skips this line, so the flag keeps its
            // last value until the game is active again.
            isDisabled = isPressed;
        }

        protected bool GetPressedState() {
            return (Mouse.GetState().LeftButton == ButtonState.Pressed);
        }

        public override void Pause(bool isPaused) {
            // fixes a state bug (causing input link not to work) when you stop touching the screen and update is still disabled
            isDisabled = true;
            base.Pause(isPaused);
        }
    }
}
