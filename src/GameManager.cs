#region Using Statements
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;

using FarseerPhysics.Dynamics;

using ParticleManLibrary.Entities;
using ParticleManLibrary.Entities.Components.Spatial;
using ParticleManLibrary.Entities.Components.Spatial.Physics;
using ParticleManLibrary.Entities.Components.Special;
#endregion

namespace ParticleManLibrary
{
	/// <summary>
	/// A class for managing the game's entities and communications between components
	/// </summary>
	public class GameManager
	{
		#region Properties
		// Xna components
		protected Game game;
		protected GraphicsDevice graphicsDevice;
		protected ContentManager content;

        // Used for matrix scaling
        protected int viewportWidth;
        protected int viewportHeight;
        protected Matrix transform;
        protected Vector2 translateNegative;

        // Preferred width and height of the game scene and its aspect ratio
        protected int preferredWidth = 960;
        /// <summary>
        /// 960x720 is exactly 120 steps of 8:6, so growing by 8 and 6 keeps the ratio exact.
        /// </summary>
        protected int preferredHeight = 720;
        protected int preferredAspectRatioX = 8;
        protected int preferredAspectRatioY = 6;

		protected World world;

		// Xna content
		protected SpriteBatch spriteBatch;

		// Other managers
		protected MessageManager messageManager;
		protected HighScoreManager highScoreManager;

		// Settings
        protected GameSettings gameSettings;

		//XML expression calculator
		protected ExpressionCalculator expressionCalculator;

		// Texture used to simulate simple shapes
		protected Texture2D defaultTexture;

		// Font used to draw default text
		protected SpriteFont defaultFont;

		// Used to display how well the game is performing on screen
		protected FrameRateCounter frameRateCounter;

        // Different ways to use post-processing effects in the game scene.
        // Advanced: The scene is manually draw into a buffer texture which is then post-processed and then drawn to the scene. (Uses a RenderTarget2D)
        // Basic: The scene is drawn automatically with post-processing applied directly as the image is drawn onto the screen. (Uses a SpriteBatch with an HLSL shader applied to it)
        // None: The scene is drawn without any post-precessing effects. Also frees up any RenderTarget2D objects.
        protected enum EffectMode
        {
            None,
            Basic,
            Advanced
        }

        /// <summary>
        /// With None, Draw renders through CoreDraw.
        /// </summary>
        protected EffectMode effectMode = EffectMode.None;

        // The list of post-processing effect parameters
        protected IList<EffectParam> effectParams;

        // The list of post-processing effect parameters displayed in-game
        protected IList<EffectParam> effectParamsCurrent;

        // The list of post-processing effect parameters that never change
        protected IList<EffectParam> effectParamsDefault;

        // The amount of seconds to wait before executing an effect wiggle shake
        protected EffectParam wiggleTimer;

		// The entities
		protected List<Entity> entities;

		#region Menu (Screen loading)
		/// <summary>
		/// Whether a new screen needs to be loaded
		/// </summary>
		protected bool loadScreen;

		/// <summary>
		/// Whether a new screen is the same screen being loaded
		/// </summary>
		protected bool isScreenReload;

		/// <summary>
		/// The screen number
		/// </summary>
		protected int screenNumber;
		#endregion

		#region Debug
		/*
		 * Debug mode information
		 */
		/// <summary>
		/// Amount of time that's passed for a debug message
		/// </summary>
		protected TimeSpan debugTimeElapsed;

		/// <summary>
		/// Total amount of time before a debug message gets displayed
		/// </summary>
		protected TimeSpan debugTimeMax;

		/// <summary>
		/// The debug message
		/// </summary>
		protected string debugMessage;

        /// <summary>
        /// The position of where the debug message should be displayed
        /// </summary>
        protected Vector2 debugPosition;
		#endregion

		#region Pause
		/*
		 * Pause mode information
		 */
		/// <summary>
		/// Whether the game is paused
		/// </summary>
		protected bool isPaused;
		#endregion

		#region Screen label
		/// <summary>
		/// A label to display for on screen
		/// </summary>
		protected string screenLabel;

		/// <summary>
		/// The screen position of where the screen label will be drawn
		/// </summary>
		protected Vector2 screenLabelPosition;

		/// <summary>
		/// The screen font for the label
		/// </summary>
		protected SpriteFont screenLabelFont;

