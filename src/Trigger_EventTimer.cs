using System;
using System.Collections.Generic;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
   [TorqueXmlSchemaType(),
    TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false),
    TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false),
    TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false),
    TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]

    // this class implements ITickObject
    public class Trigger_EventTimer : Event_ListenerComponent, ITickObject
    {
        protected List<string> _listEvents = new List<string>();
        public List<string> CallEvents
        {
            get { return _listEvents; }
            set { _listEvents = value; }
        }

        protected float _eventDelay;
        public float TimeBetweenCallEvent
        {
            get { return _eventDelay; }
            set { _eventDelay = value; }
        }

        protected bool _wait;
        public bool StartTimerOnEventCall
        {
            get { return _wait; }
            set { _wait = value; }
        }

        // the _Ticker variable will tell us how long since our last time post
        private float _ticker;

        // This Event_DelegateResponse is going to set up the Event_Listener to call somthing at a later time,
        // When we start listening for events
        public static EventResponseDelegate TriggerEvent
        {
            get { return new EventResponseDelegate(OnTriggerEvent); }
        }

        /// <summary>
        /// Starts the timer of the Trigger_EventTimer that heard the event.
        /// </summary>
        public static void OnTriggerEvent(IEvent_ListenerComponent self)
        {
            // in this event we want to start our timer
            if (((self as Trigger_EventTimer).Owner as T2DSceneObject) != null)
            {
                (self as Trigger_EventTimer).StartTimer();
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Trigger_EventTimer tEvent = obj as Trigger_EventTimer;
            // The list is shared, not copied, so clones post the same events and see any change to
            // it.
            tEvent.CallEvents = this.CallEvents;

            tEvent.TimeBetweenCallEvent = this.TimeBetweenCallEvent;
            tEvent.StartTimerOnEventCall = this.StartTimerOnEventCall;

        }

        // this function adds the object to the process list
        public void StartTimer()
        {
            // Calling this again while already ticking adds the owner to the process list another
            // time, so a started timer stops listening for the event that starts it.
            Game.Instance.EventManager.UnregisterListener(this);
            ProcessList.Instance.AddTickCallback(Owner, this);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // scale the delay so that it is counted in ticks
            _eventDelay *= 45;

            // With the wait flag the ticking starts only once the listened-for events fire;
            // otherwise it starts at once.
            if (_wait)
            {
                Game.Instance.EventManager.RegisterListener(this);
                this.OnTriggered = TriggerEvent;
            }
            else
            {
                // this will set up the class to start calling the callback events
                ProcessList.Instance.AddTickCallback(Owner, this);
            }

            return true;
        }

        #region ITickObject Members

        // the Interplotate Tick doesn't need anything in it ever
        public void InterpolateTick(float k)
        {
        }

        // the Process Tick function needs to do all of the work
        public void ProcessTick(Move move, float dt)
        {
            // The counter grows by one per tick, not by dt, so the delay is measured in ticks;
            // this only matches seconds when the tick rate is steady.
            _ticker++;

            // Strictly greater, so a delay of 45 ticks posts on the 46th tick; with a zero delay
            // the events post on every tick.
            if (_ticker > _eventDelay)
            {
                foreach (string event_name in _listEvents)
                {
                    Game.Instance.EventManager.PostEvent(event_name);
                }

                // Reset after posting so the events repeat once per delay for as long as the
                // callback stays on the process list.
                _ticker = 0;
            }
        }

        #endregion

    }
}
