/*
 * Decides whether a component is on, using comma-separated lists of event names read from its XML
 * element, and switches that state as named events arrive. The constructor fills the disabled and
 * enabled lists and sets the starting state. ProcessEvent then updates the state and raises
 * OnPolicyChanged only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ParticleManLibrary.Entities {
    public class ComponentPolicy {
        public delegate void OnPolicyChangedHandler(Object sender, EventArgs e);
        public event OnPolicyChangedHandler OnPolicyChanged;

        protected IList<String> disabled;
        protected IList<String> enabled;

        protected Boolean isEnabled;
        public Boolean IsEnabled {
            get { return this.isEnabled; }
            protected set { this.isEnabled = value; }
        }

        public Boolean IsDefault {
            get {
                // True only when neither list received any entries, meaning no DisabledOn or
                // EnabledOn attribute was found in either form.
                return (this.disabled.Count == 0 && this.enabled.Count == 0);
            }
        }

        public ComponentPolicy(XElement componentElement, String type) {
            this.IsEnabled = true;

            this.disabled = new List<String>();
            this.enabled = new List<String>();            

            // A type-prefixed attribute such as type + "DisabledOn" takes precedence over the
            // plain one, and the two are never merged.
            if (componentElement.Attribute(type + "DisabledOn") != null || componentElement.Attribute("DisabledOn") != null) {
                String[] strings;

                if (componentElement.Attribute(type + "DisabledOn") != null) {
                    strings = componentElement.Attribute(type + "DisabledOn").Value.Split(',');
                }
                else {
                    strings = componentElement.Attribute("DisabledOn").Value.Split(',');
                }

                // Entries are trimmed, so "Load, Pause" yields "Load" and "Pause".
                for (int i = 0; i < strings.Length; i++) this.disabled.Add(strings[i].Trim());
            }

            if (componentElement.Attribute(type + "EnabledOn") != null || componentElement.Attribute("EnabledOn") != null) {
                String[] strings;

                if (componentElement.Attribute(type + "EnabledOn") != null) {
                    strings = componentElement.Attribute(type + "EnabledOn").Value.Split(',');
                }
                else {
                    strings = componentElement.Attribute("EnabledOn").Value.Split(',');
                }

                for (int i = 0; i < strings.Length; i++) this.enabled.Add(strings[i].Trim());
            }

            // Only the first entry of each list sets the starting state. The enabled list is
            // applied last, so it overrides the disabled list. A non-empty enabled list whose
            // first entry is not "Load" starts the component disabled, even when no disabled list
            // exists.
            if (this.disabled.Count != 0) {
                this.IsEnabled = (disabled[0] == ("Load")) ? false : true;
            }
            if (this.enabled.Count != 0) {
                this.IsEnabled = (this.enabled[0] == ("Load")) ? true : false;
            }
        }

        public void ProcessEvent(string eventName) {
            Boolean wasEnabled = this.IsEnabled;

            // The enabled list is checked after the disabled one, so an event named in both lists
            // leaves the component enabled.
            if (this.disabled.Contains(eventName)) this.IsEnabled = false;
            if (this.enabled.Contains(eventName)) this.IsEnabled = true;

            if (wasEnabled != this.IsEnabled) this.PolicyChanged();
        }

        protected void PolicyChanged() {
            if (this.OnPolicyChanged != null) this.OnPolicyChanged(this, new EventArgs());
        }
    }
}
