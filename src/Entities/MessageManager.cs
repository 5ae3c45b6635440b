using System;
using System.Collections.Generic;
using System.Linq;

namespace ParticleManLibrary.Entities
{
    /// <summary>
    /// A broadcast held back while the manager is locked, to be replayed at Unlock.
    /// </summary>
    public class MessageManagerBroadcast
    {
        #region Fields
        private MessageType type;
        private Object data;

        #endregion Fields

        #region Properties
        public MessageType Type
        {
            set { type = value; }
            get { return type; }
        }

        public Object Data
        {
            set { data = value; }
            get { return data; }
        }

        #endregion Properties

    }

    /// <summary>
    /// Routes messages to components of the sender's entity and broadcasts to every listener. It
    /// can queue both while locked and drop both while cancelled.
    /// </summary>
    public class MessageManager
    {
        #region Fields
        protected IDictionary<MessageType, IList<Component>> messageListeners;
        protected IDictionary<MessageType, IList<Component>> broadcastListeners;

        //pending is used for when a component gets a message and sends one back
        //but has to go through the whole list first
        //so we keep a whole update list of pending messages just ot be safe
        //the lock bool is used to control when we lock or not
        protected IList<MessageManagerMessage> pendingMessages;
        protected IList<MessageManagerBroadcast> pendingBroadcasts;
        protected bool isLocked;
        protected bool isCancelled;

        #endregion Fields

        #region Constructors
        public MessageManager()
        {
            //basically just create a list for each message and broadcast type
            messageListeners = new Dictionary<MessageType, IList<Component>>();
            broadcastListeners = new Dictionary<MessageType, IList<Component>>();
            // A list is created for every MessageType up front, so Add and Send never meet a
            // missing key.
            foreach (MessageType t in MessageTypes.GetAllValues())
            {
                messageListeners[t] = new List<Component>();
                broadcastListeners[t] = new List<Component>();
            }

            //not locked by default
            isLocked = false;
            pendingMessages = new List<MessageManagerMessage>();
            pendingBroadcasts = new List<MessageManagerBroadcast>();

            //not cancelled by defaault
            isCancelled = false;
        }

        #endregion Constructors

        #region Methods
        //called by components when they want to send a message
        public void SendMessage(MessageType type, Object data, Component sender)
        {
            //if all communication was canceled
            //no point in even continuing
            if (isCancelled)
            {
                return;
            }

            //if locked just store and exit
            //for a later release
            if (isLocked)
            {
                // Queued in order and replayed at Unlock, not delivered now.
                pendingMessages.Add(new MessageManagerMessage
                {
                    Type = type,
                    Data = data,
                    Sender = sender
                });
                return;
            }

            //otherwise, faster just to go against the dictionary
            //if we're not locked
            //we do need them have the same entity though, so you can't mess with other guys
            //there's a try catch here to catch concurrent modification errors
            try
            {
                // Only components of the sender's entity receive the message, so sender must not
                // be null.
                foreach (Component c in messageListeners[type])
                {
                    if (c.Entity == sender.Entity)
                    {
                        c.ReceiveMessage(type, data);
                    }
                }
            }
            catch (InvalidOperationException) { }
        }

        //broadcasts are the same as messages, except sent to everyone
        public void SendBroadcast(MessageType type, Object data)
        {
            //if all communication was cancelled
            //no point in going any further
            if (isCancelled)
            {
                return;
            }

            //lock
            if (isLocked)
            {
                pendingBroadcasts.Add(new MessageManagerBroadcast
                {
                    Type = type,
                    Data = data
                });
                return;
            }

            //otherwise send right away like the messages
            //catching the concurrent modification errors again
            try
            {
                // Every registered listener receives the broadcast, whatever its entity.
                foreach (Component c in broadcastListeners[type])
                {
                    c.ReceiveBroadcast(type, data);
                }
            }
            catch (InvalidOperationException) { }
        }

        //self explanatory code
        public void AddMessageListener(MessageType type, Component listener)
        {
            // There is no duplicate check, so a component registered twice receives everything
            // twice.
            messageListeners[type].Add(listener);
        }

        //self explanatory code
        public void AddBroadcastListener(MessageType type, Component listener)
        {
            broadcastListeners[type].Add(listener);
        }

        //this function is used to reset the message manager
        //for new levels
        //it re-enables communication
        //and only keeps the listeners whose entities are still among the new entities
        public void Initialize(IList<Entity> newEntities)
        {
            //all communication is no longer canceled
            isCancelled = false;

            //go through each message type
            foreach (MessageType t in messageListeners.Keys)
            {
                //since we can't modify the lists we're going through
                //we need to copy whatever's ok
                var newlist = new List<Component>();
                foreach (Component c in messageListeners[t])
                {
                    //let's see how many entities in the new entities matches the IDs we still currently have
                    //if we have at least one we weill want to keep it
                    //otherwise it can go away
                    if ((from x in newEntities where (x.PersistentId == c.Entity.PersistentId) select x).Count() > 0)
                    {
                        newlist.Add(c);
                    }
                }
                //now that we got our list, time to actually edit the message listeners list
                //remove everything
                messageListeners[t].Clear();
                //and re-add the ones we're keeping from the new list
                foreach (Component c2 in newlist)
                {
                    messageListeners[t].Add(c2);
                }

                //exact same thing as for the message listeners is done for the broadcast listeners
                newlist = new List<Component>();
                foreach (Component c in broadcastListeners[t])
                {
                    if ((from x in newEntities where (x.PersistentId == c.Entity.PersistentId) select x).Count() > 0)
                    {
                        newlist.Add(c);
                    }
                }
                broadcastListeners[t].Clear();
                foreach (Component c2 in newlist)
                {
                    broadcastListeners[t].Add(c2);
                }
            }
        }

        //lock/unlock code
        public void Lock()
        {
            // Any queue left from an earlier Lock without an Unlock is discarded here.
            isLocked = true;
            pendingMessages = new List<MessageManagerMessage>();
            pendingBroadcasts = new List<MessageManagerBroadcast>();
        }
        public void Unlock()
        {
            // Unlocked before replaying, so the replayed sends deliver immediately. All queued
            // messages go before all queued broadcasts, whatever order they were sent in.
            isLocked = false;
            foreach (MessageManagerMessage m in pendingMessages)
            {
                SendMessage(m.Type, m.Data, m.Sender);
            }
            foreach (MessageManagerBroadcast b in pendingBroadcasts)
            {
                SendBroadcast(b.Type, b.Data);
            }
        }

        //when you cancel all communications
        public void Cancel()
        {
            // Everything is dropped until Initialize runs again, including anything replayed by a
            // later Unlock.
            isCancelled = true;
        }

        #endregion Methods
    }
}
