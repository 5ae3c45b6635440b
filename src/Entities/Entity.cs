using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary.Entities
{
    /// <summary>
    /// Entity class used to store a list of components
    /// </summary>
    public class Entity
    {
        /// <summary>
        /// Stored trimmed and lowercased. An empty list means the entity runs on every platform.
        /// </summary>
        protected IList<string> platforms;

        #region Properties ----------------------------------------------------
        /// <summary>
        /// The list of components associated with this entity
        /// </summary>
        public IList<Component> Components { get; set; }

        /// <summary>
        /// The message manager used to subscribe to and send messages
        /// </summary>
        public MessageManager MessageManager { get; set; }

        /// <summary>
        /// The persistent ID of the entity. If not empty or null, this identifier will indicate that the entity will persist through screens
        /// </summary>
        public string PersistentId { get; set; }
        #endregion

        #region Derived Properties --------------------------------------------
        /// <summary>
        /// Indicates whether or not the entity is persistent
        /// </summary>
        public bool IsPersistent
        {
            // Both null and "" count as not persistent.
            get { return !String.IsNullOrEmpty(PersistentId); }
        }
        #endregion

        /// <summary>
        /// Defines the rendering order of the entity. Use on background/animation entities
        /// </summary>
        public int ZIndex { get; set; }

        /// <summary>
        /// Indicates whether or not an entity should be initialized before other entities.
        /// Used for time based tutorials that need to know when a rule changed immediately
        /// regardless of the pathway order of the tutorial
        /// </summary>
        public bool IsEarlyInitialize { get; set; }

        #region Entity constructor --------------------------------------------
        public Entity(MessageManager messageManager)
        {
            Components = new List<Component>();
            MessageManager = messageManager;
            ZIndex = 0;
            IsEarlyInitialize = false;
            platforms = new List<string>();
        }
        #endregion

        #region Initialize, PostInitialize, Update, Draw, and Pause methods ---
        /// <summary>
        /// Calls the Initialize method of appropriate components
        /// </summary>
        public void Initialize()
        {
            // Components are visited in list order, and every per-frame method below follows that
            // same order.
            foreach (Component component in Components)
            {                
                component.Initialize();
            }
        }

        /// <summary>
        /// Calls the PostInitialize method of appropriate components
        /// </summary>
        public void PostInitialize()
        {
            foreach (Component component in Components)
            {
                component.PostInitialize();
            }
        }

        /// <summary>
        /// Calls the Update method of appropriate components
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(SimpleGameTime gameTime)
        {
            // Components must not change while this loop runs. With a List<Component>, adding or
            // removing during enumeration throws InvalidOperationException.
            foreach (Component component in Components)
            {                
                component.Update(gameTime);
            }
        }

        /// <summary>
        /// Calls the Draw method of appropriate components
        /// </summary>
        /// <param name="gameTime"></param>
        public void Draw(SimpleGameTime gameTime)
        {
            foreach (Component component in Components)
            {                
                component.Draw(gameTime);
            }
        }      

        /// <summary>
        /// Calls the Pause method of appropriate components
        /// </summary>
        /// <param name="isPaused"></param>
        public void Pause(bool isPaused)
        {
            foreach (Component component in Components)
            {                
                component.Pause(isPaused);
            }
        }
        #endregion

        #region AddPlatforms and IsPlatform methods ---------------------------
        /// <summary>
        /// Adds a comma-separate list of platform types
        /// </summary>
        /// <param name="platformString"></param>
        public void AddPlatforms(string platformString)
        {
            // A null string throws here. Entries are split on commas only, so "a,,b" adds an empty
            // entry, and duplicates are kept.
            string[] platformList = platformString.Split(',');

            foreach (string platform in platformList)
            {
                platforms.Add(platform.Trim().ToLower());
            }
        }

        /// <summary>
        /// Checks if loaded platform matches this platform
        /// </summary>
        /// <param name="platform"></param>
        /// <returns></returns>
        public bool IsPlatform(string platform)
        {
            // The argument is lowercased to match the stored entries. Because of short-circuiting,
            // a null platform throws only when the list is non-empty.
            if (platforms.Count == 0 || platforms.Contains(platform.ToLower()))
                return true;

            return false;
        }
        #endregion
    }
}