		/// <summary>
		/// The screen color for the label
		/// </summary>
		protected Color screenLabelColor;
		#endregion
		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// Creates a new GameManager
		/// </summary>
		public GameManager(Game game, GraphicsDevice graphicsDevice, ContentManager content, int viewportWidth, int viewportHeight)
		{
            this.game = game;
			this.graphicsDevice = graphicsDevice;
			this.content = content;
            this.viewportWidth = viewportWidth;
            this.viewportHeight = viewportHeight;

			// Initialize reads the viewport size set above, so these assignments must come first.
			Initialize();
		}
		#endregion

		#region General Methods
		/// <summary>
		/// Initializes the game manager
		/// </summary>
		protected void Initialize()
		{
            // Settings come first because SetupTransform and HighScoreManager read them.
            // RestartGame(true) only flags screen 0, so the calculator and fonts built below exist
            // before LoadScreen runs in Update.
            gameSettings = new GameSettings();

			// Restart the game
			RestartGame(true);

			// Transformation matrix for scaling
            SetupTransform();

			// Setup Xna content
			spriteBatch = new SpriteBatch(graphicsDevice);

			// Load content
            defaultTexture = content.Load<Texture2D>("Textures" + GameUtilities.PathSeparator + "Solid");
			defaultFont = content.Load<SpriteFont>(GameUtilities.FontPath + "Atari20");
			
			// Other managers
			highScoreManager = new HighScoreManager(this, gameSettings);

			// XML expression calculator
			expressionCalculator = new ExpressionCalculator(preferredWidth, preferredHeight, transform);

			// Reset debug message
			debugTimeElapsed = TimeSpan.Zero;
			debugTimeMax = TimeSpan.FromSeconds(3);
			debugMessage = null;
			// The debug message and the frame-rate text share this position.
			debugPosition = expressionCalculator.Vector2FromString("WindowWidth - 300, WindowHeight - 32");

			// Setup screen label
			screenLabel = null;
			screenLabelPosition = expressionCalculator.Vector2FromString("WindowWidth - 75, WindowHeight - 30");
			screenLabelFont = content.Load<SpriteFont>(GameUtilities.FontPath + "Atari14");
			screenLabelColor = Color.White;

			// Setup effect parameters
			effectParamsCurrent = new List<EffectParam>();
			// Pause swaps effectParams between these two lists. Before this point
			// effectParamsDefault is null, and Pause leaves effectParams alone.
			effectParamsDefault = new List<EffectParam>();

			// The counter exists only when enabled. Update and CoreDraw check the same setting
			// before using it.
			if(gameSettings.IsFrameRateCounterEnabled)
			{
				frameRateCounter = new FrameRateCounter();
			}
		}

		/// <summary>
		/// Setup the transformation matrix
		/// </summary>
		protected void SetupTransform()
		{
			// The width and height used aren't the real window width and height.
			// They can change based on the transformation matrix
			int width = preferredWidth;
			int height = preferredHeight;

			// Setup transformation and assume default width and height are used
			transform = Matrix.Identity;

			// The viewport is smaller than the default so we need to scale it
			if(viewportWidth < width || viewportHeight < height)
			{
				// Scale could be the width scale or the height scale
				float scale;
                // Integer division compares the shortfall in aspect-ratio steps. For example, with
                // an 800x480 viewport, 160/8 = 20 and 240/6 = 40, so height governs: scale 480/720
                // gives 640x480.
                if ((width - viewportWidth) / preferredAspectRatioX < (height - viewportHeight) / preferredAspectRatioY)
                    scale = viewportHeight / (float)preferredHeight;
				else
					scale = viewportWidth / (float)preferredWidth;
				
				// Apply scaling and recalculate width and height given the scale
				transform *= Matrix.CreateScale(scale, scale, 1);
				width = (int) System.Math.Round(width * scale);
				height = (int) System.Math.Round(height * scale);
			}
			else
			{
				// Resolution is equal or greater than the preferred resolution.
				// Scaling can occur if need be if scale screen is enabled in options.
				if(gameSettings.IsScreenScalingEnabled)
				{
                    // Grows one 8:6 step at a time until both sides reach the viewport. For
                    // example, 1000x760 stops at 1016x762.
                    while (width < viewportWidth || height < viewportHeight)
					{
                        width += preferredAspectRatioX;
                        height += preferredAspectRatioY;
					}

					// Go back a step if we are too big
                    if (width > viewportWidth || height > viewportHeight)
					{
                        // Steps back once. For example, 1016x762 becomes 1008x756.
                        width -= preferredAspectRatioX;
                        height -= preferredAspectRatioY;
					}

					// Uniform scale from the width ratio. Because the steps keep 8:6, it equals
					// the height ratio: 1008/960 = 756/720 = 1.05.
					transform *= Matrix.CreateScale((float)width / (float)preferredWidth, (float)width / (float)preferredWidth, 1);
				}
			}

			// The 0,0 with our scale, width, and height is usually not in the top corner, so we need to figure out what 0,0 is
			int xTranslation = 0; // Don't offset x by default
			// Centers the scene. For example, 640 wide in an 800 viewport gives an 80-pixel left
			// offset.
			if(width < viewportWidth) // There's empty area at both left and right
				xTranslation = (int) ((viewportWidth - width) / 2.0f);

			int yTranslation = 0; // Don't offset y by default
			if(height < viewportHeight) // There's empty area at both top and bottom
				yTranslation = (int)((viewportHeight - height) / 2.0f);

            translateNegative = new Vector2(-1.0f * xTranslation, -1.0f * yTranslation);
			// Applied after the scale, so the offset is in screen pixels rather than scaled units.
			transform *= Matrix.CreateTranslation(xTranslation, yTranslation, 0);
		}

