/*
 * Saves a continue point and restores it later, purely through broadcasts. ContinueSet stores a
 * screen number and asks for the current points and lives, and the PointsResponse and
 * LivesResponse values are stored when they arrive. ContinueGo sends those points and lives back
 * out and then moves to the stored screen. ContinueCheck picks a screen depending on whether a
 * continue point has been set.
 */
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Logic
{
    public class ContinueManagerLogicComponent : Component
    {
        /// <summary>
        /// 0 means no continue point has been saved, so a ContinueSet with 0 also leaves it looking
        /// unset.
        /// </summary>
        protected int continueScreen;
        protected int continueLives;
        protected int continuePoints;

        public ContinueManagerLogicComponent(Entity entity, XElement componentElement)
            : base(entity, componentElement)
        {
            continueScreen = 0;

            Entity.MessageManager.AddBroadcastListener(MessageType.ContinueGo, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ContinueCheck, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.ContinueSet, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.PointsResponse, this);
            Entity.MessageManager.AddBroadcastListener(MessageType.LivesResponse, this);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.ContinueGo)
            {
                // Points and lives are restored before GoToScreen is sent.
                Entity.MessageManager.SendBroadcast(MessageType.SetPoints, continuePoints);
                Entity.MessageManager.SendBroadcast(MessageType.SetLives, continueLives);

                Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, continueScreen);
            }
            else if (type == MessageType.ContinueCheck)
            {
                // Goes to screen 4 when nothing is saved, otherwise to screen 991.
                if (continueScreen == 0) Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, 4);
                else Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, 991);
            }
            else if (type == MessageType.ContinueSet)
            {
                // The data must be an int screen number. LivesGraphicsComponent answers the
                // LivesRequest sent below with the LivesResponse handled further down.
                continueScreen = (int)data;

                Entity.MessageManager.SendBroadcast(MessageType.PointsRequest, null);
                Entity.MessageManager.SendBroadcast(MessageType.LivesRequest, null);
            }
            else if (type == MessageType.PointsResponse)
            {
                continuePoints = (int)data;
            }
            else if (type == MessageType.LivesResponse)
            {
                continueLives = (int)data;
            }
            base.ReceiveBroadcast(type, data);
        }
    }
}
