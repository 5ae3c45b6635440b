using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ParticleManLibrary
{
    //this expression calculator function is to keep consistency
    //between all of the resolutions
    //even the original one
    public class ExpressionCalculator
    {
        protected int viewportWidth;
        protected int viewportHeight;
        protected Rectangle playRectangle;
        protected Matrix gameTransform;

        public ExpressionCalculator( int viewportWidth, int viewportHeight, Matrix gameTransform )
        {
            this.viewportWidth = viewportWidth;
            this.viewportHeight = viewportHeight;
            // The play area starts 60 pixels down and is 100 pixels shorter. An 800x600 viewport
            // gives (0, 60, 800, 500), with a bottom of 560.
            this.playRectangle = new Rectangle( 0, 60, viewportWidth, viewportHeight - 100 );
            this.gameTransform = gameTransform;
        }

        public int Calculate( string expression )
        {
            // Case and spaces are dropped, so "Play Width" and "playwidth" mean the same.
            expression = expression.Trim().ToLower().Replace( " ", "" );
            
            /*start handle brackets in the expressions*/
            int bracketStart = -1;
            string bracketString = "";

            //for eaech character in the expression
            for( int i = 0; i < expression.Length; i++ )
            {
                //if the character is an open bracket it's a bracket start so start bracket tracking
                if ( expression[i] == '(' )
                {
                    // Each '(' restarts tracking, so the first ')' closes the innermost pair. In
                    // "(2+(3))", "3" is solved first.
                    bracketStart = i;
                    bracketString = "";
                }

                //however, if the bracket start was found
                //and we find a close bracket, it means the bracket has ended
                else if ( bracketStart >= 0 )
                {
                    if ( expression[i] == ')' )
                    {
                        int bracketResult = Calculate( bracketString );
                        // Every identical bracketed text is replaced at once, then the whole
                        // expression is solved again until no brackets remain.
                        expression = expression.Replace( "(" + bracketString + ")", bracketResult.ToString() );
                        return Calculate( expression );
                    }
                    bracketString += expression[i];
                }
            }
            /*end handle brackets in the expressions*/

            /*adedd all of the constant variables*/
            expression = expression.Replace( "windowcenterx", ( viewportWidth / 2 ).ToString() );
            expression = expression.Replace( "windowcentery", ( ( viewportHeight / 2 ) ).ToString() );
            expression = expression.Replace( "windowwidth", viewportWidth.ToString() );
            expression = expression.Replace( "windowheight", viewportHeight.ToString() );

            expression = expression.Replace( "playleft", playRectangle.Left.ToString() );
            expression = expression.Replace( "playtop", playRectangle.Top.ToString() );
            expression = expression.Replace( "playright", playRectangle.Right.ToString() );
            expression = expression.Replace( "playbottom", playRectangle.Bottom.ToString() );
            expression = expression.Replace( "playwidthhalf", ( playRectangle.Width / 2 ).ToString() );
            expression = expression.Replace( "playheighthalf", ( playRectangle.Height / 2 ).ToString() );
            expression = expression.Replace( "playwidth", playRectangle.Width.ToString() );
            expression = expression.Replace( "playheight", playRectangle.Height.ToString() );
            // playcenterx and playmiddlex give the same value. For the 800x600 example, x is 400
            // and y is 310.
            expression = expression.Replace( "playcenterx", ( playRectangle.Left + playRectangle.Width / 2 ).ToString() );
            expression = expression.Replace( "playcentery", ( playRectangle.Top + playRectangle.Height / 2 ).ToString() );
            expression = expression.Replace( "playmiddlex", ( playRectangle.Left + playRectangle.Width / 2 ).ToString() );
            expression = expression.Replace( "playmiddley", ( playRectangle.Top + playRectangle.Height / 2 ).ToString() );
            
            //start doing math for the expression, knowing all other stuffff has been taken care of
            return DoMath( expression );
        }

        //peforms any inputted math in the expression
        private int DoMath( string expression )
        {
            //remainder is similar to a sum
            int remainder = 0;
            //start of our string
            int start = 0;

            //calculations for addition and subtractio ineach operator
            int calc = 0;

            //is the current operation addition, or subtraction?
            bool isPlus = true;

            //look at each character in the expression
            for( int i = 0; i < expression.Length; i++ )
            {
                //if this character is not a number it means it is an operator in the setence
                if( !Char.IsNumber( expression[i] ) )
                {
                    //if we're at least one character past the last operator
                    if( i > start )
                    {
                        //do the calculation
                        calc = Int32.Parse( expression.Substring( start, i - start ) );
                        if ( isPlus )
                            remainder += calc;
                        else
                            remainder -= calc;
                        isPlus = true;
                    }
                    
                    //update positions
                    //an operator right after another one, such as a bracket's negative result, is that number's sign
                    start = i + 1;
                    isPlus = ( expression[i] == '+' ) == isPlus;
                }
            }

            //do the calculation for the last set
            //because of the one loop before, which separates every operation by the operators
            //we miss the actual last set
            calc = Int32.Parse( expression.Substring( start, expression.Length - start ) );
            if ( isPlus )
                remainder += calc;
            else
                remainder -= calc;

            //return the result
            return remainder;
        }


        /// <summary>
        /// Expects "x,y,width,height". A coordinate that mentions "center" is read as the center.
        /// With an 800-wide window, "windowcenterx,0,200,50" gives x = 300.
        /// </summary>
        public Rectangle GetRectangleFromString( string s )
        {
            string[] sArray = s.ToLower().Split( ',' );
            int x = Calculate( sArray[0] );
            int y = Calculate( sArray[1] );
            int width = Calculate( sArray[2] );
            int height = Calculate( sArray[3] );
            if ( sArray[0].IndexOf( "center" ) >= 0 )
            {
                x -= ( width / 2 );
            }
            if ( sArray[1].IndexOf( "center" ) >= 0 )
            {
                y -= ( height / 2 );
            }
            return new Rectangle( x, y, width, height );
        }
        public Vector2 Vector2FromString( string s )
        {
            string[] sArray = s.Split( ',' );
            return new Vector2( Calculate( sArray[0] ), Calculate( sArray[1] ) );
        }
        public Vector2 UncalculatedVector2FromString( string s )
        {
            string[] sArray = s.Split( ',' );
            // Plain culture-aware numbers, with no constants or arithmetic.
            return new Vector2( Single.Parse( sArray[0], GameUtilities.CultureInfo ), Single.Parse( sArray[1], GameUtilities.CultureInfo ) );
        }

        public int GetHorizontallyCenteredTextPosition( SpriteFont font, string text )
        {
            // Integer result. Text 101 wide in an 800 window gives (800 - 101) / 2 = 349.
            return ( Calculate( "WindowWidth" ) - (int)Math.Round( font.MeasureString( text ).X ) ) / 2;
        }
        public Vector2 GetHorizontallyCenteredTextPosition( SpriteFont font, string text, Vector2 basePosition )
        {
            // Shifts left by half the text width so the text centers on basePosition. The caller's
            // vector is a copy and stays unchanged.
            basePosition.X = basePosition.X - ( font.MeasureString( text ).X / 2 );
            return basePosition;
        }

        public Vector2 TransformMouseCoordinates( Vector2 mouseCoordinates )
        {
            // Undoes the game transform, mapping window mouse coordinates back into game
            // coordinates.
            return Vector2.Transform( mouseCoordinates, Matrix.Invert( gameTransform ) );
        }
    }
}
