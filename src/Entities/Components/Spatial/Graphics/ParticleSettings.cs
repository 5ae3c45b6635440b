#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// The settings used to create a particle.
	/// </summary>
	public class ParticleSettings
	{
		/// <summary>
		/// Quadrant is used only when UseManualVelocity is false and Direction is zero.
		/// </summary>
		public ParticleQuadrant Quadrant;
		
		/// <summary>
		/// Opacity life ends going out when the lifespan elapses. Any other value ends it when
		/// damping brings the speed to zero.
		/// </summary>
		public ParticleLife Life;
		
		/// <summary>
		/// Gets or sets the position.
		/// </summary>
		public Vector2 Position { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether the position is the center.
		/// </summary>
		public bool IsPositionCenter { get; set; }
		
		/// <summary>
		/// Gets or sets the size min.
		/// </summary>
		public int SizeMin { get; set; }
		
		/// <summary>
		/// Gets or sets the size max.
		/// </summary>
		public int SizeMax { get; set; }
		
		/// <summary>
		/// Gets or sets the size change.
		/// </summary>
		public float SizeChange { get; set; }
		
		/// <summary>
		/// Gets or sets the life opacity factor.
		/// </summary>
		public float LifeOpacityFactor { get; set; }
		
		/// <summary>
		/// Gets or sets the life span min.
		/// </summary>
		public TimeSpan LifeSpanMin { get; set; }
		
		/// <summary>
		/// Gets or sets the life span max.
		/// </summary>
		public TimeSpan LifeSpanMax { get; set; }
		
		/// <summary>
		/// Gets or sets the direction.
		/// </summary>
		public Vector2 Direction { get; set; }
		
		/// <summary>
		/// Gets or sets the velocity factor min.
		/// </summary>
		public float VelocityFactorMin { get; set; }
		
		/// <summary>
		/// Gets or sets the velocity factor max.
		/// </summary>
		public float VelocityFactorMax { get; set; }
		
		/// <summary>
		/// Gets or sets the velocity damping.
		/// </summary>
		public float VelocityDamping { get; set; }
		
		/// <summary>
		/// Gets or sets the manual velocity.
		/// </summary>
		public Vector2 ManualVelocity { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether to use the manual velocity.
		/// </summary>
		public bool UseManualVelocity { get; set; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ParticleSettings"/> class.
		/// </summary>
		public ParticleSettings(Vector2 startPosition)
		{
			// Set defaults
			Position					= startPosition;
			IsPositionCenter			= true;
			
			// Sizes are pixels. Particle scale is size divided by 14.
			SizeMin						= 4;
			SizeMax						= 8;
			SizeChange					= 0.0f;
			
			LifeOpacityFactor			= 1.0f;
			// The lifespan range matters only for Opacity life.
			LifeSpanMin					= TimeSpan.FromMilliseconds(700);
			LifeSpanMax					= TimeSpan.FromMilliseconds(1000);
			
			Direction					= Vector2.Zero;
			// Particle rounds these to hundredths, so finer precision is lost.
			VelocityFactorMin			= 0.3f;
			VelocityFactorMax			= 0.45f;
			// With zero damping, a particle whose Life is not Opacity never stops.
			VelocityDamping				= 0.0f;
			
			// When used, ManualVelocity is applied as given, neither normalized nor scaled.
			ManualVelocity				= Vector2.Zero;
			UseManualVelocity			= false;
			
			Quadrant					= ParticleQuadrant.Any;
			
			Life						= ParticleLife.Opacity;
		}
	}
}
