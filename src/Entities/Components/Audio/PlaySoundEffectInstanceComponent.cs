using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ParticleManLibrary.Entities.Components.Audio
{
    /// <summary>
    /// Plays one SoundEffectInstance once and fades it over 100 ms when paused, killed or
    /// completed. If audio is muted at construction, nothing is loaded and no listener is added;
    /// every override then skips its work, so song stays null.
    /// </summary>
    public class PlaySoundEffectInstanceComponent : Component
    {
        protected GameSettings gameSettings;
        protected bool isPlayed;
        protected bool isStopped;
        protected bool loop;
        protected float volume;
        protected SoundEffectInstance song;
        protected bool isChangingStop;
        protected bool isChangingStart;
        protected TimeSpan timeChangingMax;
        protected TimeSpan timeChangingElapsed;
        public PlaySoundEffectInstanceComponent( Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings )
            : base( entity, componentElement )
        {
            this.gameSettings = gameSettings;
            if ( !gameSettings.IsAudioMuted )
            {
                isPlayed = false;
                isStopped = false;
                loop = componentElement.Attribute( "Loop" ) != null ? Boolean.Parse( componentElement.Attribute( "Loop" ).Value ) : false;
                // Volume is a percentage: "50" gives 0.5, and a missing attribute gives full
                // volume. It is clamped to 0..1 below because that is the range the instance
                // volume is kept in.
                volume = componentElement.Attribute( "Volume" ) != null ? 0.01f * Single.Parse( componentElement.Attribute( "Volume" ).Value, GameUtilities.CultureInfo ) : 1;
                if ( volume < 0 )
                {
                    volume = 0f;
                }
                else if ( volume > 1 )
                {
                    volume = 1;
                }
                isChangingStop = false;
                isChangingStart = false;
                // Length of every fade in or out. Fade progress is elapsed time divided by this
                // value.
                timeChangingMax = TimeSpan.FromMilliseconds( 100 );
                timeChangingElapsed = TimeSpan.Zero;

                //difference from the normal sound effect component
                //SoundEffect is abstract basically
                //SoundEffectInstance is the thing that can be played
                song = content.Load<SoundEffect>( gameSettings.AudioPath + componentElement.Attribute( "Sound" ).Value ).CreateInstance();

                //broadcast listeners for the kill signal
                //and also the event listener for this one
                Entity.MessageManager.AddBroadcastListener( MessageType.Kill, this );
                Entity.MessageManager.AddBroadcastListener( MessageType.Event, this );
            }
        }

        protected override void OnUpdate( SimpleGameTime gameTime )
        {
            //since now it's a SO song instance, we can not only now do checks if the song's been playing
            //but we can also actually stop sounds too now
            if( !gameSettings.IsAudioMuted )
            {
                // Stopped before isPlayed means this is the first update, so playback starts.
                // Stopped after that means a non-looping sound ended or was stopped, so it is
                // marked finished and an unpause won't restart it.
                if( song.State == SoundState.Stopped )
                {
                    if( !isPlayed )
                    {
                        isPlayed = true;
                        song.IsLooped = loop;
                        song.Volume = volume;
                        song.Play();
                    }
                    else if ( !isStopped )
                    {
                        isStopped = true;
                    }
                }

                // If the song is getting faded out or in, increment the elapsed time
                if( isChangingStart || isChangingStop )
                {
                    timeChangingElapsed += gameTime.ElapsedGameTime;
                    if( timeChangingElapsed >= timeChangingMax )
                    {
                        // Reset so the next fade starts from zero. Any time past 100 ms is
                        // dropped, and the final volume is set exactly.
                        timeChangingElapsed = TimeSpan.Zero;
                        if ( isChangingStart )
                        {
                            song.Volume = volume;
                        }
                        else
                        {
                            song.Volume = 0;
                            //a song stopped for good gives back its voice; a paused one keeps it to resume
                            if ( isStopped )
                                song.Stop();
                            else
                                song.Pause();
                        }
                        isChangingStop = false;
                        isChangingStart = false;
                    }
                    else if ( isChangingStart )
                    {
                        // Linear ramp. With volume 0.8 at 50 ms this gives 0.4.
                        song.Volume = volume * (float)(timeChangingElapsed.TotalMilliseconds / timeChangingMax.TotalMilliseconds);
                    }
                    else
                    {
                        // Mirror of the fade-in. With volume 0.8 at 25 ms this gives 0.8 - 0.2 =
                        // 0.6.
                        song.Volume = volume - ( volume * (float)( timeChangingElapsed.TotalMilliseconds / timeChangingMax.TotalMilliseconds ) );
                    }
                }
            }
        }
        
        /// <summary>
        /// Pausing only starts a fade-out; the actual Pause happens when the fade ends. Unpausing
        /// restarts the sound at volume 0 and fades it in, unless it has ended for good.
        /// </summary>
        public override void Pause( bool isPaused )
        {
            if ( !gameSettings.IsAudioMuted )
            {
                if ( isPaused )
                {
                    // Start the fade out
                    isChangingStop = true;
                    isChangingStart = false;
                }
                //If it's not stopped for good, resume and fade in
                else if ( !isStopped )
                {
                    song.Volume = 0;
                    song.Play();
                    isChangingStart = true;
                    isChangingStop = false;
                }
                //else, don't start it again, but let a fade out that's still playing finish
                else
                {
                    isChangingStart = false;
                    // A fade-out is only worth running while the sound is still audible.
                    isChangingStop = song.State == SoundState.Playing;
                }
            }
            base.Pause( isPaused );
        }

        public override void ReceiveBroadcast( MessageType type, object data )
        {
            if ( !gameSettings.IsAudioMuted )
            {
                if ( type == MessageType.Kill )
                {
                    // Kill ends the sound for good. Because isStopped is set, the fade-out
                    // finishes with Stop rather than Pause.
                    isStopped = true;
                    isChangingStop = true;
                }
                else if ( type == MessageType.Event )
                {
                    // Event data is cast to a string here, so Event broadcasts are expected to
                    // carry a string.
                    if ( (String)data == "Complete" || (String)data == "PreComplete")
                    {
                        isStopped = true;
                        isChangingStop = true;
                    }
                }
            }
            base.ReceiveBroadcast( type, data );
        }
    }
}
