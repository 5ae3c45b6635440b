using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ParticleManLibrary.Entities.Components.Audio
{
	/// <summary>
	/// A AudioComponent class.
	/// </summary>
	public class PlayerAudioComponent : Component
	{
        protected GameSettings gameSettings;
		protected SoundEffect upgradeSound;
		protected TimeSpan upgradeMax;
		protected TimeSpan upgradeElapsed;
		protected bool isUpgrade;
		protected TimeSpan captionMax;
		protected TimeSpan captionElapsed;
		protected bool isCaption;
        protected TimeSpan finishMax;
        protected TimeSpan finishElapsed;
        protected bool isFinish;

		/// <summary>
		/// Constructor, initializes a new instance of the PlayerAudioComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
        /// <param name="content">A ContentManager object.</param>
        /// <param name="gameSettings">A GameSettings object.</param>
        public PlayerAudioComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
            : base(entity, componentElement)
		{
            this.gameSettings = gameSettings;

            if (!gameSettings.IsAudioMuted)
            {
                upgradeSound = content.Load<SoundEffect>(gameSettings.AudioPath + "PlayerUpgradeSound");
            }

            // An upgrade runs three 3-second phases in order: upgrade, caption, then finish. As
            // each ends it broadcasts "Complete", "CompleteCaption" or "PostComplete", 9 seconds
            // in all.
            upgradeMax = TimeSpan.FromSeconds(3);
			upgradeElapsed = TimeSpan.Zero;
			isUpgrade = false;
			captionMax = TimeSpan.FromSeconds(3);
			captionElapsed = TimeSpan.Zero;
			isCaption = false;
            finishMax = TimeSpan.FromSeconds(3);
            finishElapsed = TimeSpan.Zero;
			isFinish = false;

			// Registered even when muted, because the timed events and the extra life don't depend
			// on audio.
			Entity.MessageManager.AddBroadcastListener(MessageType.PlayerUpgrade, this);
		}

		/// <summary>
		/// Updates the state of this component.
		/// </summary>
		/// <param name="gameTime">A GameTime object, provides a snapshot of timing values.</param>
        protected override void OnUpdate(SimpleGameTime gameTime)
		{
			// The else-if chain advances only one phase per update. Any overshoot past a maximum
			// is dropped when its timer resets.
			if (isUpgrade)
			{
				upgradeElapsed += gameTime.ElapsedGameTime;

				if (upgradeElapsed >= upgradeMax)
				{
					isUpgrade = false;
					isCaption = true;
					upgradeElapsed = TimeSpan.Zero;

					Entity.MessageManager.SendBroadcast(MessageType.Event, "Complete");
				}
			}
			else if (isCaption)
			{
				captionElapsed += gameTime.ElapsedGameTime;

				if (captionElapsed >= captionMax)
				{
					isCaption = false;
                    isFinish = true;
					captionElapsed = TimeSpan.Zero;

					Entity.MessageManager.SendBroadcast(MessageType.Event, "CompleteCaption");
				}
			}
            else if (isFinish)
            {
                finishElapsed += gameTime.ElapsedGameTime;

                if (finishElapsed >= finishMax)
                {
                    isFinish = false;
                    finishElapsed = TimeSpan.Zero;

                    Entity.MessageManager.SendBroadcast(MessageType.Event, "PostComplete");
                }
            }

			base.OnUpdate(gameTime);
		}

		/// <summary>
		/// Receives a broadcast message.
		/// </summary>
		/// <param name="type">Type of the message.</param>
		/// <param name="data">Data of the message, an object.</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
            if (type == MessageType.PlayerUpgrade)
			{
				// A repeated upgrade during the upgrade phase does not reset upgradeElapsed.
				// During a later phase it reruns the upgrade phase from zero, and then that phase
				// resumes where it was.
				isUpgrade = true;
				// ExtraLife is sent on every upgrade; only the sound depends on the mute setting.
				Entity.MessageManager.SendBroadcast(MessageType.ExtraLife, null);
                if (!gameSettings.IsAudioMuted) upgradeSound.Play(0.4f, 0.0f, 0.0f);
			}

			base.ReceiveBroadcast(type, data);
		}
	}
}
