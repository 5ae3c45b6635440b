/*
 * Plays a configured sound effect once, on the first update in which audio is not muted. The
 * volume is read from the XML element as a percentage. The volume and the sound are loaded at
 * construction, and only if audio is unmuted at that moment.
 */
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ParticleManLibrary.Entities.Components.Audio
{
    /// <summary>
    /// Component that plays a sound effect once.
    /// </summary>
    public class PlaySoundEffectComponent : Component
    {
        #region Instance variables

        protected GameSettings gameSettings;
        protected bool isPlayed;
        protected float volume;
        protected SoundEffect sound;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs an audio component.
        /// </summary>
        /// <param name="entity">Component's entity.</param>
        /// <param name="componentElement">Component's XML element.</param>
        /// <param name="content">Content manager.</param>
        /// <param name="gameSettings">Game settings.</param>
        public PlaySoundEffectComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings) :
            base(entity, componentElement)
        {
            this.gameSettings = gameSettings;
            if (!gameSettings.IsAudioMuted)
            {
                // The Volume attribute is a percentage parsed with the game's culture, so "75"
                // gives 0.75. Without the attribute the volume is full, 1.0.
                volume = componentElement.Attribute("Volume") != null ? 0.01f * float.Parse(componentElement.Attribute("Volume").Value,
                    GameUtilities.CultureInfo) : 1.0f;
                // Clamps out-of-range percentages, so "150" plays at 1.0 and "-20" plays at 0.
                if (volume < 0 )
                    volume = 0;
                else if (volume > 1)
                    volume = 1.0f;

                sound = content.Load<SoundEffect>(gameSettings.AudioPath + componentElement.Attribute("Sound").Value);
            }
        }

        #endregion

        #region Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!gameSettings.IsAudioMuted)
            {
                // isPlayed is set before playing and never reset, so every later update stays
                // silent. Updates that find audio muted leave it false, which defers the single
                // playback until audio is unmuted.
                if (!isPlayed)
                {
                   isPlayed = true;
                   sound.Play(volume, 0, 0);
                }
            }
        }

        #endregion
    }
}
