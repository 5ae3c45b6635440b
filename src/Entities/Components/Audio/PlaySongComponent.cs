using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace ParticleManLibrary.Entities.Components.Audio
{
	/// <summary>
	/// An AudioComponent class.
	/// </summary>
	public class PlaySongComponent : Component
	{
        protected GameSettings gameSettings;
        protected bool stopOnComplete;
		protected bool isPlayed;
		protected bool isStopped;
		protected bool loop;
		protected float volume;
		protected Song song;

		/// <summary>
		/// Constructor, initializes a new instance of the PlaySongComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
        /// <param name="content">A ContentManager object.</param>
        /// <param name="gameSettings">A GameSettings object.</param>
        public PlaySongComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
            : base(entity, componentElement)
		{
            this.gameSettings = gameSettings;

            if (!gameSettings.IsAudioMuted)
            {
                isPlayed = false;
                isStopped = false;
                // StopOnComplete defaults to true and Loop to false.
                stopOnComplete = componentElement.Attribute("StopOnComplete") != null ? bool.Parse(componentElement.Attribute("StopOnComplete").Value) : true;
                loop = componentElement.Attribute("Loop") != null ? bool.Parse(componentElement.Attribute("Loop").Value) : false;
                // Volume is a percentage: "75" gives 0.75, "150" is clamped to 1.0 and a negative
                // value to 0. Without the attribute the song plays at full volume.
                volume = componentElement.Attribute("Volume") != null ? 0.01f * float.Parse(componentElement.Attribute("Volume").Value, GameUtilities.CultureInfo) : 1.0f;
                if (volume < 0.0f) volume = 0.0f; else if (volume > 1.0f) volume = 1.0f;
                song = content.Load<Song>(gameSettings.AudioPath + componentElement.Attribute("Sound").Value);
                // Hints the player to start loading the song now, so the first play in OnUpdate
                // starts sooner.
                song.HintBeginPreload();

                Entity.MessageManager.AddBroadcastListener(MessageType.Kill, this);
                Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
            }
		}

		/// <summary>
		/// Updates the state of this component.
		/// </summary>
		/// <param name="gameTime">A GameTime object, provides a snapshot of timing values.</param>
        protected override void OnUpdate(SimpleGameTime gameTime)
		{
            if (!gameSettings.IsAudioMuted)
            {
                // The song starts once, on the first update rather than in the constructor.
                // isStopped keeps it silent if Kill or a completion event arrived first.
                if (!isPlayed && !isStopped)
                {
                    isPlayed = true;
                    PlaySong();
                }
            }
		}

        /// <summary>
        /// Plays the current sound.
        /// </summary>
		protected void PlaySong()
		{
			// MediaPlayer is shared by the whole game. Without control nothing plays, yet isPlayed
			// stays true, so OnUpdate won't retry.
			if (MediaPlayer.GameHasControl)
			{
				// Stopping first ends any song another component started, before this song's
				// volume and repeat settings take effect.
				MediaPlayer.Stop();
				MediaPlayer.Volume = volume;
				MediaPlayer.IsRepeating = loop;
				MediaPlayer.Play(song);
			}
		}

		/// <summary>
		/// Sets the pause/play status of this component.
		/// </summary>
		/// <param name="isPaused">If a value is assigned as true then the component is paused otherwise play.</param>
		public override void Pause(bool isPaused)
		{
            if (!gameSettings.IsAudioMuted)
            {
                if (MediaPlayer.GameHasControl)
                {
                    if (isPaused)
                    {
                        if (!isStopped) MediaPlayer.Pause();
                    }
                    else
                    {
                        // Resumes only after the song has really started and was not stopped, so
                        // unpausing never starts it early or revives it.
                        if (!isStopped && isPlayed) MediaPlayer.Resume();
                    }
                }
            }

			base.Pause(isPaused);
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
                if (type == MessageType.Kill)
                {
                    isStopped = true;
                    if (MediaPlayer.GameHasControl) MediaPlayer.Stop();
                }
                else if (type == MessageType.Event)
                {
                    // Both "Complete" and "PreComplete" end the song, but only when stopOnComplete
                    // is set. The stop is permanent for this component.
                    if ((string)data == "Complete" || (string)data == "PreComplete")
                    {
                        if (stopOnComplete)
                        {
                            isStopped = true;
                            if (MediaPlayer.GameHasControl) MediaPlayer.Stop();
                        }
                    }
                }
            }

			base.ReceiveBroadcast(type, data);
		}

        public override void SetEnabled(bool isEnabled)
        {
            // gameSettings is null if this runs before the constructor body assigns it.
            // Re-enabling restarts the song from the beginning, but only once it has played and
            // was not stopped.
            if (gameSettings != null && !gameSettings.IsAudioMuted && isEnabled != false && !isStopped && isPlayed)
            {
                PlaySong();
            }

            base.SetEnabled(isEnabled);
        }
	}
}
