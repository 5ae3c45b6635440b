/*
 * Counts Collision messages sent to the entity and drives effect parameters and player-state
 * broadcasts from that count. Each collision below TotalCollisions freezes the player for 2
 * seconds and raises a target wiggle amount. The final collision stops the player and starts a
 * 6.5-second upgrade, after which boss points are awarded. OnUpdate eases the wiggle toward its
 * target and advances both timers, broadcasting changes as EffectParam messages.
 */
using System;
using System.Xml.Linq;


namespace ParticleManLibrary.Entities.Components.Logic {
    public class BossLogicComponent : Component {
        protected GameSettings gameSettings;

        protected float desiredWiggleAmount = 0f;
        protected EffectParam wiggleAmount;

        protected EffectParam colorChangeIndex;

        protected TimeSpan timeFrozenMax;
        protected TimeSpan timeFrozenElapsed;
        protected bool isFrozen;

        protected TimeSpan timeUpgradeMax;
        protected TimeSpan timeUpgradeElapsed;
        protected bool isUpgrading;

        protected bool firstRun = true;
        protected int collisionCount = 0;
        protected int totalCollisions = 0;

        public BossLogicComponent(Entity entity, XElement componentElement, GameSettings gameSettings)
            : base(entity, componentElement) {

            this.gameSettings = gameSettings;

            // TotalCollisions is required and must be a positive integer, because it is the
            // divisor of the modulo in ReceiveMessage.
            this.totalCollisions = Int32.Parse(componentElement.Attribute("TotalCollisions").Value);

            this.wiggleAmount = new EffectParam { Name = "WiggleAmount", Value = 0f };
            this.desiredWiggleAmount = 0f;

            this.colorChangeIndex = new EffectParam { Name = "ColorChangeIndex", Value = (float)this.collisionCount };

            this.timeFrozenMax = TimeSpan.FromSeconds(2d);
            this.timeFrozenElapsed = TimeSpan.Zero;
            this.isFrozen = false;

            this.timeUpgradeMax = TimeSpan.FromSeconds(6.5d);
            this.timeUpgradeElapsed = TimeSpan.Zero;
            this.isUpgrading = false;

            this.Entity.MessageManager.AddMessageListener(MessageType.Collision, this);
        }

        protected override void OnUpdate(SimpleGameTime gameTime) {
            // Both parameters are sent once so that listeners start from a wiggle of 0 and a
            // colour index of 0.
            if (this.firstRun) {
                this.firstRun = false;

                this.Entity.MessageManager.SendBroadcast(MessageType.EffectParam, this.wiggleAmount);
                this.Entity.MessageManager.SendBroadcast(MessageType.EffectParam, this.colorChangeIndex);
            }

            Single wiggleAmount = (Single)this.wiggleAmount.Value;

            if (wiggleAmount != this.desiredWiggleAmount) {
                // The wiggle rises by 0.0001 per update and falls by 0.00007. Only the fall is
                // clamped to the target. A rise can overshoot slightly and then settle on a later
                // update. For example, a target of 0.0045 from 0 takes about 45 updates to reach.
                if (wiggleAmount < this.desiredWiggleAmount) {
                    this.wiggleAmount.Value = (Single)this.wiggleAmount.Value + 0.0001f;
                }
                else {
                    this.wiggleAmount.Value = (Single)this.wiggleAmount.Value - 0.00007f;
                    if ((Single)this.wiggleAmount.Value < this.desiredWiggleAmount) this.wiggleAmount.Value = this.desiredWiggleAmount;
                }

                this.Entity.MessageManager.SendBroadcast(MessageType.EffectParam, this.wiggleAmount);
            }

            if (this.isFrozen) {
                // The freeze ends once at least 2 seconds of game time have accumulated. Any
                // excess is dropped when the counter resets to zero.
                this.timeFrozenElapsed += gameTime.ElapsedGameTime;

                if (this.timeFrozenElapsed >= this.timeFrozenMax) {
                    this.timeFrozenElapsed = TimeSpan.Zero;
                    this.isFrozen = false;

                    this.Entity.MessageManager.SendBroadcast(MessageType.PlayerFrozen, this.isFrozen);
                }
            }

            if (this.isUpgrading) {
                this.timeUpgradeElapsed += gameTime.ElapsedGameTime;

                // When the upgrade ends, PlayerUpgrade is broadcast with false and boss points are
                // sent.
                if (this.timeUpgradeElapsed >= this.timeUpgradeMax) {
                    this.timeUpgradeElapsed = TimeSpan.Zero;
                    this.isUpgrading = false;

                    this.Entity.MessageManager.SendBroadcast(MessageType.PlayerUpgrade, this.isUpgrading);
                    this.Entity.MessageManager.SendBroadcast(MessageType.Points, new Points(Points.Boss));
                }
            }

            base.OnUpdate(gameTime);
        }

        public override void ReceiveMessage(MessageType type, object data) {
            if (type == MessageType.Collision) {
                this.collisionCount++;
                // The colour index cycles from 0 to TotalCollisions minus 1. For example, with
                // TotalCollisions of 3, collisions 1, 2 and 3 give 1, 2 and 0.
                this.colorChangeIndex.Value = (Single)(this.collisionCount % this.totalCollisions);
                this.Entity.MessageManager.SendBroadcast(MessageType.EffectParam, this.colorChangeIndex);

                // The count keeps rising, so every collision after the final one also lands here.
                // This branch returns before base.ReceiveMessage is called. It resets the wiggle
                // target to 0 so that OnUpdate eases the effect back down.
                if (this.collisionCount >= this.totalCollisions) {
                    this.isUpgrading = true;
                    this.Entity.MessageManager.SendBroadcast(MessageType.PlayerStop, null);
                    this.Entity.MessageManager.SendBroadcast(MessageType.BossCollisionFinal, null);
                    this.Entity.MessageManager.SendBroadcast(MessageType.Event, "PreComplete");
                    this.desiredWiggleAmount = 0f;
                    return;
                }
                else {
                    this.Entity.MessageManager.SendBroadcast(MessageType.BossCollision, null);
                    this.isFrozen = true;
                    this.Entity.MessageManager.SendBroadcast(MessageType.PlayerFrozen, this.isFrozen);
                    // The target builds on the current wiggle value, not on the previous target,
                    // so a collision during easing adds 0.0045 to wherever the wiggle has reached.
                    this.desiredWiggleAmount = (Single)this.wiggleAmount.Value + 0.0045f;
                }
            }

            base.ReceiveMessage(type, data);
        }
    }
}
