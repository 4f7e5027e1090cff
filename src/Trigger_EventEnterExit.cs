using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using System.Collections.Generic;
using System;

namespace PlatformerStarter
{
    // hides the base trigger's schema fields from the editor
    [TorqueXmlSchemaType(), 
    TorqueXmlSchemaField(Name = "CallEvents", ExportField = false), 
    TorqueXmlSchemaField(Name = "CallEventIsPermanent", ExportField = false), 
    TorqueXmlSchemaField(Name = "OnTriggerKillPermanentEvents", ExportField = false)]

    // the reason we are adding in the ITickObject is because we want to override it's ProcessTick
    public class Trigger_EventEnterExit : Trigger_EventComponent, ITickObject
    {
        bool _isTriggered = false;
        bool _isColliding = false;

        // these should be the same as Trigger_EventComponent
        protected List<string> _listExitEvents = new List<string>();

        // and then to the rest of the variables
        protected bool _killPermanentExitEvents = false;
        protected bool _postPermanentExitEvents = false;

        protected bool _kill = false;
        protected bool _killExit = false;

        // and now to the accessors
        public TriggerType Type
        {
            get { return _triggerType; }
            set { _triggerType = value; }
        }

        public TorqueObjectType TriggerWith
        {
            get { return _triggerWith; }
            set { _triggerWith = value; }
        }

        public List<string> EnterCallEvents
        {
            get { return _listEvents; }
            set { _listEvents = value; }
        }

        public bool KillAfterFirstEnter
        {
            get { return _kill; }
            set { _kill = value; }
        }

        public bool EnterCallEventIsPermanent
        {
            get { return _postPermanentEvents; }
            set { _postPermanentEvents = value; }
        }

        public bool OnEnterKillPermanentEvents
        {
            get { return _killPermanentEvents; }
            set { _killPermanentEvents = value; }
        }

        public List<string> ExitCallEvents
        {
            get { return _listExitEvents; }
            set { _listExitEvents = value; }
        }

        public bool KillAfterFirstExit
        {
            get { return _killExit; }
            set { _killExit = value; }
        }

        public bool ExitCallEventIsPermanent
        {
            get { return _postPermanentExitEvents; }
            set { _postPermanentExitEvents = value; }
        }

        public bool OnExitKillPermanentEvents
        {
            get { return _killPermanentExitEvents; }
            set { _killPermanentExitEvents = value; }
        }

        // this is the ticker's interpolate tick which does nothing
        public void InterpolateTick(float k)
        { }

        // this is the bulk of our work done in the ticker
        public void ProcessTick(Move move, float dt)
        {
            // Entry sets the colliding flag and each tick clears it, so a tick with no fresh entry
            // in between counts as an exit.
            if (_isTriggered && _isColliding)
            {
                _isColliding = false;
            }
            else if (_isTriggered && !_isColliding)
            {
                // The exit fires one tick after overlap stops being reported, and only after a
                // real entry has set the triggered flag.
                _onExit();
            }
        }

        // and this copies all of our data into the objects
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Trigger_EventEnterExit trigger = obj as Trigger_EventEnterExit;
            trigger.Type = this.Type;
            trigger.TriggerWith = this.TriggerWith;
            trigger.EnterCallEvents = this.EnterCallEvents;
            trigger.KillAfterFirstEnter = this.KillAfterFirstEnter;

            // Repeats the assignment of EnterCallEvents made above.
            trigger.EnterCallEvents = this.EnterCallEvents;
            trigger.EnterCallEventIsPermanent = this.EnterCallEventIsPermanent;
            trigger.OnEnterKillPermanentEvents = this.OnEnterKillPermanentEvents;
            trigger.KillAfterFirstExit = this.KillAfterFirstExit;
            trigger.ExitCallEvents = this.ExitCallEvents;
            trigger.ExitCallEventIsPermanent = this.ExitCallEventIsPermanent;
            trigger.OnExitKillPermanentEvents = this.OnExitKillPermanentEvents;
        }

        // overrides the Trigger_EventComponents _onEnter function
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            // this should check to see if the trigger type is selected
            if (_triggerType == TriggerType.SelectedOnly && !theirObject.TestObjectType(_triggerWith))
            {
                return;
            }

            // enter and exit are handled in two separate functions
            // so that we have better control over our functionality
            _isColliding = true;

            // While triggered, repeat entries only refresh the colliding flag; the enter events
            // post once for each stay.
            if (_isTriggered == true)
            {
                return;
            }

            base._onEnter(ourObject, theirObject, info);

            _isTriggered = true;

            // In our components, we didn't need to check until the end, because
            // our triggers weren't set to enter/exit this is the opposite.  Since
            // we want to re-enabled ourselves, we will kill ourself at the end, but
            // the on exit, so it wont count this _onEnter again.
            if (_kill == true)
            {
                // With the kill flag on, the owner is marked for deletion straight after the first
                // entry, so the exit events may never run.
                Owner.MarkForDelete = true;
            }
        }

        // this should do what Event_TriggerComponent's _onEnter did
        protected virtual void _onExit()
        {
            _isColliding = false;
            // Cleared before the event list is checked, so the trigger rearms even when there are
            // no exit events.
            _isTriggered = false;

            if (_listExitEvents.Count == 0)
            {
                return;
            }

            foreach (string eventName in _listExitEvents)
            {
                // Empty names are skipped; a null entry would throw here.
                if (eventName.Length <= 0)
                    continue;

                // The kill flag takes precedence, so with it on these events are only killed and
                // never posted.
                if (_killPermanentExitEvents)
                {
                    Game.Instance.EventManager.KillPermanentEvent(eventName);
                }
                else
                {
                    Game.Instance.EventManager.PostEvent(eventName,
                                                            _postPermanentExitEvents);
                } // end else
            } // end for each

            // let's close things up here
            if (_killExit == true)
            {
                Owner.MarkForDelete = true;
            }
        }

        // this simply allows our process lisy to call our ticker
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Registered before the base call, so the tick callback is in place even when the base
            // registration fails.
            ProcessList.Instance.AddTickCallback(Owner, this);

            return base._OnRegister(owner);
        }
    } // end class
} // end nspace
