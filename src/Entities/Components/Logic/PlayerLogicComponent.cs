/*
 * Holds the player's alive or dead state. It kills the player after a period without movement, and
 * then either restarts the screen with one less life or, for fake deaths, signals completion.
 * Moved messages from the player's own entity reset the idle timer, and countdown warnings go to
 * the entity in the final three seconds. Any Kill broadcast, including the one this component
 * sends on timeout, reaches ReceiveBroadcast and calls Kill. Kill marks the player dead and
 * forwards Kill to the entity.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace ParticleManLibrary.Entities.Components.Logic
{
    public class PlayerLogicComponent : Component
    {
        #region Protected Fields

        protected const float maxSpeed = 4;

        protected GameSettings gameSettings;

        protected bool isDead;

        protected bool isFakeDeath;

        protected bool isCompleteOnDeath;

        protected bool mustMove;

        protected TimeSpan timeMustMove;

        protected TimeSpan timeLastMoved;

        protected TimeSpan timeDead;

        protected TimeSpan timeDeadRestart;

        protected SoundEffect soundDead;

        #endregion

        #region Initialization

        public PlayerLogicComponent(Entity entity, XElement componentElement, ContentManager content, GameSettings gameSettings)
            : base(entity, componentElement)
        {
            this.gameSettings = gameSettings;

            isDead = false;

            isFakeDeath = componentElement.Attribute("IsFakeDeath") != null ? bool.Parse(componentElement.Attribute("IsFakeDeath").Value) : false;

            // With isCompleteOnDeath set, death never goes through the life-loss path; it forces a
            // fake death and broadcasts the "Complete" event instead.
            isCompleteOnDeath = componentElement.Attribute("IsCompleteOnDeath") != null && bool.Parse(componentElement.Attribute("IsCompleteOnDeath").Value);

            if (isCompleteOnDeath) isFakeDeath = true;

            // Defaults to 10 seconds when absent; a value of 0 or less turns off the idle kill
            // through mustMove.
            timeMustMove = componentElement.Attribute("TimeMustMove") != null ? TimeSpan.FromMilliseconds(int.Parse(componentElement.Attribute("TimeMustMove").Value)) : TimeSpan.FromSeconds(10);

            timeLastMoved = TimeSpan.Zero;

            mustMove = timeMustMove > TimeSpan.Zero;

            timeDead = TimeSpan.Zero;

            timeDeadRestart = TimeSpan.FromSeconds(4);

            if (!gameSettings.IsAudioMuted)
            {
                soundDead = content.Load<SoundEffect>(gameSettings.AudioPath + "PlayerDead");
            }

            Entity.MessageManager.AddMessageListener(MessageType.Moved, this);

            Entity.MessageManager.AddBroadcastListener(MessageType.Kill, this);
        }

        #endregion

        #region Protected Methods

        protected override void OnUpdate(SimpleGameTime gameTime)
        {
            if (!isDead)
            {
                if (mustMove)
                {
                    timeLastMoved += gameTime.ElapsedGameTime;

                    TimeSpan timeCountdown = timeMustMove - timeLastMoved;
                    // With the default 10 s: after 6 s idle the countdown is 4 s, so
                    // Countdown(false); after 8 s it is 2 s, so Countdown(true); at 10 s Kill is
                    // broadcast. A Countdown message goes out on every update, not only on
                    // changes.
                    if (timeCountdown <= TimeSpan.Zero)
                        Entity.MessageManager.SendBroadcast(MessageType.Kill, null);
                    else if (timeCountdown.TotalSeconds < 3)
                        Countdown(true);
                    else
                        Countdown(false);
                }
            }
            else
            {
                if (!isFakeDeath)
                {
                    timeDead += gameTime.ElapsedGameTime;
                    // After 4 seconds dead, SubtractLife and SameScreen are broadcast, and then
                    // again on each later update, since timeDead is never reset.
                    if (timeDead >= timeDeadRestart)
                    {
                        Entity.MessageManager.SendBroadcast(MessageType.SubtractLife, null);

                        Entity.MessageManager.SendBroadcast(MessageType.SameScreen, null);
                    }
                }
                else if (isCompleteOnDeath)
                {
                    // Broadcast on every update while dead; the time display turns "Complete" into
                    // its tally.
                    Entity.MessageManager.SendBroadcast(MessageType.Event, "Complete");
                }
            }
        }

        protected void Kill()
        {
            // Plain fake deaths are silent; the sound plays for real deaths and complete-on-death,
            // and only when the sound was loaded, which requires unmuted audio.
            if ((!isFakeDeath || isCompleteOnDeath) && !gameSettings.IsAudioMuted)
                soundDead.Play(0.25f, 0, 0);

            isDead = true;

            // Clears any countdown warning before the entity is told about the death.
            Countdown(false);

            Entity.MessageManager.SendMessage(MessageType.Kill, null, this);
        }

        protected void Countdown(bool isCountdown)
        {
            Entity.MessageManager.SendMessage(MessageType.Countdown, isCountdown, this);
        }

        #endregion

        #region Public Methods

        public override void ReceiveMessage(MessageType type, object data)
        {
            if (type == MessageType.Moved)
            {
                // Movement after death does not reset the timer.
                if (!isDead)
                    timeLastMoved = TimeSpan.Zero;
            }

            base.ReceiveMessage(type, data);
        }

        public override void ReceiveBroadcast(MessageType type, object data)
        {
            if (type == MessageType.Kill)
            {
                Kill();
            }

            base.ReceiveBroadcast(type, data);
        }

        #endregion
    }
}
