using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Materials;


namespace PlatformerStarter
{
    /// <summary>
    /// Object that listens to events and calls a delegate function to handle the triggered event.
    /// </summary>
    public class Event_ListenerComponent : TorqueComponent, IEvent_ListenerComponent
    {
        /// <summary>The Event_ListenerComponent listens to a series of events and each event belongs in this list.
        /// </summary>
        private List<string> _listEvents = new List<string>();
        public List<string> Events
        {
            get { return _listEvents; }
            set { _listEvents = value; }
        }
        // Event flags
        private bool _didTriggerOnLastDispatch = false;
        protected bool _triggerWhenAllEventsRaised = false;
        public bool TriggerWhenALLEventsRaised
        {
            get { return _triggerWhenAllEventsRaised; }
            set { _triggerWhenAllEventsRaised = value; }
        }

        //Event delegates
        protected EventResponseDelegate _onTriggered = null;
        public EventResponseDelegate OnTriggered
        {
            get { return _onTriggered; }
            set { _onTriggered = value; }
        }

        protected EventResponseDelegate _reTriggered = null;
        public EventResponseDelegate ReTriggered
        {
            get { return _reTriggered; }
            set { _reTriggered = value; }
        }

        protected EventResponseDelegate _unTriggered = null;
        public EventResponseDelegate UnTriggered
        {
            get { return _unTriggered; }
            set { _unTriggered = value; }
        }

        #region IEvent_ListenerComponent Members

        /// <summary>
        /// Decides the trigger state for one dispatch and fires one callback on each change. A
        /// state that goes from off to on calls OnTriggered, staying on calls ReTriggered, and
        /// going from on to off calls UnTriggered. For example, three dispatches that match, match,
        /// then miss call OnTriggered, then ReTriggered, then UnTriggered.
        /// </summary>
        public virtual void RespondToEvents(Queue<string> raisedEvents)
        {
            // Seeds the all-events mode with true, so an empty Events list counts as triggered
            // whenever any event at all is raised.
            bool triggered = _triggerWhenAllEventsRaised;
            // An empty queue always means untriggered, in both modes.
            if (raisedEvents.Count > 0)
            {
                if (_triggerWhenAllEventsRaised)
                { //if we are looking for all events to trigger, then assume none have, then look to see that all our event have been raised
                    foreach (string evt in _listEvents)
                    {
                        if (!raisedEvents.Contains(evt))
                        {//if one of our listening events is missing from the list of raised events the we have not triggered
                            triggered = false;
                            break;
                        }
                    }
                }
                else
                { //we are looking for at least 1 event to be triggered.  We are to have not triggered then look to see if if at least 1 event has been raised
                    foreach (string evt in _listEvents)
                    {
                        if (raisedEvents.Contains(evt))
                        {//if one of our listening events is in the list of raised events then we have triggered
                            triggered = true;
                            break;
                        }
                    }
                }
            }
            else
            {// if there are no current events raised, then we always are false
                triggered = false;
            }
            if (triggered)
            {
                if (_didTriggerOnLastDispatch)
                {
                    if (ReTriggered != null)
                    {
                        ReTriggered(this);
                    }

                }
                else
                {
                    if (OnTriggered != null)
                    {
                        OnTriggered(this);
                    }

                }
            }
            else
            {
                //If ontrigger was called the last dispatch and triggered is not called this dispatch, 
                // then we have become untriggered.
                if (_didTriggerOnLastDispatch)
                {
                    if (UnTriggered != null)
                    {
                        UnTriggered(this);
                    }
                }
            }
            // Saved after the callbacks run, so a callback that reads this state still sees the
            // previous dispatch.
            _didTriggerOnLastDispatch = triggered;
        }

        public string[] GetRespondingEvents()
        {
            return _listEvents.ToArray();
        }

        #endregion

        /// <summary>
        /// Events is shared by reference, not copied, so editing the list on a copy also changes
        /// the original.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Event_ListenerComponent c = obj as Event_ListenerComponent;
            c.Events = Events;
            c.TriggerWhenALLEventsRaised = TriggerWhenALLEventsRaised;
            c.OnTriggered = OnTriggered;
            c.ReTriggered = ReTriggered;
            c.UnTriggered = UnTriggered;
        }

        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            // Registration makes the event manager call RespondToEvents; _OnUnregister undoes it
            // so no callbacks reach a removed component.
            Game.Instance.EventManager.RegisterListener(this);
            return true;
        }

        protected override void _OnUnregister()
        {
            Game.Instance.EventManager.UnregisterListener(this);
            base._OnUnregister();
        }
    }
}