		/// <summary>
		/// Updates the game's logic
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		public void Update(SimpleGameTime gameTime)
		{
			// While paused, screen loading, physics and the debug timer stop, but entities still
			// update and handle pausing themselves.
			if(!isPaused)
			{
				if(gameSettings.IsFrameRateCounterEnabled)
					frameRateCounter.Update(gameTime);

				if(loadScreen)
				{
					// A requested load happens here before the step, so the world stepped is the
					// one built for the new screen.
					LoadScreen();
                }

				// AfterCollision handlers fire inside Step, so their messages are sent while the
				// message manager is locked.
				messageManager.Lock();
				// Milliseconds to seconds. For example, 16.7 ms becomes 0.0167.
				world.Step((float)(gameTime.ElapsedGameTime.TotalMilliseconds * 0.001));
				messageManager.Unlock();

				// Count the time a debug message has been shown
				if(!string.IsNullOrEmpty(debugMessage))
				{
					debugTimeElapsed += gameTime.ElapsedGameTime;

					// If elapsed amount of time is over or equal to max time, stop showing debug message
					if(debugTimeElapsed >= debugTimeMax)
					{
						debugTimeElapsed = TimeSpan.Zero;
						debugMessage = null;
					}
				}
			}

			foreach(Entity entity in entities)
				entity.Update(gameTime);
		}

		/// <summary>
        /// Draw the scene
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		public void Draw(SimpleGameTime gameTime)
        {
            // Perform the correct drawing procedure
            if (effectMode == EffectMode.None)
            {
                CoreDraw(gameTime);
            }
            else if(effectMode == EffectMode.Advanced)
            {
            }
		}

		/// <summary>
		/// Core draw method for drawing the game scene
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		protected void CoreDraw(SimpleGameTime gameTime)
		{
			// Clear the back buffer
			graphicsDevice.Clear(Color.Black);

            // The transform scales and centers everything drawn in preferred 960x720 coordinates.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullCounterClockwise, null, transform);

			// Draw all entities
			foreach(Entity entity in entities)
                entity.Draw(gameTime);

			// Draw screen font messages
            if (!isPaused && !string.IsNullOrEmpty(screenLabel))
				spriteBatch.DrawString(screenLabelFont, screenLabel, screenLabelPosition, screenLabelColor);
			else if(gameSettings.IsFrameRateCounterEnabled)
				spriteBatch.DrawString(defaultFont, frameRateCounter.GetFrameRateText(), debugPosition, Color.White);

			// Draw the debug message while it is shown
			if(!string.IsNullOrEmpty(debugMessage))
				spriteBatch.DrawString(defaultFont, debugMessage, debugPosition, Color.White);

			spriteBatch.End();
		}

		/// <summary>
		/// Displays a message on the debug window
		/// </summary>
		/// <param name="message">The message to display</param>
		public void ShowDebugMessage(string message)
		{
			debugTimeElapsed = TimeSpan.Zero;
			debugMessage = message;
		}

