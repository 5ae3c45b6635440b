using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using FarseerPhysics.Dynamics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// A GraphicsComponent class.
	/// </summary>
	public class ParalyzerGraphicsComponent : GraphicsComponent
	{
		/// <summary>
        /// Constructor, initializes a new instance of the ParalyzerGraphicsComponent class.
		/// </summary>
        /// <param name="entity">An Entity object, to which this component is added.</param>
        /// <param name="componentElement">An XElement object, contains component initialization data.</param>
        /// <param name="rectangle">A Rectangle object.</param>
        /// <param name="content">A ContentManager object.</param>
        /// <param name="spriteBatch">A SpriteBatch object.</param>
        public ParalyzerGraphicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, 
			SpriteBatch spriteBatch) :
			base(entity, componentElement, rectangle, content, spriteBatch)
		{
            // Runs after the base constructor, so this fixed tint replaces any color the base set.
            SetColor(152, 0, 159);
		}

		/// <summary>
		/// Draws components contents as a 2D sprite.
		/// </summary>
		/// <param name="gameTime">A GameTime object, provides a snapshot of timing values.</param>
		protected override void OnDraw(SimpleGameTime gameTime)
		{
			// Stretches the texture over Rectangle with that tint; no rotation, origin or layer
			// depth is applied.
			SpriteBatch.Draw(Texture, Rectangle, Color);
		}
	}
}
