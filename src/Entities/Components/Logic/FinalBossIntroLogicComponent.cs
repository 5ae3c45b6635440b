/*
 * Runs the scripted final boss intro as a chain of timed phases: preopen, rumbling, precrack,
 * cracked, opening, done. Each phase has a max, an elapsed time and a flag. The else-if chain
 * means only the first set flag advances in any update. Each phase broadcasts Rumble, Move,
 * PlayerTalking, PlayerBoostSingle or numbered Event messages to drive the other entities. With no
 * overshoot, the whole sequence takes 1500 + 2000 + 7 × 1000 + 1500 + 3 × 500 + 2000 = 15500 ms
 * and ends with the "Go" event, after which every flag is false and updates do nothing.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
namespace ParticleManLibrary.Entities.Components.Logic
{
    public class FinalBossIntroLogicComponent : Component
    {
        #region Protected Fields

        protected GameSettings gameSettings;

        protected TimeSpan preopenMax;
        protected TimeSpan preopenElapsed;
        protected bool preopen;


        protected TimeSpan rumblingMax;
        protected TimeSpan rumblingElapsed;
        protected bool rumbling;

        protected TimeSpan precrackMax;
        protected TimeSpan precrackElapsed;
        protected bool precrack;
        protected int precrackCount;

        protected TimeSpan crackedMax;
        protected TimeSpan crackedElapsed;
        protected bool cracked;

        protected TimeSpan openingMax;
        protected TimeSpan openingElapsed;
        protected bool opening;
        protected int openingCount;

        protected TimeSpan doneMax;
        protected TimeSpan doneElapsed;
        protected bool done;

        protected SoundEffect rumble;
        protected SoundEffect crack;

        #endregion

        #region Initialization

        public FinalBossIntroLogicComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
            : base(entity, componentElement)
        {
            this.gameSettings = gameSettings;

            // Only preopen starts true; each phase switches itself off and the next one on when
            // its time runs out.
            preopenMax = TimeSpan.FromMilliseconds(1500);
            preopenElapsed = TimeSpan.Zero;
            preopen = true;

            rumblingMax = TimeSpan.FromMilliseconds(2000);
            rumblingElapsed = TimeSpan.Zero;
            rumbling = false;

            precrackMax = TimeSpan.FromMilliseconds(1000);
            precrackElapsed = TimeSpan.Zero;
            precrack = false;
            precrackCount = 0;

            crackedMax = TimeSpan.FromMilliseconds(1500);
            crackedElapsed = TimeSpan.Zero;
            cracked = false;

            openingMax = TimeSpan.FromMilliseconds(500);
            openingElapsed = TimeSpan.Zero;
            opening = false;
            openingCount = 0;

            doneMax = TimeSpan.FromMilliseconds(2000);
            doneElapsed = TimeSpan.Zero;
            done = false;

            if (!gameSettings.IsAudioMuted)
            {
                // Sounds are loaded only when audio is unmuted, and every Play call below checks
                // the same setting.
                rumble = content.Load<SoundEffect>(gameSettings.AudioPath + "Rumble");

                crack = content.Load<SoundEffect>(gameSettings.AudioPath + "Crack");
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (preopen)
            {
                preopenElapsed += gameTime.ElapsedGameTime;
                if (preopenElapsed >= preopenMax)
                {
                    preopen = false;
                    rumbling = true;

                    if (!gameSettings.IsAudioMuted)
                        rumble.Play(0.2f, 0, 0);

                    Entity.MessageManager.SendBroadcast(MessageType.Rumble, true);
                }
            }
            else if (rumbling)
            {
                rumblingElapsed += gameTime.ElapsedGameTime;
                if (rumblingElapsed >= rumblingMax)
                {
                    rumbling = false;
                    precrack = true;

                    Entity.MessageManager.SendBroadcast(MessageType.Rumble, false);
                }
            }
            else if (precrack)
            {
                precrackElapsed += gameTime.ElapsedGameTime;
                if (precrackElapsed >= precrackMax)
                {
                    // Elapsed time is reset on every one-second tick, so precrack repeats; any
                    // overshoot past the second is dropped.
                    precrackElapsed = TimeSpan.Zero;
                    precrackCount++;

                    // Ticks 1 and 2 send Move (-1,0) and then (1,0), a shake left and right. Tick
                    // 3 shows "?", tick 4 does nothing, and tick 5 clears the speech.
                    if (precrackCount < 3)
                    {
                        if (precrackCount % 2 == 0)
                            Entity.MessageManager.SendBroadcast(MessageType.Move, new Vector2(1, 0));
                        else
                            Entity.MessageManager.SendBroadcast(MessageType.Move, new Vector2(-1, 0));
                    }
                    else if (precrackCount == 3)
                    {
                        Entity.MessageManager.SendBroadcast(MessageType.PlayerTalking, "?");
                    }
                    else if (precrackCount == 5)
                    {
                        Entity.MessageManager.SendBroadcast(MessageType.PlayerTalking, null);
                    }
                    else if (precrackCount == 6)
                    {
                        // Setting cracked does not start that phase yet: precrack is still true
                        // and is checked first in the chain, so the cracked timer only begins
                        // after tick 7 clears precrack.
                        cracked = true;

                        if (!gameSettings.IsAudioMuted)
                            crack.Play(0.5f, 0, 0);

                        Entity.MessageManager.SendBroadcast(MessageType.PlayerTalking, "!");

                        // Pushes the player up and to the left at the moment the crack sound
                        // plays, together with Event "1".
                        Entity.MessageManager.SendBroadcast(MessageType.PlayerBoostSingle, new Vector2(-500, -500));

                        Entity.MessageManager.SendBroadcast(MessageType.Event, "1");
                    }
                    else if (precrackCount == 7)
                    {
                        precrack = false;

                        // Tick 7 ends precrack and sets the player's horizontal facing to 1.
                        Entity.MessageManager.SendBroadcast(MessageType.DirectionXChanged, 1f);
                    }
                }
            }
            else if (cracked)
            {
                crackedElapsed += gameTime.ElapsedGameTime;
                if (crackedElapsed >= crackedMax)
                {
                    cracked = false;
                    opening = true;
                    // Starts the counter at 2 so that the Event sent below is "2" and the opening
                    // ticks continue as "3", "4" and "5".
                    openingCount = 2;

                    if (!gameSettings.IsAudioMuted)
                        crack.Play(0.5f, 0, 0);

                    Entity.MessageManager.SendBroadcast(MessageType.PlayerTalking, null);

                    Entity.MessageManager.SendBroadcast(MessageType.Move, new Vector2(1, 0));

                    Entity.MessageManager.SendBroadcast(MessageType.Event, openingCount.ToString());
                }
            }
            else if (opening)
            {
                openingElapsed += gameTime.ElapsedGameTime;
                if (openingElapsed >= openingMax)
                {
                    openingCount++;

                    // Reaching 5 still plays the crack and sends Event "5" in this update; only
                    // later updates run the done phase.
                    if (openingCount == 5)
                    {
                        opening = false;
                        done = true;
                    }

                     if (!gameSettings.IsAudioMuted)
                        crack.Play(0.5f, 0, 0);

                    openingElapsed = TimeSpan.Zero;

                    Entity.MessageManager.SendBroadcast(MessageType.Event, openingCount.ToString());
                }
            }
            else if (done)
            {
                doneElapsed += gameTime.ElapsedGameTime;
                if (doneElapsed >= doneMax)
                {
                    done = false;

                    // Sent once, because done is cleared first; the player input component calls
                    // Reset when it receives "Go".
                    Entity.MessageManager.SendBroadcast(MessageType.Event, "Go");
                }
            }

            base.OnUpdate(gameTime);
        }

        #endregion
    }
}
