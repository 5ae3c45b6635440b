/*
 * Routes screen, effect, debug, pause, exit and restart broadcasts from any entity to the matching
 * GameManager method. The constructor subscribes to nine broadcast types, and the switch in
 * ReceiveBroadcast forwards each one, casting the payload where the method needs an argument.
 */
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Special
{
    class GameManagerComponent : Component
    {
        protected GameManager gameManager;
        #region Initialization

        public GameManagerComponent(Entity entity, XElement componentElement, GameManager gameManager)
            : base(entity, componentElement)
        {
            this.gameManager = gameManager;

            Entity.MessageManager.AddBroadcastListener(MessageType.SameScreen, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.NextScreen, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.GoToScreen, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.EffectParam, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.DebugMessage, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.Pause, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ExitGame, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.RestartGame, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ClearEffects, this);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Unlike the other components, it does not call base.ReceiveBroadcast; types outside the
        /// switch are ignored.
        /// </summary>
        public override void ReceiveBroadcast(MessageType type, object data)
        {
            switch (type)
            {
                case MessageType.SameScreen:
                    gameManager.SameScreen();
                    break;
                case MessageType.NextScreen:
                    gameManager.NextScreen();
                    break;
                case MessageType.GoToScreen:
                    // Data must be a boxed int, such as the 6 from the leaderboard logic or the
                    // time display's GoToScreen value; any other type throws.
                    gameManager.GoToScreen((int)data);
                    break;
                case MessageType.EffectParam:
                    gameManager.SetEffectParam((EffectParam)data);
                    break;
                case MessageType.DebugMessage:
                    gameManager.ShowDebugMessage((string)data);
                    break;
                case MessageType.Pause:
                    // Data must be a boxed bool giving the new paused state.
                    gameManager.Pause((bool)data);
                    break;
                case MessageType.ExitGame:
                    gameManager.ExitGame();
                    break;
                case MessageType.RestartGame:
                    gameManager.RestartGame();
                    break;
                case MessageType.ClearEffects:
                    gameManager.ClearEffects();
                    break;
            }
        }
        #endregion
    }
}
