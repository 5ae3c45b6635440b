#region Using Statements
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// The component that runs the entry of the initials of a new high score and shows them.
	/// </summary>
	public class NameEntryGraphicsComponent : GraphicsComponent
	{
		#region Properties
		/// <summary>
		/// The letters that the initials are chosen from
		/// </summary>
		protected const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";

		/// <summary>
		/// The high score manager
		/// </summary>
		protected HighScoreManager highScoreManager;

		/// <summary>
		/// The sprite font
		/// </summary>
		protected SpriteFont font;

		/// <summary>
		/// The player's points
		/// </summary>
		protected int points;

		/// <summary>
		/// The initials taken so far
		/// </summary>
		protected string name;

		/// <summary>
		/// The index of the letter being chosen
		/// </summary>
		protected int letterIndex;

		/// <summary>
		/// Whether the initials are being entered
		/// </summary>
		protected bool isNameEntryActive;

		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// Initializes a new instance of the <see cref="NameEntryGraphicsComponent"/> class.
		/// </summary>
		/// <param name="entity">The entity that owns this component</param>
		/// <param name="componentElement">The XML element that defines the initial state of this component</param>
		/// <param name="rectangle">The rectangle where the initials are shown</param>
		/// <param name="content">The content manager</param>
		/// <param name="spriteBatch">The sprite batch</param>
		/// <param name="highScoreManager">The high score manager</param>
		public NameEntryGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch,
			HighScoreManager highScoreManager)
			: base(entity, componentElement, rectangle, content, spriteBatch)
		{
			this.highScoreManager = highScoreManager;

			font = Content.Load<SpriteFont>(GameUtilities.FontPath + (componentElement.Attribute("Font") == null ? "Atari20" : componentElement.Attribute("Font").Value));
			name = string.Empty;
			letterIndex = 0;
			isNameEntryActive = false;

			Entity.MessageManager.AddBroadcastListener(MessageType.CheckHighScore, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.PointsResponse, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.NameEntryMove, this);
			Entity.MessageManager.AddBroadcastListener(MessageType.NameEntrySelect, this);
		}
		#endregion

		#region Draw Methods
		/// <summary>
		/// Draws the initials taken so far and the letter being chosen
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		protected override void OnDraw(SimpleGameTime gameTime)
		{
			if (isNameEntryActive)
				SpriteBatch.DrawString(font, name + Letters[letterIndex], Location, Color);
		}
		#endregion

		#region Message Handling Methods
		/// <summary>
		/// Receives a broadcast
		/// </summary>
		/// <param name="type">The type of broadcast</param>
		/// <param name="data">The data in the broadcast</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			if (type == MessageType.CheckHighScore)
			{
				Entity.MessageManager.SendBroadcast(MessageType.PointsRequest, null);
			}
			else if (type == MessageType.PointsResponse)
			{
				points = (int)data;

				// Enter the initials of a new high score, otherwise move on
				if (highScoreManager.IsNewHighScore(points))
				{
					isNameEntryActive = true;
					Entity.MessageManager.SendBroadcast(MessageType.NameEntryEnabled, isNameEntryActive);
				}
				else
				{
					Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
				}
			}
			else if (type == MessageType.NameEntryMove)
			{
				letterIndex = (letterIndex + (int)data + Letters.Length) % Letters.Length;
			}
			else if (type == MessageType.NameEntrySelect)
			{
				name += Letters[letterIndex];

				// Save the three initials and move on
				if (name.Length == 3)
				{
					isNameEntryActive = false;
					Entity.MessageManager.SendBroadcast(MessageType.NameEntryEnabled, isNameEntryActive);
					highScoreManager.SaveHighScore(name, points);
					Entity.MessageManager.SendBroadcast(MessageType.NextScreen, null);
				}
			}

			base.ReceiveBroadcast(type, data);
		}
		#endregion
	}
}
