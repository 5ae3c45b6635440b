/*
 * Abstract base for entity components. Each component registers itself with its entity, reads
 * Update and Draw policies and a pause mode from its XML element, and gates its per-frame work on
 * both. Update and Draw call the virtual OnUpdate or OnDraw only when the component is active for
 * the current pause state and the matching policy is enabled. Whenever either policy changes,
 * SetEnabled receives whether at least one policy is enabled.
 */
using System;
using System.Xml.Linq;

namespace ParticleManLibrary
{
    namespace Entities
    {
        public abstract class Component
        {
            protected enum PauseMode
            {
                ActiveWhilePaused,
                ActiveWhileNotPaused,
                Always,
            }

            protected Component.PauseMode pauseMode;
            /// <summary>
            /// Recomputed by ConfigureActiveViaPause during construction and on every Pause call;
            /// Update and Draw return early while it is false.
            /// </summary>
            protected bool isActiveViaPause;

            protected ComponentPolicy updatePolicy;
            protected ComponentPolicy drawPolicy;

            Entity entity;
            public Entity Entity
            {
                get { return entity; }
                protected set { entity = value; }
            }

            protected bool IsEnabled
            {
                get { return updatePolicy.IsEnabled || drawPolicy.IsEnabled; }
            }

            protected Component(Entity entity, XElement componentElement)
            {
                this.Entity = entity;
                // The component adds itself to its entity's list during construction, so callers
                // do not add it.
                this.Entity.Components.Add(this);

                updatePolicy = new ComponentPolicy(componentElement, "Update");
                updatePolicy.OnPolicyChanged += OnPolicyChanged;
                drawPolicy = new ComponentPolicy(componentElement, "Draw");
                drawPolicy.OnPolicyChanged += OnPolicyChanged;
                // Only components with a non-default policy apply their initial enabled state and
                // listen for Event broadcasts. SetEnabled is virtual and runs here, before any
                // derived constructor body has run.
                if (!updatePolicy.IsDefault || !drawPolicy.IsDefault)
                {
                    SetEnabled(IsEnabled);
                    this.Entity.MessageManager.AddBroadcastListener(MessageType.Event, this);
                }

                // The name is parsed case-insensitively, and an unknown name throws. Without the
                // attribute, the mode is ActiveWhileNotPaused, and the initial state assumes the
                // game is not paused.
                pauseMode = componentElement.Attribute("PauseMode") != null ? (Component.PauseMode)Enum.Parse(typeof(Component.PauseMode), componentElement.Attribute("PauseMode").Value, true) : Component.PauseMode.ActiveWhileNotPaused;
                ConfigureActiveViaPause(false);
            }

            public virtual void Initialize()
            {
            }

            public virtual void PostInitialize()
            {
            }

            public virtual void SetEnabled(bool isEnabled)
            {
            }

            protected virtual void OnUpdate(SimpleGameTime gameTime)
            {
            }

            public void Update(SimpleGameTime gameTime)
            {
                if (!isActiveViaPause) return;

                if (updatePolicy.IsEnabled)
                    OnUpdate(gameTime);
            }

            protected virtual void OnDraw(SimpleGameTime gameTime)
            {
            }

            public void Draw(SimpleGameTime gameTime)
            {
                if (!isActiveViaPause) return;

                if (drawPolicy.IsEnabled)
                    OnDraw(gameTime);
            }

            public virtual void Pause(bool isPaused)
            {
                ConfigureActiveViaPause(isPaused);
            }

            public virtual void ReceiveMessage(MessageType type, object data)
            {
            }

            public virtual void ReceiveBroadcast(MessageType type, object data)
            {
                if (type == MessageType.Event)
                {
                    // The event's text is passed to both policies; overrides must call this base
                    // method to keep event-driven enabling.
                    updatePolicy.ProcessEvent(data.ToString());
                    drawPolicy.ProcessEvent(data.ToString());
                }
            }

            /// <summary>
            /// ActiveWhilePaused is active only while paused, ActiveWhileNotPaused only while not
            /// paused, and Always in both states.
            /// </summary>
            protected void ConfigureActiveViaPause(bool isPaused)
            {
                if (isPaused && pauseMode == Component.PauseMode.ActiveWhilePaused)
                    isActiveViaPause = true;
                else if (!isPaused && pauseMode == Component.PauseMode.ActiveWhileNotPaused)
                    isActiveViaPause = true;
                else if (pauseMode == Component.PauseMode.Always)
                    isActiveViaPause = true;
                else
                    isActiveViaPause = false;
            }

            /// <summary>
            /// Both policies share this handler, so any change re-evaluates the combined enabled
            /// state.
            /// </summary>
            protected void OnPolicyChanged(object sender, EventArgs e)
            {
                SetEnabled(IsEnabled);
            }
        }
    }
}
