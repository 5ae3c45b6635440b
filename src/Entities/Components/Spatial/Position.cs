using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Spatial
{
	/// <summary>
	/// An entity component!
	/// </summary>
	public class Position
	{
		/// <summary>
		/// Both values can be set only from inside this library; other code can only read them.
		/// </summary>
		public Vector2 Motion { get; internal set; }

		public Vector2 Center { get; internal set; }
	}
}
