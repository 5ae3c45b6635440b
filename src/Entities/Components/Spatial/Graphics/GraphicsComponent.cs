/*
 * Base for drawable spatial components, holding the content manager, sprite batch, a single
 * texture and an animated colour parsed from the component element. Each update advances the
 * colour and, when present, a timed texture sequence. Subclasses can replace the texture or colour
 * at runtime or build the sequence one frame at a time.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    public abstract class GraphicsComponent : SpatialComponent
    {
        private Multicolor multicolor;
        protected ContentManager Content { get; private set; }
        protected SpriteBatch SpriteBatch { get; private set; }
        protected Texture2D Texture { get; set; }
        protected MultiTexture MultiTexture { get; set; }
        protected Color Color { get { return multicolor.Color; } }

        public GraphicsComponent( Entity entity, XElement componentElement, Rectangle rectangle, ContentManager content, SpriteBatch spriteBatch )
            : base( entity, componentElement, rectangle )
        {
            Content = content;
            SpriteBatch = spriteBatch;
            multicolor = Multicolor.Parse( componentElement );
            // ParseTexture loads through Content, so Content has to be assigned before this line.
            Texture = ParseTexture( componentElement );

            //no multitexture yet
            MultiTexture = null;
        }

        protected override void OnUpdate( SimpleGameTime gameTime )
        {
            //update multicolor and multitexture too
            multicolor.Update( gameTime );

            if( MultiTexture != null )
            {
                MultiTexture.Update( gameTime );
            }

            base.OnUpdate( gameTime );
        }

        private Texture2D ParseTexture( string s )
        {
            // Names are resolved under the Textures folder, so a value like Pad loads Textures,
            // then the separator, then Pad.
            return Content.Load<Texture2D>( "Textures" + GameUtilities.PathSeparator + s );
        }
        private Texture2D ParseTexture( XElement e )
        {
            // When the element is null or has no Texture attribute, the texture named Solid is
            // used instead.
            return ( e != null && e.Attribute( "Texture" ) != null ) ? ParseTexture( e.Attribute( "Texture" ).Value ) : ParseTexture( "Solid" );
        }

        //these functions allow us to load the right textures and colors at the right time
        //mainly here for the pulsing type logic components
        protected void SetTexture( string s )
        {
            Texture = ParseTexture( s );
        }
        protected void SetColor( int r, int g, int b )
        {
            // This replaces the Multicolor object outright, so the one that OnUpdate was advancing
            // is discarded.
            multicolor = new Multicolor( r, g, b );
        }
        protected void SetColor( string colorString )
        {
            multicolor = Multicolor.Parse( colorString );
        }
        
        protected void AddTexture( string s, TimeSpan t )
        {
            // The sequence is created only on the first AddTexture, so OnUpdate skips it until a
            // texture has been added.
            if ( MultiTexture == null )
                MultiTexture = new MultiTexture();

            // Frames cycle in the order they are added. A frame whose TimeSpan is zero or negative
            // stays shown for good.
            MultiTexture.AddTexture( ParseTexture( s ), t );
        }
    }
}
