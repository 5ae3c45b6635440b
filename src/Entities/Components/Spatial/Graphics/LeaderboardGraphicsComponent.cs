#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// The component class for drawing the leaderboard.
	/// </summary>
	public class LeaderboardGraphicsComponent : GraphicsComponent
	{
		/// <summary>
		/// The sprite font
		/// </summary>
		protected SpriteFont font, messageFont;
		
		/// <summary>
		/// The high score manager
		/// </summary>
		private HighScoreManager highScoreManager;
		
		/// <summary>
		/// The loading text
		/// </summary>
		protected string loadingText;
		
		/// <summary>
		/// The loading color
		/// </summary>
		protected Multicolor loadingColor;
		
		/// <summary>
		/// The loading position
		/// </summary>
		protected Vector2 loadingPosition;
		
		/// <summary>
		/// The problem text
		/// </summary>
		protected string problemText;
		
		/// <summary>
		/// The problem color
		/// </summary>
		protected Color problemColor;
		
		/// <summary>
		/// The problem position
		/// </summary>
		protected Vector2 problemPosition;
		
		/// <summary>
		/// The high score name display
		/// </summary>
		protected struct Display
		{
			public Vector2 Position { get; set; }
			public string Text { get; set; }
		}
		
		/// <summary>
		/// The ranks
		/// </summary>
		protected IList<Display> ranks;
		
		/// <summary>
		/// The high scores
		/// </summary>
		protected IList<Display> scores;
		
		/// <summary>
		/// The high score names
		/// </summary>
		protected IList<Display> names;
		
		/// <summary>
		/// The high score colors
		/// </summary>
		protected IList<Color> colors;
		
		/// <summary>
		/// The full width of the score string
		/// </summary>
		protected int fullScoreWidth;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="LeaderboardGraphicsComponent"/> class.
		/// </summary>
		/// <param name='entity'>the entity object</param>
		/// <param name='componentElement'>the component element</param>
		/// <param name='content'>the content manager</param>
		/// <param name='spriteBatch'>the sprite batch</param>
		/// <param name='expressionCalculator'>the expression calculator</param>
		/// <param name='highScoreManager'>the high score manager</param>
		public LeaderboardGraphicsComponent(Entity entity, XElement componentElement, ContentManager content, SpriteBatch spriteBatch,
		                                    ExpressionCalculator expressionCalculator, HighScoreManager highScoreManager)
			: base(entity, componentElement, new Rectangle(), content, spriteBatch)
		{
			this.highScoreManager = highScoreManager;
			
			font = content.Load<SpriteFont>(GameUtilities.FontPath + "Atari20");
			messageFont = content.Load<SpriteFont>(GameUtilities.FontPath + "Atari14");
			
			// Need this info for positioning the score
			fullScoreWidth = (int)Math.Round(font.MeasureString("000000").X);
			
			loadingText = "Downloading high scores...";
			loadingColor = Multicolor.Parse("255,255,255,500 | 100,100,100,500");
			// The text is centered horizontally and placed at the window's vertical center. The
			// same applies to the problem text below.
			loadingPosition = new Vector2(expressionCalculator.GetHorizontallyCenteredTextPosition(messageFont, loadingText), expressionCalculator.Calculate("WindowCenterY"));
			
			problemText = "Error downloading high scores.";
			problemColor = new Color(255, 0, 0);
			problemPosition = new Vector2(expressionCalculator.GetHorizontallyCenteredTextPosition(messageFont, problemText), expressionCalculator.Calculate("WindowCenterY"));
			
			// The lists start empty, so InitScores can use ranks.Count to tell whether rows were
			// built.
			ranks = new List<Display>();
			scores = new List<Display>();
			names = new List<Display>();
			colors = new List<Color>();
			
			// This may return false while scores are still downloading. OnDraw calls it again
			// every frame until it succeeds.
			InitScores();
		}
		
		/// <summary>
		/// Gives the x-position of your score based on the number of characters, so that scores are right-aligned.
		/// </summary>
		/// <returns>The left bound of what number is in the 'hundred thousands' column.</returns>
		protected int GetScorePosition(int score)
		{
			// 399 is the x of a six-digit score's left edge.
			int leftBound = 399;
			
			// Scores of six or more characters all start at 399, so longer ones extend further
			// right.
			if (score.ToString().Length >= 6)
				return leftBound;
			
			// Shorter scores shift right by the width they lack. If "000000" measures W6 and "42"
			// measures W2, x is 399 + W6 - W2, so right edges line up.
			int scoreWidth = (int)Math.Round(font.MeasureString(score.ToString()).X);
			
			// Move position based on number width
			leftBound += fullScoreWidth - scoreWidth;
			
			return leftBound;
		}
		
		/// <summary>
		/// Initializes the scores.
		/// </summary>
		/// <returns><c>true</c> if successful; otherwise <c>false</c>.</returns>
		protected bool InitScores()
		{
			// A top score of 0 counts as no data. The caller then shows loading or error text
			// instead of rows.
			if (highScoreManager.GetHighScore() == 0)
				return false;
			
			// The rows are built once. Later calls skip this and return true, so per-frame calls
			// from OnDraw stay cheap.
			if (ranks.Count == 0)
			{
				ranks = new List<Display>();
				scores = new List<Display>();
				names = new List<Display>();
				colors = new List<Color>();
				
				// There are always ten rows, 50 pixels apart from y 132. Rank sits at x 259 and
				// name at x 620, and the score is right-aligned.
				for (int i = 0; i < 10; i++)
				{
					ranks.Add(new Display {Position = new Vector2(259, 132 + i*50), Text = (i+1).ToString()});
					scores.Add(new Display {Position = new Vector2(GetScorePosition(highScoreManager.GetHighScore(i)), 132 + i*50), Text = highScoreManager.GetHighScore(i).ToString()});
					names.Add(new Display {Position = new Vector2(620, 132 + i*50), Text = highScoreManager.GetHighScoreName(i)});
					
					// Color
					colors.Add(Color.White);
				}
			}
			
			return true;
		}
		
		/// <summary>
		/// Updates this instance.
		/// </summary>
		/// <param name='gameTime'>the game time</param>
		protected override void OnUpdate(SimpleGameTime gameTime)
		{
			// Update specific multicolor(s)
			loadingColor.Update(gameTime);
			
			base.OnUpdate(gameTime);
		}
		
		/// <summary>
		/// Draws this instance.
		/// </summary>
		/// <param name='gameTime'>the game time</param>
		protected override void OnDraw(SimpleGameTime gameTime)
		{
			// Ready, not ready, or error
			if (!InitScores())
			{
				// If the manager is ready but the top score is 0, the download ended without
				// usable data, so the error text is shown.
				if (highScoreManager.IsReady)
					// Error
					SpriteBatch.DrawString(messageFont, problemText, problemPosition, problemColor);
				else
					// Not ready
					SpriteBatch.DrawString(messageFont, loadingText, loadingPosition, loadingColor.Color);
			}
			else
			{
				// Ready
				for (int i = 0; i < ranks.Count; i++)
				{
					// The four lists are filled together, so index i refers to the same row in
					// each.
					SpriteBatch.DrawString(font, ranks[i].Text, ranks[i].Position, colors[i]);
					SpriteBatch.DrawString(font, scores[i].Text, scores[i].Position, colors[i]);
					SpriteBatch.DrawString(font, names[i].Text, names[i].Position, colors[i]);
				}
			}
		}
	}
}
