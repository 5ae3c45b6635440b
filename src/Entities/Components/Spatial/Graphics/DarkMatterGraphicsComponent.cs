#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{

	/// <summary>
	/// Dark Matter graphics component.
	/// </summary>
	public class DarkMatterGraphicsComponent : GraphicsComponent
	{
		/// <summary>
		/// The game settings
		/// </summary>
		protected GameSettings gameSettings;
		
		/// <summary>
		/// The (non-particles) opacity
		/// </summary>
		protected float opacity;
		
		/// <summary>
		/// The fade interval
		/// </summary>
		protected TimeSpan fadeMax, fadeElapsed;
		
		/// <summary>
		/// Is this component fading
		/// </summary>
		protected bool isFading;
		
		/// <summary>
		/// The deep sound
		/// </summary>
		protected SoundEffect deepSound;
		
		/// <summary>
		/// The point sound
		/// </summary>
		protected SoundEffect pointSound;
		
		/// <summary>
		/// The list of particles
		/// </summary>
		protected List<Particle> particles;
		
		/// <summary>
		/// The particle texture
		/// </summary>
		protected Texture2D particleTexture;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="DarkMatterGraphicsComponent"/> class.
		/// <param name='entity'>the entity object</param>
		/// </summary>
		public DarkMatterGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content,
		                          SpriteBatch spriteBatch, GameSettings gameSettings)
			: base(entity, componentElement, rectangle, content, spriteBatch)
		{
			this.gameSettings = gameSettings;
			opacity = 1.0f;
			// fadeMax is 0.9 of a base frame, so at the normal frame rate a fade step runs every
			// frame.
			fadeMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 0.9f);
			fadeElapsed = TimeSpan.Zero;
			isFading = false;
			
			// Load sounds
			if (!gameSettings.IsAudioMuted)
			{
				// Sounds are loaded only if unmuted now. ReceiveMessage checks the mute flag again
				// before playing them.
				deepSound = content.Load<SoundEffect>(gameSettings.AudioPath + "BossCollision4");
				pointSound = content.Load<SoundEffect>(gameSettings.AudioPath + "Item06");
			}
			
			// Load particles
			particles = new List<Particle>();
			particleTexture = content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Motion");
			
			SetTexture("DarkMatter");
			
			// Kill arrives as a direct message to this entity, not a broadcast. It starts the fade
			// ahead of the entity's death.
			Entity.MessageManager.AddMessageListener(MessageType.Kill, this);
		}

		/// <summary>
		/// Updates this instance.
		/// </summary>
		/// <param name='gameTime'>the game time</param>
		protected override void OnUpdate(SimpleGameTime gameTime)
		{
			if (isFading)
			{
				// Fade every fadeMax interval
				fadeElapsed += gameTime.ElapsedGameTime;
				if (fadeElapsed >= fadeMax)
				{
					// The step is scaled by the elapsed time, giving 0.02 per base frame. For
					// example, 1.5 base frames elapsed lowers opacity by 0.03. Opacity goes from
					// 1.0 to below zero in about 51 base frames.
					opacity -= 0.02f * (float)(fadeElapsed.TotalMilliseconds / GameUtilities.BaseFrameLength);
					// Fading stops once opacity is negative. OnDraw skips drawing at zero or
					// below, so nothing more is drawn.
					if (opacity < 0.0f)
						isFading = false;
					
					// Reset fade timer
					fadeElapsed = TimeSpan.Zero;
				}
			}
			
			base.OnUpdate(gameTime);
		}

		/// <summary>
		/// Draws this instance.
		/// </summary>
		/// <param name='gameTime'>the game time</param>
		protected override void OnDraw(SimpleGameTime gameTime)
		{
			if (opacity > 0.0f)
			{
				// Multiplying the color by opacity scales every channel, alpha included.
				SpriteBatch.Draw(Texture, Rectangle, Color * opacity);
			}
			
			base.OnDraw(gameTime);
		}
		
		/// <summary>
		/// Receives the message.
		/// </summary>
		/// <param name='type'>the message type</param>
		/// <param name='data'>the message data</param>
		public override void ReceiveMessage(MessageType type, object data)
		{
			if (type == MessageType.Kill)
			{
				// Fade self because of incoming death of entity
				isFading = true;
				
				if (!gameSettings.IsAudioMuted)
				{
					deepSound.Play(0.6f, 0.0f, 0.0f);
					pointSound.Play(0.6f, 0.0f, 0.0f);
				}
			}
			
			base.ReceiveMessage(type, data);
		}
	}
}
