using System;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities.Components.Logic
{
    /// <summary>
    /// Contains data associated with a 'Continue' message.
    /// </summary>
    public class ContinueMessage
    {
        public int Screen { get; set; }
        public int Lives { get; set; }
        public int Scores { get; set; }
    }

	/// <summary>
	/// A LogicComponent class.
	/// </summary>
	public class ContinueMessageLogicComponent : Component
	{
		protected bool sent;
        protected string messageType;
        protected int continueScreen;

		/// <summary>
		/// Constructor, initializes a new instance of the ContinueMessageLogicComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
        public ContinueMessageLogicComponent(Entity entity, XElement componentElement) : base(entity, componentElement)
		{
			sent = false;
            // MessageType is required. Lower-casing makes "Check", "SET" and "go" all match.
            messageType = componentElement.Attribute("MessageType").Value.ToLower();
            // Screen defaults to 0 and is sent only with "set", as a boxed int.
            continueScreen = componentElement.Attribute("Screen") == null ? 0 : int.Parse(componentElement.Attribute("Screen").Value);
		}

		/// <summary>
		/// Updates the state of this component.
		/// </summary>
		/// <param name="gameTime">A GameTime object, provides a snapshot of timing values.</param>
        protected override void OnUpdate(SimpleGameTime gameTime)
		{
			if (!sent)
			{
                // Set before broadcasting, so the message goes out once, on the first update. An
                // unknown type sends nothing but still counts as sent.
                sent = true;

                if (messageType == "check")
                {
                    Entity.MessageManager.SendBroadcast(MessageType.ContinueCheck, null);
                }
                else if (messageType == "set")
                {
                    Entity.MessageManager.SendBroadcast(MessageType.ContinueSet, continueScreen);
                }
                else if (messageType == "go")
                {
                    Entity.MessageManager.SendBroadcast(MessageType.ContinueGo, null);
                }
			}

			base.OnUpdate(gameTime);
		}
	}
}
