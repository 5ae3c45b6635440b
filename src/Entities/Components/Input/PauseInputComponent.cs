/*
 * Turns loss of window focus, and a press of a pause control, into Pause broadcasts on the
 * entity's message manager. Each update either forces the paused state while the window is
 * inactive or toggles it on the frame the control goes from released to pressed. The Pause
 * override keeps this component's own state in step when pausing comes from elsewhere.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Input
{
    public class PauseInputComponent : Component
    {
        protected Game game;
        protected GameSettings gameSettings;

        /// <summary>
        /// Latch holding the previous frame's pressed state; starting true means a control already
        /// held at creation must be released before it can toggle.
        /// </summary>
        protected bool isDisabled;
        protected bool isPaused;

        public PauseInputComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings, Game game)
            : base(entity, componentElement)
        {
            this.game = game;
            this.gameSettings = gameSettings;

            isDisabled = true;
            isPaused = false;
        }

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            // While the window lacks focus, paused is forced and rebroadcast on every update, not
            // just the first.
            if (!game.IsActive)
            {
                isPaused = true;
                Entity.MessageManager.SendBroadcast(MessageType.Pause, isPaused);
            }
            else
            {
                bool curr = GetPressedState();
                if (curr && !isDisabled)
                {
                    isDisabled = true;
                    isPaused = !isPaused;
                    Entity.MessageManager.SendBroadcast(MessageType.Pause, isPaused);
                }
                // Copying the current state makes the toggle fire only on a released-to-pressed
                // edge; holding the control keeps the latch true, so later frames skip the branch
                // above.
                isDisabled = curr;
            }
        }

        protected bool GetPressedState()
        {
            return false;
        }

        public override void Pause(bool isPaused)
        {
            this.isPaused = isPaused;
            // Setting the latch means a control still held when pause arrives from outside cannot
            // flip it straight back.
            this.isDisabled = true;

            base.Pause(isPaused);
        }
    }
}
