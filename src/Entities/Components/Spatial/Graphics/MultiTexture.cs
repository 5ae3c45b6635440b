using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
    //really short class
    //basically stores a set of textures and some information for each of them
    //all this class does is handle changes between each texture that is loaded
    //and provide the current texture the components need through the one basic getter
    public class MultiTexture
    {
        public struct MultiTextureComponent
        {
            #region Properties
            public Texture2D Texture { get; set; }
            public TimeSpan TimeSpan { get; set; }
            #endregion Properties
        }

        #region Fields
        protected int index;
        protected TimeSpan elapsedTime;
        protected IList<MultiTextureComponent> multiTextureComponents;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Throws if no texture has been added, since index 0 of an empty list is out of range.
        /// </summary>
        public Texture2D Texture { get { return multiTextureComponents[index].Texture; } }
        #endregion Properties

        #region Constructors
        public MultiTexture()
        {
            multiTextureComponents = new List<MultiTextureComponent>();
        }
        /// <summary>
        /// The list is stored as given, so later AddTexture calls add to the caller's list.
        /// </summary>
        public MultiTexture( IList<MultiTextureComponent> multiTextureComponents )
        {
            this.multiTextureComponents = multiTextureComponents;
        }
        #endregion Constructors

        #region Methods
        public void AddTexture( Texture2D texture, TimeSpan timeSpan )
        {
            multiTextureComponents.Add( new MultiTextureComponent
            {
                Texture = texture,
                TimeSpan = timeSpan
            });
        }
        public void Update( SimpleGameTime gameTime )
        {
            //only update if we currently have more than one
            if ( multiTextureComponents.Count > 1 )
            {
                //also only update if the current component has a timespan greater than zero
                //zero or negatives mean no changes
                if ( multiTextureComponents[index].TimeSpan > TimeSpan.Zero )
                {
                    elapsedTime += gameTime.ElapsedGameTime;
                    if ( multiTextureComponents[index].TimeSpan <= elapsedTime )
                    {
                        // Advances at most one texture per Update. Leftover time past the span is
                        // discarded.
                        IncrementIndex();
                    }
                }
            }
            
        }
        protected void IncrementIndex()
        {
            // Wraps around, so with three textures the index goes 0, 1, 2, 0.
            index++;
            if ( index == multiTextureComponents.Count )
            {
                index = 0;
            }
            elapsedTime = TimeSpan.Zero;
        }
        #endregion Methods
    }
}
