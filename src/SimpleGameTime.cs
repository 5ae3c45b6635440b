#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary
{
	/// <summary>
	/// Simple version of GameTime from XNA.
	/// </summary>
	public class SimpleGameTime
	{
		/// <summary>
		/// Whether to cap the maximum frame length.
		/// </summary>
		protected bool capMaxFrameLength;
		
		/// <summary>
		/// The elapsed time in the game.
		/// </summary>
		protected TimeSpan elapsedGameTime;
		
		/// <summary>
		/// Gets or sets the amount of game time since the last change in cycle.
		/// </summary>
		public TimeSpan ElapsedGameTime
		{
			get
			{
				return elapsedGameTime;
			}
			
			// When capped, a frame counts as at most two base frames. A long stall therefore
			// cannot make movement or fades jump far in one update.
			set
			{
                // Set to min of BaseFrameLength * 2 (to handle lag timing), or frameDelta
				elapsedGameTime = capMaxFrameLength ? TimeSpan.FromMilliseconds(Math.Min(value.TotalMilliseconds, GameUtilities.BaseFrameLength * 2.0)) : value;
			}
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleGameTime"/> class.
		/// </summary>
		public SimpleGameTime() : this(true)
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="SimpleGameTime"/> class.
		/// </summary>
		/// <param name="capMaxFrameLength">Whether to cap the maximum frame length.</param>
		public SimpleGameTime(bool capMaxFrameLength)
		{
			// The parameterless constructor passes true, so capping is on by default.
			this.capMaxFrameLength = capMaxFrameLength;
		}
	}
}