		/// <summary>
		/// Init or update a game required effect param
		/// </summary>
		/// <param name="effectParam">The game effect's parameter name</param>
		public void SetEffectParam(EffectParam effectParam)
		{
			// Replacing in place keeps list order, and adding only here keeps one entry per name.
			for(int i = 0; i < effectParamsCurrent.Count; i++)
			{
				// Found the parameter
				if(effectParamsCurrent[i].Name == effectParam.Name)
				{
					effectParamsCurrent[i] = effectParam;
					return;
				}
			}

			// Parameter is new
			effectParamsCurrent.Add(effectParam);
		}

        // Reload the current screen
        public void SameScreen()
        {
            isScreenReload = true;
            InitiateLoadScreen();
        }

		/// <summary>
		/// Moves to the next screen
		/// </summary>
		public void NextScreen()
		{
			// Like the other screen changes, this only flags the load, which runs on the next
			// Update.
			screenNumber++;
			InitiateLoadScreen();
		}

		/// <summary>
		/// Goes to a certain screen
		/// </summary>
		/// <param name="screenNumber">The screen number</param>
		public void GoToScreen(int screenNumber)
		{
			this.screenNumber = screenNumber;
			InitiateLoadScreen();
		}

		/// <summary>
		/// Initiate loading of the screen (will actually load next loop of game engine)
		/// </summary>
		protected void InitiateLoadScreen()
		{
			// Sets the flag that Update checks, so the current frame finishes before the screen
			// changes.
			loadScreen = true;
			messageManager.Cancel();
		}

		/// <summary>
		/// Pauses the game
		/// </summary>
		/// <param name="isPaused">Whether the game is paused</param>
		public void Pause(bool isPaused)
		{
			this.isPaused = isPaused;

			// RestartGame(true) calls Pause before Initialize creates the lists, so this check
			// skips that first call.
			if(effectParamsDefault != null)
				effectParams = isPaused ? effectParamsDefault : effectParamsCurrent;

			if(entities != null)
			{
				foreach(Entity entity in entities)
					entity.Pause(isPaused);
			}
		}

		/// <summary>
		/// Exits the game
		/// </summary>
		public void ExitGame()
		{
		}

		/// <summary>
		/// Restarts the game
		/// </summary>
		public void RestartGame()
		{
			RestartGame(false);
		}

        /// <summary>
        /// Clears the post-processing effects
        /// </summary>
        public void ClearEffects()
        {
        }
		#endregion

		/// <summary>
		/// Restarts the game
		/// </summary>
		/// <param name="initialStartUp">Whether this is the first start of the game</param>
		protected void RestartGame(bool initialStartUp)
		{
			// Each restart builds a fresh entity list and MessageManager, and entities created
			// afterwards bind to the new manager.
			entities = new List<Entity>();
			
			// Initialize the message manager before creating entities since entities may need it
			messageManager = new MessageManager();

			// Setup the game manager entity first which only exists at the beginning of the game
			Entity gameManagerEntity = new Entity(messageManager);
			gameManagerEntity.PersistentId = "GameManager";
            GameManagerComponent gameManagerComponent = new GameManagerComponent(gameManagerEntity, new XElement("Component"), this);

			entities.Add(gameManagerEntity);

            ClearEffects();

			// Setup initial screen
			screenNumber = initialStartUp ? 0 : 1;
			isScreenReload = false;

			// Unpause
			isPaused = false;
			// Pause(false) also unpauses every entity, including the game manager entity just
			// added.
			Pause(false);

			// On first start, screen 0 waits for Update because content and the expression
			// calculator aren't built yet. A restart loads screen 1 immediately.
			if(!initialStartUp)
				LoadScreen();
			else
				loadScreen = true;
		}

