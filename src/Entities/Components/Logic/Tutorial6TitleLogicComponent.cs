/*
 * Runs a repeating two-phase timer for a title graphic. After 1400 ms in the first phase it sends
 * a Jump message to its own entity's components and switches to the second phase. That phase lasts
 * 600 ms and returns without sending anything, so one Jump goes out about every 2000 ms.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using ParticleManLibrary.Entities.Components.Spatial.Graphics;

namespace ParticleManLibrary.Entities.Components.Logic
{
    //similar to the start button but oscillates between graphics
    //no messages to worry about right now
    public class Tutorial6TitleLogicComponent : Component
    {
        protected bool isFrame1;
        protected TimeSpan frame1Max;
        protected TimeSpan frame1Elapsed;
        protected TimeSpan frame2Max;
        protected TimeSpan frame2Elapsed;

        public Tutorial6TitleLogicComponent( Entity entity, XElement componentElement )
            : base( entity, componentElement )
        {
            isFrame1 = true;
            frame1Max = TimeSpan.FromMilliseconds( 1400 );
            frame1Elapsed = TimeSpan.Zero;
            frame2Max = TimeSpan.FromMilliseconds( 600 );
            frame2Elapsed = TimeSpan.Zero;
        }

        protected override void OnUpdate( SimpleGameTime gameTime )
        {
            if ( isFrame1 )
            {
                frame1Elapsed += gameTime.ElapsedGameTime;
                if ( frame1Elapsed >= frame1Max )
                {
                    // Resetting to zero instead of subtracting frame1Max drops the overshoot. With
                    // 16 ms frames the phase ends at 1408 ms and the extra 8 ms is lost, so each
                    // cycle runs slightly longer than 2000 ms.
                    frame1Elapsed = TimeSpan.Zero;
                    isFrame1 = false;
                    //send the message for the graphics to switch
                    Entity.MessageManager.SendMessage( MessageType.Jump, null, this );
                }
            }
            else
            {
                frame2Elapsed += gameTime.ElapsedGameTime;
                if ( frame2Elapsed >= frame2Max )
                {
                    frame2Elapsed = TimeSpan.Zero;
                    // Going back to the first phase sends no message, so listeners get exactly one
                    // Jump per full cycle.
                    isFrame1 = true;
                }
            }
            base.OnUpdate( gameTime );
        }
    }
}
