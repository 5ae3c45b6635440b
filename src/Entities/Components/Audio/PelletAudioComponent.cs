#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Linq;
#endregion

namespace ParticleManLibrary.Entities.Components.Audio
{
	/// <summary>
	/// The pellet audio class
	/// </summary>
	public class PelletAudioComponent : Component
	{
		/// <summary>
		/// The game settings
		/// </summary>
		protected GameSettings gameSettings;
		
		/// <summary>
		/// The sound index
		/// </summary>
		protected int soundIndex, soundCount;
		
		/// <summary>
		/// The pellet sounds
		/// </summary>
		protected List<SoundEffect> sounds;
				
		/// <summary>
		/// Initializes a new instance of the <see cref="PelletAudioComponent"/> class.
		/// </summary>
		/// <param name="content">The content manager.</param>
		public PelletAudioComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
			: base(entity, componentElement)
		{
			// Load all data
			this.gameSettings = gameSettings;
			
			// Sounds are loaded and the Pellet listener is registered only when audio is unmuted
			// at construction, so in that case sounds stays null. ReceiveBroadcast therefore
			// checks the mute flag again before indexing sounds.
			if (!gameSettings.IsAudioMuted)
			{
				// soundIndex is 1-based and cycles from 1 to soundCount. The assets loaded are
				// Item01 to Item06.
				soundIndex = 1;
				soundCount = 6;
				
				sounds = new List<SoundEffect>();
				for (int i = 0; i < soundCount; i++)
					sounds.Add(content.Load<SoundEffect>(gameSettings.AudioPath + "Item" + (i + 1).ToString("00")));
				
				Entity.MessageManager.AddBroadcastListener(MessageType.Pellet, this);
			}
		}
		
		/// <summary>
		/// Receives the broadcast.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="data">The data.</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			if (!gameSettings.IsAudioMuted)
			{
				if (type == MessageType.Pellet)
				{
					// The -1 converts the 1-based index to a list position. Playback uses volume
					// 0.8 with no pitch or pan shift.
					sounds[soundIndex - 1].Play(0.8f, 0.0f, 0.0f);
					
					// The index wraps from 6 back to 1, so successive pellets step through the six
					// sounds in order.
					soundIndex++;
					if (soundIndex > soundCount)
						soundIndex = 1;
				}
			}
			
			base.ReceiveBroadcast(type, data);
		}
	}
}