		/// <summary>
		/// Loads a new screen
		/// </summary>
		protected void LoadScreen()
		{
			// Cleared first, so a screen change requested while loading stays flagged for the next
			// Update.
			loadScreen = false;

			// Clear screen fonts
			screenLabel = null;

			// Get screen file
			string screenFile = screenNumber.ToString();
			// Pads to three digits. For example, 7 becomes "007.xml". Numbers of 1000 and up keep
			// all their digits.
			while(screenFile.Length < 3)
				screenFile = "0" + screenFile;

			// This also creates the physics world and may set screenLabel, so it runs after the
			// label is cleared and before any component receives world.
			IList<XElement> entityElements = GetEntityElements(screenFile + ".xml");

			// List the persistent entities of the previous screen
			List<Entity> persistentEntities = new List<Entity>(entities.Where(x => x.IsPersistent));

			// Handle transition between screens
			foreach(XElement entityElement in entityElements)
			{
				// Test if this element exists in the new screen or not
				if(entityElement.Attribute("PersistentId") != null)
				{
					// Goes backwards so RemoveAt doesn't skip entries. Every carried-over entity
					// with that id is dropped.
					for(int i = persistentEntities.Count - 1; i >= 0; i--)
					{
						if(persistentEntities[i].PersistentId == entityElement.Attribute("PersistentId").Value)
						{
							persistentEntities.RemoveAt(i); // The new screen creates it again
						}
					}
				}
			}

			// These persistent entities carry over to the new screen so need to tell messagemanager about the entities
			messageManager.Initialize(persistentEntities);

			// Load screen entities
            entities = new List<Entity>();
			foreach(XElement entityElement in entityElements)
			{
				Entity newEntity = new Entity(messageManager);

				// Entities that shouldn't be reloaded are skipped when the same screen is reloaded
				if(isScreenReload && entityElement.Attribute("Reload") != null && !bool.Parse(entityElement.Attribute("Reload").Value))
				{
				}
				else
				{
					// Go through each element in the entity
					// Setup entity information
					if(entityElement.Attribute("PersistentId") != null)
						newEntity.PersistentId = entityElement.Attribute("PersistentId").Value;
					// ZIndex is optional. Entities are sorted by it at the end of the load.
					if(entityElement.Attribute("ZIndex") != null)
						newEntity.ZIndex = int.Parse(entityElement.Attribute("ZIndex").Value);
					if(entityElement.Attribute("IsEarlyInitialize") != null)
						newEntity.IsEarlyInitialize = bool.Parse(entityElement.Attribute("IsEarlyInitialize").Value);
					// Entities without Platforms are always built. Those with Platforms are built
					// only when ExEn is listed.
					if(entityElement.Attribute("Platforms") != null)
					{
						newEntity.AddPlatforms(entityElement.Attribute("Platforms").Value);

						// The platform is not ExEn so don't create it
						if(!newEntity.IsPlatform("ExEn"))
							continue;
					}

					IList<XElement> componentElements = entityElement.Elements;
					foreach(XElement componentElement in componentElements)
					{
						// Type is relative to the Components namespace, such as
						// "Spatial.Physics.Boss1PhysicsComponent". An unknown name gives null and
						// fails on the next line.
						string componentName = "ParticleManLibrary.Entities.Components." + componentElement.Attribute("Type").Value;
						System.Type componentType = System.Type.GetType(componentName);

						// Always use the first constructor
						ConstructorInfo constructor = componentType.GetConstructors()[0];
						ParameterInfo[] constructorParams = constructor.GetParameters();
						List<object> constructorParamObjects = new List<object>();
						// Arguments are matched by exact type. A parameter of any other type gets
						// no argument, and Invoke then throws on the count mismatch.
						foreach(ParameterInfo paramInfo in constructorParams)
						{
							// The param is the parent
							if(paramInfo.ParameterType == typeof(Entity))
								constructorParamObjects.Add(newEntity);
							else if(paramInfo.ParameterType == typeof(XElement))
								constructorParamObjects.Add(componentElement);
							else if(paramInfo.ParameterType == typeof(Rectangle))
								constructorParamObjects.Add(entityElement.Attribute("Rectangle") == null ? new Rectangle() : expressionCalculator.GetRectangleFromString(entityElement.Attribute("Rectangle").Value));
							else if(paramInfo.ParameterType == typeof(ContentManager))
								constructorParamObjects.Add(content);
							else if(paramInfo.ParameterType == typeof(SpriteBatch))
								constructorParamObjects.Add(spriteBatch);
							else if(paramInfo.ParameterType == typeof(World))
								constructorParamObjects.Add(world);
							else if(paramInfo.ParameterType == typeof(ExpressionCalculator))
								constructorParamObjects.Add(expressionCalculator);
							else if(paramInfo.ParameterType == typeof(GameSettings))
								constructorParamObjects.Add(gameSettings);
							else if(paramInfo.ParameterType == typeof(HighScoreManager))
								constructorParamObjects.Add(highScoreManager);
							else if(paramInfo.ParameterType == typeof(Game))
								constructorParamObjects.Add(game);
						}

						// The returned object isn't kept, so a component must attach itself to
						// newEntity in its constructor.
						constructor.Invoke(constructorParamObjects.ToArray());
					}

					// Only entities that were built are added. Entities skipped on reload or by
					// platform are dropped.
					entities.Add(newEntity);
				}
			}

			// The reload is done
			isScreenReload = false;

			// Add persistent entities that carry over as well
			entities.AddRange(persistentEntities);

			// Call initialize on entities and all its components
			foreach(Entity entity in entities)
			{
				// First pass: early entities, including persistent ones, initialize before all
				// others.
				if(entity.IsEarlyInitialize)
					entity.Initialize();
			}
			foreach(Entity entity in entities)
			{
				// In this pass an entity's PostInitialize runs before later non-early entities
				// initialize.
				if(!entity.IsEarlyInitialize)
					entity.Initialize();

				// Sometimes needed to set an entity's position after another entity is initialized
				entity.PostInitialize();
			}

			// Sort the entities by z-index
			entities = entities.OrderBy(x => x.ZIndex).ToList();
		}

