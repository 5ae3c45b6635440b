using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace ParticleManLibrary.Entities.Components.Input
{
    //this pause/exit input is the same as the general pause input
    //check there for full comments
    public class PauseExitInputComponent : Component
    {
        protected Game game;
        protected bool isDisabled;
        protected bool isPaused;

        public PauseExitInputComponent( Entity entity, XElement componentElement, Game game )
            : base( entity, componentElement )
        {
            this.game = game;
            // Starts disabled, so a key that is already held when this appears must be released
            // before it can toggle.
            isDisabled = true;
            isPaused = false;
        }

        protected override void OnUpdate( SimpleGameTime gameTime )
        {
            // No input is read while the window is inactive, and the toggle state is left
            // untouched.
            if( !game.IsActive )
            {
                return;
            }

            bool pressedState = GetPressedState();

            // Wait for key to be pressed and released
            if( pressedState && !isDisabled )
            {
                isDisabled = true;
                isPaused = !isPaused;

                //difference here is the broadcast is what changes
                //it is actually set to say to pause and stop everything
                //everybody receives this!
                Entity.MessageManager.SendBroadcast( MessageType.Pause, isPaused );
            }
            // Holds whether the key was down on the last update. A toggle fires only on the update
            // where it goes from up to down.
            isDisabled = pressedState;
        }
        protected bool GetPressedState()
        {
            //no key is ever reported as pressed here
            return false;
        }

        public override void Pause( bool isPaused )
        {
            //just makes sure this class knows the game is paused
            //so when it unpauses it knows it too
            this.isPaused = isPaused;
            // After any pause change, the key must be released before it can toggle again.
            isDisabled = true;

            //the normal pause code is used here too
            base.Pause( isPaused );
        }
    }
}
