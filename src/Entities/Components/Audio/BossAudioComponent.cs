using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace ParticleManLibrary.Entities.Components.Audio
{
	/// <summary>
	/// A AudioComponent class.
	/// </summary>
	public class BossAudioComponent : Component
	{
        /// <summary>
        /// The sounds and listeners below are set up only when audio is on; when muted, no messages
        /// arrive and these fields stay unset.
        /// </summary>
        protected GameSettings gameSettings;
		protected int soundIndex;
		protected int soundCount;
		protected List<SoundEffect> collisionSounds;
		protected SoundEffect collisionSoundThud;
		protected SoundEffect mergeSound;
		protected int totalCollisions;

		/// <summary>
		/// Constructor, initializes a new instance of the BossAudioComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
        /// <param name="content">A ContentManager object.</param>
        /// <param name="gameSettings">A GameSettings object.</param>
        public BossAudioComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
            : base(entity, componentElement)
		{
            this.gameSettings = gameSettings;

            if (!gameSettings.IsAudioMuted)
            {
                // Read only when audio is on, and a missing TotalCollisions attribute throws here.
                // It picks which slot gets the final sound.
                totalCollisions = int.Parse(componentElement.Attribute("TotalCollisions").Value);
                // soundIndex is 1-based and runs 1..soundCount; ReceiveMessage subtracts 1 to
                // index the list.
                soundIndex = 1;
                soundCount = 4;
                collisionSounds = new List<SoundEffect>();

                for (int a = 0; a < soundCount; a++)
                {
                    // Slot totalCollisions - 1 loads the last sound instead of its own, e.g.
                    // TotalCollisions 2 loads 1, 4, 3, 4. Values outside 1..4 change no slot.
                    if (a == totalCollisions - 1)
                        collisionSounds.Add(content.Load<SoundEffect>(gameSettings.AudioPath + "BossCollision" + soundCount));
                    else
                        collisionSounds.Add(content.Load<SoundEffect>(gameSettings.AudioPath + "BossCollision" + (a + 1)));
                }

                collisionSoundThud = content.Load<SoundEffect>(gameSettings.AudioPath + "BossCollisionThud");
                mergeSound = content.Load<SoundEffect>(gameSettings.AudioPath + "BossMerge");

                Entity.MessageManager.AddMessageListener(MessageType.Collision, this);
                Entity.MessageManager.AddBroadcastListener(MessageType.ParticlesMerging, this);
            }
        }

		/// <summary>
		/// Receives a component message.
		/// </summary>
		/// <param name="type">Type of the message.</param>
		/// <param name="data">Data of the message, an object.</param>
		public override void ReceiveMessage(MessageType type, object data)
		{
            if (!gameSettings.IsAudioMuted)
            {
                if (type == MessageType.Collision)
                {
                    // Plays the current slot, then advances with wrap-around: 1, 2, 3, 4, 1, ...
                    // The thud plays on every collision as well.
                    collisionSounds[soundIndex - 1].Play(0.5f, 0.0f, 0.0f);
                    soundIndex++;
                    if (soundIndex > soundCount) soundIndex = 1;
                    collisionSoundThud.Play(0.5f, 0.0f, 0.0f);
                }
            }

			base.ReceiveMessage(type, data);
		}

		/// <summary>
		/// Receives a broadcast message.
		/// </summary>
		/// <param name="type">Type of the message.</param>
		/// <param name="data">Data of the message, an object.</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			if (!gameSettings.IsAudioMuted)
			{
				if (type == MessageType.ParticlesMerging)
				{
					mergeSound.Play();
				}
            }

			base.ReceiveBroadcast(type, data);
		}
	}
}
