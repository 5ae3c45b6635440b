#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// A simple particle that expands and contracts over time.
	/// </summary>
	public class Particle
	{
		// Variables that are set elsewhere and cannot be changed
		protected SpriteBatch spriteBatch;
		protected Texture2D texture;
		protected Color color;
		
		// Variables that will change overtime and as such are protected
		protected float scale;
		protected Vector2 velocity;
		protected Vector2 position;
		protected Vector2 size;
		protected float sizeChange;
		protected float alpha;
		
		// Settings
		protected ParticleSettings settings;
		
		// Lifespan
		protected TimeSpan lifeSpan;
		protected TimeSpan lifeElapsed;
		
		// Merging
		
		/// <summary>
		/// Gets or sets the merge id.
		/// </summary>
		public string MergeId { get; protected set; }
		
		protected bool isMerged;
		
		/// <summary>
		/// Gets or sets a value indicating whether this particle is dead.
		/// </summary>
		public bool IsDead { get; protected set; }
		
		/// <summary>
		/// Gets or sets the initial position.
		/// </summary>
		public Vector2 InitialPosition { get; protected set; }
		
		/// <summary>
		/// Gets or sets the out position.
		/// </summary>
		public Vector2 OutPosition { get; protected set; }
		
		/// <summary>
		/// Gets or sets the in position.
		/// </summary>
		public Vector2 InPosition { get; protected set; }
		
		/// <summary>
		/// The difference between the in and out positions.
		/// </summary>
		protected Vector2 differenceInOut;
		
		/// <summary>
		/// The going in time max.
		/// </summary>
		protected TimeSpan goingInTimeMax;
		
		/// <summary>
		/// The going in time elapsed.
		/// </summary>
		protected TimeSpan goingInTimeElapsed;
		
		/// <summary>
		/// The state of the particle.
		/// </summary>
		protected ParticleState particleState;
		
		/// <summary>
		/// Gets or sets the state of the particle.
		/// </summary>
		public ParticleState ParticleState
		{
			get
			{
				return particleState;
			}
			
			set
			{
				// Assigning GoingIn to a particle without a MergeId stores Done instead, so only
				// merging particles animate inward.
				particleState = value;
				
				// If not merging, go straight to Done
				if (particleState == ParticleState.GoingIn && String.IsNullOrEmpty(MergeId))
					particleState = ParticleState.Done;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Particle"/> class.
		/// </summary>
		public Particle(SpriteBatch spriteBatch,
		                Texture2D texture,
		                Color color,
		                ParticleSettings settings)
			: this(spriteBatch, texture, color, settings, null)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Particle"/> class.
		/// </summary>
		public Particle(SpriteBatch spriteBatch,
		                Texture2D texture,
		                Color color,
		                ParticleSettings settings,
		                string mergeId)
		{
			// Set merge Id
			isMerged = false;
			MergeId = mergeId;
			
			ParticleState = ParticleState.GoingOut;
			goingInTimeMax = TimeSpan.FromMilliseconds(1200.0);
			goingInTimeElapsed = TimeSpan.Zero;
			
			// Set these from arguments
			this.spriteBatch = spriteBatch;
			this.texture = texture;
			this.color = color;
			this.settings = settings;
			
			// Set default values
			alpha = 1.0f;
			
			// Width and height get the same random value, so particles are square.
			size = new Vector2(Random.Next(settings.SizeMin, settings.SizeMax));
			sizeChange = settings.SizeChange;
			
			// When centered, the top-left is moved back by half the size. For example, Position
			// (100,100) with size 6 gives (97,97).
			position = settings.IsPositionCenter ? settings.Position - (size / 2) : settings.Position;
			InitialPosition = position;
			
			if (settings.UseManualVelocity)
			{
				velocity = settings.ManualVelocity;
			}
			else
			{
				// Velocity & Direction
				var diff = (float)Random.Next((int)Math.Round(settings.VelocityFactorMin * 100), (int)Math.Round(settings.VelocityFactorMax * 100));
				// The factor is chosen in hundredths. The defaults 0.3 and 0.45 give whole numbers
				// from 30 to 45, which then become 0.30 to 0.45.
				diff /= 100;
				
				// Direction takes precedence over Quadrant. Its length is irrelevant, since
				// velocity is normalized below.
				if (settings.Direction != Vector2.Zero)
				{
					velocity = new Vector2(
						settings.Direction.X * diff,
						settings.Direction.Y * diff
					);
				}
				else
				if (settings.Quadrant == ParticleQuadrant.Any)
				{
					// Each component falls roughly between -0.5 and +0.5, allowing any heading.
					velocity = new Vector2(
						(Random.Next(0, 355) / 360.0f) - 0.5f,
						(Random.Next(0, 355) / 360.0f) - 0.5f
					);
				}
				else
				{
					// Set velocity in positive direction
					velocity = new Vector2(
						Random.Next(0, 89) / 90.0f,
						Random.Next(0, 89) / 90.0f
					);
					
					// Screen Y grows downward, so negating Y points up. One is right-up, Two
					// left-up, Three left-down and Four right-down.
					if (settings.Quadrant == ParticleQuadrant.One)
						velocity = new Vector2(velocity.X, velocity.Y * -1.0f);
					else
					if (settings.Quadrant == ParticleQuadrant.Two)
						velocity = new Vector2(velocity.X * -1.0f, velocity.Y * -1.0f);
					else
					if (settings.Quadrant == ParticleQuadrant.Three)
						velocity = new Vector2(velocity.X * -1.0f, velocity.Y);
					else
					if (settings.Quadrant == ParticleQuadrant.Four)
						velocity = new Vector2(velocity.X, velocity.Y);
				}
				
				// After this the speed equals diff, in pixels per base frame.
				velocity.Normalize();
				velocity *= diff;
			}
			
			CalculateScale();
			
			// Opacity
			lifeSpan = TimeSpan.FromMilliseconds(Random.Next(
				(int)settings.LifeSpanMin.TotalMilliseconds,
				(int)settings.LifeSpanMax.TotalMilliseconds
			));
			lifeElapsed = TimeSpan.Zero;
			
			IsDead = false;
		}
		
		/// <summary>
		/// Calculates the scale.
		/// </summary>
		protected void CalculateScale()
		{
			// Size is measured against 14 pixels. For example, size 7 gives scale 0.5.
			scale = size.X / 14.0f;
		}
		
		/// <summary>
		/// Merges the specified particle.
		/// </summary>
		/// <param name="particle">The particle.</param>
		public void Merge(Particle particle)
		{
			// A particle merges only with one sharing its non-empty MergeId and starting
			// elsewhere. Each particle merges once, and later partners are ignored.
			if (!String.IsNullOrEmpty(MergeId) &&
			    InitialPosition != particle.InitialPosition &&
			    MergeId == particle.MergeId)
			{
				if (!isMerged)
				{
					// isMerged is set before the reciprocal call, so the partner's call back into
					// this particle stops here instead of recursing.
					isMerged = true;
					particle.Merge(this);
					
					// Both particles target the midpoint of their starts. For example, (0,0) and
					// (10,20) give (5,10).
					InPosition = (InitialPosition + particle.InitialPosition) / 2;
				}
			}
		}
		
		/// <summary>
		/// Updates this state.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public void Update(SimpleGameTime gameTime)
		{
			if (!IsDead)
			{
				switch (ParticleState)
				{
				case ParticleState.GoingOut:
					// Each movement is scaled by elapsed time over BaseFrameLength, so speeds hold
					// per base frame at any frame rate.
					position += velocity * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
					size.X += sizeChange * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
					size.Y += sizeChange * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
					CalculateScale();
					
					// Calc whether particles are done going out
					bool areDoneGoingOut = false;
					
					// Opacity
					if (settings.Life == ParticleLife.Opacity)
					{
						// Alpha is (1 - t²) times LifeOpacityFactor, where t is lifeElapsed over
						// lifeSpan. At t = 0.5 this gives 0.75 times the factor. The time advances
						// after alpha is computed, so alpha lags one step.
						alpha = (float)(1 - Math.Pow(lifeElapsed.TotalMilliseconds / lifeSpan.TotalMilliseconds, 2.0)) * settings.LifeOpacityFactor;
						
						lifeElapsed += gameTime.ElapsedGameTime;
						if (lifeElapsed >= lifeSpan)
							areDoneGoingOut = true;
					}
					else
					{
						// Damping
						var diff = velocity.Length() - settings.VelocityDamping * (float)(gameTime.ElapsedGameTime.TotalMilliseconds / GameUtilities.BaseFrameLength);
						// Speed falls by VelocityDamping per base frame until it would reach zero.
						// With damping 0 a particle in this mode never finishes going out.
						if (diff > 0)
						{
							velocity.Normalize();
							velocity *= diff;
						}
						else
						{
							velocity = Vector2.Zero;
							areDoneGoingOut = true;
						}
					}
					
					if (areDoneGoingOut)
					{
						// Particles without a MergeId die here. Merging ones wait in Out, which
						// the switch ignores, until ParticleState is set to GoingIn elsewhere.
						if (String.IsNullOrEmpty(MergeId))
							IsDead = true;
						
						ParticleState = ParticleState.Out;
						
						OutPosition = position;
						// InPosition is set only by Merge. If Merge has not run, this targets the
						// zero vector.
						differenceInOut = InPosition - OutPosition;
					}
					
					break;
					
				case ParticleState.GoingIn:
					// The motion eases in with a square. At 600 of 1200 ms it covers a quarter of
					// the path. percent stays below 1 here.
					float percent = (float)Math.Pow(goingInTimeElapsed.TotalMilliseconds / goingInTimeMax.TotalMilliseconds, 2.0);
					position = OutPosition + (differenceInOut * percent);
					
					// Opacity
					if (settings.Life == ParticleLife.Opacity)
						alpha = percent;
					
					goingInTimeElapsed += gameTime.ElapsedGameTime;
					if (goingInTimeElapsed >= goingInTimeMax)
					{
						ParticleState = ParticleState.In;
					}
					
					break;
					
				case ParticleState.In:
					// Ensure final position
					alpha = 1.0f;
					// This snaps to the exact target, because the last GoingIn step stops short of
					// it.
					position = InPosition;
					
					// Finish
					ParticleState = ParticleState.Done;
					
					break;
				}
			}
		}
		
		/// <summary>
		/// Renders this state.
		/// </summary>
		/// <param name="gameTime">The game time.</param>
		public void Draw(SimpleGameTime gameTime)
		{
			// Done particles still draw at InPosition. Only dead ones are skipped.
			if (!IsDead)
			{
				spriteBatch.Draw(texture, position, null, color * alpha, 0.0f, Vector2.Zero, scale, SpriteEffects.None, 0.0f);
			}
		}
	}
}