		/// <summary>
		/// Gets entity and components for a specific screen
		/// </summary>
		/// <param name="filename">The filename of the XML screen file</param>
		/// <returns>The entity and components for this screen</returns>
		protected IList<XElement> GetEntityElements(string filename)
		{
			List<XElement> entityElements = new List<XElement>();
			List<XElement> components = new List<XElement>();
			// Reads the screen from the library's resources. CloseInput makes reader.Close also
			// close the stream.
			XmlReader reader = XmlReader.Create(Application.GetResourceStream(new System.Uri("/ParticleManLibrary;component/Content/Xml/Screens/" + filename, System.UriKind.Relative)).Stream, new XmlReaderSettings { CloseInput = true });
			reader.MoveToElement();

			// A flat pass over elements that rebuilds the tree from depth. Entities at depth 1 are
			// top-level, those at depth 3 are buffered, and Components attach to the latest owner.
			while(reader.Read())
			{
				if(reader.NodeType == XmlNodeType.Element)
				{
					// The screen attributes
					if(reader.Name == "Screen")
					{
                        Vector2 gravity = Vector2.Zero;

						// Gravity defaults to zero. The world is replaced only when a Screen
						// element is present.
						while(reader.MoveToNextAttribute())
						{
							if(reader.Name == "Gravity")
								gravity  = expressionCalculator.Vector2FromString(reader.Value);
							else if(reader.Name == "Label")
								screenLabel = reader.Value;
						}

						// Initialize the physics world
						world = new World(gravity);
					}

					// Filter out extra component if existing
					if(reader.Name == "EntityList")
					{
						// Buffered nested entities are flushed as top-level entries when an
						// EntityList starts.
						if(components.Count > 0)
						{
							foreach(XElement component in components)
								entityElements.Add(component);
						}
						components = new List<XElement>();
					}

					// An entity or a component of an entity
					if(reader.Name == "Entity" || reader.Name == "Component")
					{
						// Grab depth of this node first because we're going to mess around with moving the reader now
						int depth = reader.Name == "Entity" ? reader.Depth : -1; // Only want to grab depths of entities

						// Read attributes and save attributes
						XElement tempNode = new XElement(reader.Name);
						// Only attributes are copied, and any element text content is not read.
						while(reader.MoveToNextAttribute())
						{
							tempNode.Attributes.Add(new XAttribute(reader.Name, reader.Value));
						}

						// This is a child of a parent node
						if(depth == 3)
						{
							components.Add(tempNode);
						}
						// This is a parent node
						else if(depth == 1)
						{
							// Buffered nested entities are flushed before the new top-level
							// entity, so they come out ahead of it.
							if(components.Count > 0)
							{
								foreach(XElement component in components)
									entityElements.Add(component);
							}
							components = new List<XElement>();

							// Current node is a parent
							entityElements.Add(tempNode);
						}
						else
						{
							// Current node is a child of some other node
							if(components.Count > 0)
							{
								// Two depth 3 nodes (i.e., two EntityList nodes)
								foreach(XElement component in components)
								{
									// A Component after several buffered nested entities is added
									// to every one of them.
									component.Elements.Add(tempNode);
								}
							}
							else
							{
								// Put it in parent
								entityElements[entityElements.Count - 1].Elements.Add(tempNode);
							}
						}
					}
					else
					{
						// Move the reader past this attribute so that we end up skipping the Screen element
						reader.MoveToNextAttribute();
					}
				}
			}

			reader.Close();

			// Filter out extra component if existing
			if(components.Count > 0)
			{
				// Flushes nested entities still buffered at the end of the file.
				foreach(XElement component in components)
					entityElements.Add(component);
			}

			return entityElements;
		}
	}

}
