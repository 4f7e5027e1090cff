/*
 * Counts the signals a listener receives. Each time the count reaches TriggerCount, it posts every
 * non-empty event name in PostedEvents through the game's event manager. The constructor wires
 * OnTriggered to the counter, and ResetCounterAfterTrigger decides whether counting starts over.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;


namespace PlatformerStarter
{
    /// <summary>
    /// An event listener that counts the number of signals it has received
    /// </summary>
    [TorqueXmlSchemaType]
    public class Event_CounterListener : Event_ListenerComponent
    {
        #region Protected Attributes

        private List<string> _listForwardedEvents = new List<string>();
        private int _count = 0;
        private int _triggerCount = 1;
        private bool _resetAfterTrigger = true;

        #endregion

        #region Public Properties

        /// <summary>
        /// Event names posted when the count is reached; empty entries are skipped.
        /// </summary>
        [TorqueCloneIgnore]
        public List<string> PostedEvents
        {
            get
            {
                return _listForwardedEvents;
            }
            set
            {
                _listForwardedEvents = value;
            }
        }

        /// <summary>
        /// When false, the count keeps growing past the target, and because IncrementCount tests
        /// equality, a TriggerCount of 3 posts on the third signal and never again.
        /// </summary>
        public bool ResetCounterAfterTrigger
        {
            get
            {
                return _resetAfterTrigger;
            }
            set
            {
                _resetAfterTrigger = value;
            }
        }

        /// <summary>
        /// Signals needed to fire; the count is incremented before the test, so values below 1 are
        /// never matched.
        /// </summary>
        public int TriggerCount
        {
            get
            {
                return _triggerCount;
            }
            set
            {
                _triggerCount = value;
            }
        }

        #endregion Properties

        #region Delegates

        [XmlIgnore]
        public EventResponseDelegate OnTriggered
        {
            get
            {
                return _onTriggered;
            }
            set
            {
                _onTriggered = value;
            }
        }

        [XmlIgnore]
        public EventResponseDelegate ReTriggered
        {
            get
            {
                return _reTriggered;
            }
            set
            {
                _reTriggered = value;
            }
        }

        [XmlIgnore]
        public EventResponseDelegate UnTriggered
        {
            get
            {
                return _unTriggered;
            }
            set
            {
                _unTriggered = value;
            }
        }

        #endregion Delegates

        #region Ctor

        public Event_CounterListener()
        {
            // Only OnTriggered is hooked here; ReTriggered and UnTriggered keep whatever is
            // assigned to them.
            OnTriggered = IncrementCount;
        }
        #endregion Ctor

        #region Protected Methods

        protected void IncrementCount(IEvent_ListenerComponent self)
        {
            _count++;
            // With TriggerCount 3 and reset on, the first and second signals only count, and the
            // third posts the events and sets the count back to 0.
            if (_count == _triggerCount)
            {
                if (_resetAfterTrigger)
                {
                    _count = 0;
                }

                foreach (string s in _listForwardedEvents)
                {
                    if (s.Length > 0)
                    {
                        Game.Instance.EventManager.PostEvent(s);
                    }
                }
            }
        }

        #endregion
    }
}
