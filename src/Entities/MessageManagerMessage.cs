namespace ParticleManLibrary.Entities
{
	/// <summary>
	/// A cloned message to send to a listener
	/// </summary>
	public class MessageManagerMessage
	{
		#region Properties
		/// <summary>
		/// The type of message
		/// </summary>
		private MessageType _Type;

		/// <summary>
		/// The type of message
		/// </summary>
		public MessageType Type
		{
			// A copy of a sent message, holding its type, data and sender.
			get { return _Type; }
			set { _Type = value; }
		}

		/// <summary>
		/// The data in the message
		/// </summary>
		private object _Data;

		/// <summary>
		/// The data in the message
		/// </summary>
		public object Data
		{
			// Data is untyped, and each receiver casts it to what its type implies, such as
			// Position for PlayerPositionChanged.
			get { return _Data; }
			set { _Data = value; }
		}

		/// <summary>
		/// The component that sent the original message
		/// </summary>
		private Component _Sender;

		/// <summary>
		/// The component that sent the original message
		/// </summary>
		public Component Sender
		{
			get { return _Sender; }
			set { _Sender = value; }
		}
		#endregion
	}
}
