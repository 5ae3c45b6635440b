#region Using Statements
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
#endregion

namespace ParticleManLibrary.Entities.Components.Input
{
	/// <summary>
	/// Input for going to another screen
	/// </summary>
	public class GoToScreenInputComponent : Component
	{
		/// <summary>
		/// The XNA Game object
		/// </summary>
		protected Game game;
		
		/// <summary>
		/// Whether this is disabled
		/// </summary>
		protected bool isDisabled;
		
		/// <summary>
		/// The screen to go to
		/// </summary>
		protected int screen;
		
		/// <summary>
		/// Constructs an instance of GoToScreenInputComponent.
		/// </summary>
		/// <param name='entity'>the entity this component belongs to</param>
		public GoToScreenInputComponent(Entity entity, XElement componentElement, Game game)
			: base(entity, componentElement)
		{
			this.game = game;
			
			// The component starts disabled, so a key already held when the screen appears does
			// nothing. A release must be seen first.
			isDisabled = true;
			
			// This throws if the Screen attribute is absent, because Attribute returns null. It
			// also throws if the value is not an integer.
			screen = Int32.Parse(componentElement.Attribute("Screen").Value);
		}
		
		/// <summary>
		/// Every frame, this method is run to update the game state.
		/// </summary>
		/// <param name='gameTime'>the game time</param>
		protected override void OnUpdate(SimpleGameTime gameTime)
		{
			// While the window is inactive, isDisabled is left unchanged as well.
			if (!game.IsActive)
				return;
			
			bool isPressed = GetPressedState();
			
			// This fires only on the press edge: the previous active frame must have seen neither
			// key held.
			if (isPressed && !isDisabled)
			{
				// Go to screen
				Entity.MessageManager.SendBroadcast(MessageType.EnableScoring, true);
				// Listeners get EnableScoring before GoToScreen.
				Entity.MessageManager.SendBroadcast(MessageType.GoToScreen, screen);
			}
			
			// isDisabled doubles as last frame's pressed state, so holding Enter or Space never
			// repeats the action.
			isDisabled = isPressed;
		}
		
		/// <summary>
		/// Gets the pressed state.
		/// </summary>
		/// <returns>true or false</returns>
		protected bool GetPressedState()
		{
			// Get state
			KeyboardState state = Keyboard.GetState();
			
			if ((state.IsKeyDown(Keys.Enter)) ||
			    (state.IsKeyDown(Keys.Space)))
				return true;
			else
				return false;
		}
		
		/// <summary>
		/// Pauses the specified is paused.
		/// </summary>
		/// <param name='isPaused'>true or false</param>
		public override void Pause(bool isPaused)
		{
			// After any pause or resume, a key must be released and pressed again before it
			// counts.
			isDisabled = true;
			
			base.Pause(isPaused);
		}
	}
}
