/*
 * Drives an animated sprite's playback from events, using a list of control units that each
 * register as an event listener and as a tick object on the owner. A trigger only marks a request
 * as pending. The unit's ProcessTick then applies the chosen action: play once, loop, pause, or
 * flip direction. It does so once the sprite sits on its first or final frame, or at once if
 * waiting is turned off. Forward and Reverse work by reversing the sprite's frame list in place
 * and comparing it against a stored forward order, so repeating the same direction does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core.Xml;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
    /// <summary>
    /// The outer component only holds the units, gives copies their own unit objects, and
    /// initialises every unit against its owner when it registers.
    /// </summary>
    [TorqueXmlSchemaType()]
    public class Event_ControlAnimationListener : TorqueComponent
    {
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        public class ControlUnit : Event_ListenerComponent, ITickObject
        {
            /// <summary>
            /// Set from the owner in Init; ProcessTick does nothing while it is null.
            /// </summary>
            private T2DAnimatedSprite _sprite;
            
            public enum AnimationControls
            {
                PlayOnce,
                Loop,
                Stop,
                Forward,
                Reverse
            }

            protected AnimationControls _animationAction;
            public AnimationControls AnimationAction { get { return _animationAction; } set { _animationAction = value; } }
            
            /// <summary>
            /// When true, a pending action waits until playback is on frame 0 or FinalFrame; the
            /// schema default is true.
            /// </summary>
            protected bool _bFinishCurrentAnimationBeforeAction;
            [TorqueXmlSchemaType(DefaultValue = "1")]
            public bool FinishCurrentAnimationBeforeAction { get { return _bFinishCurrentAnimationBeforeAction; } set { _bFinishCurrentAnimationBeforeAction = value; } }

            /// <summary>
            /// Pending request set by OnControlAnimation and cleared by ProcessTick when applied,
            /// so several triggers before that collapse into a single action.
            /// </summary>
            private bool _bAct = false;

            public static EventResponseDelegate ControlAnimationEvent
            {
                get
                {
                    return OnControlAnimation;
                }
            }

            /// <summary>
            /// Only flags the request, so the sprite is changed on a later tick rather than during
            /// event dispatch.
            /// </summary>
            public static void OnControlAnimation(IEvent_ListenerComponent self)
            {
                ControlUnit pCU = self as ControlUnit;
                pCU._bAct = true;
            }


            /// <summary>
            /// Snapshots of the frame list in each direction; forwardFrames starts as the order the
            /// sprite's frames had at Init. CopyTo hands these same list instances to the copy.
            /// </summary>
            List<RectangleF> reverseFrames = new List<RectangleF>();
            List<RectangleF> forwardFrames = new List<RectangleF>();

            public virtual void ProcessTick(Move move, float elapsed)
            {
                if (_sprite == null)
                    return;



                if (_bAct)
                {

                    // With FinalFrame 9 and waiting on, a trigger arriving on frame 4 stays
                    // pending until a tick reads CurrentFrame as 0 or 9.
                    if (_sprite.CurrentFrame == 0 || _sprite.CurrentFrame == _sprite.FinalFrame || !FinishCurrentAnimationBeforeAction)
                    {
                        // Cleared before acting, so each pending request runs SetAnimationState
                        // once.
                        _bAct = false;
                        SetAnimationState();
                    }
                }
            }
            public virtual void InterpolateTick(float k)
            {
            }

            public void Init(TorqueObject owner)
            {
                _sprite = owner as T2DAnimatedSprite;
                Game.Instance.EventManager.RegisterListener(this);
                // The tick callback is what lets ProcessTick poll for the pending flag.
                ProcessList.Instance.AddTickCallback(owner, this);

                OnTriggered = ControlAnimationEvent;

                // Forward and Reverse tell the direction the sprite plays in from this order.
                forwardFrames = new List<RectangleF>(_sprite.AnimationData.AnimationFramesList);
                
                // A play-on-load sprite is held still on frame 0 with cycling off until a unit
                // acts; being on frame 0 also lets the first triggered action run without waiting.
                if (_sprite.PlayOnLoad)
                {
                    _sprite.SetAnimationFrame(0);
                    _sprite.AnimationData.AnimationCycle = false;
                    _sprite.PauseAnimation();
                }
            }

            private void SetAnimationState()
            {

                // Read before any change so each case can resume from, or mirror, the frame the
                // sprite was showing.
                uint frame = System.Convert.ToUInt32(_sprite.CurrentFrame);

                switch (AnimationAction)
                {
                    case AnimationControls.PlayOnce:
                        _sprite.AnimationData.AnimationCycle = false;
                        _sprite.PlayAnimation();

                        // Playing once from the last frame restarts from the start: with
                        // FinalFrame 7 and frame 7 playback begins at 0, while from frame 3 it
                        // carries on from 3.
                        if (frame == _sprite.FinalFrame)
                            frame = 0;

                        _sprite.SetAnimationFrame(frame);
                        break;
                    case AnimationControls.Loop:
                        _sprite.AnimationData.AnimationCycle = true;
                        _sprite.PlayAnimation();

                        _sprite.SetAnimationFrame(frame);
                        break;
                    // Only pauses; the cycle setting and current frame are left as they were.
                    case AnimationControls.Stop:
                        _sprite.PauseAnimation();
                        break;
                    case AnimationControls.Forward:
                        // The sprite's frame list is reversed in place, so mapping the current
                        // frame to FinalFrame - frame keeps the same image showing; with
                        // FinalFrame 9 and frame 3 playback resumes at 6. Only frames that are
                        // not in forward order are turned back.
                        if (!_sprite.AnimationData.AnimationFramesList.SequenceEqual(forwardFrames))
                        {
                            // reverseFrames takes the current (reversed) order and forwardFrames
                            // its reverse, which is what the sprite's list becomes after the flip
                            // below.
                            forwardFrames.Clear();
                            reverseFrames.Clear();
                            reverseFrames.AddRange(_sprite.AnimationData.AnimationFramesList);
                            forwardFrames.AddRange(reverseFrames);
                            forwardFrames.Reverse();

                            // This reverses the sprite's own list, which then matches forwardFrames.
                            _sprite.AnimationData.AnimationFramesList.Reverse();
                            _sprite.PlayAnimation();
                            _sprite.SetAnimationFrame(System.Convert.ToUInt32(_sprite.FinalFrame) - frame);
                        }
                        break;
                    case AnimationControls.Reverse:
                        // Only frames in forward order are reversed.
                        if (_sprite.AnimationData.AnimationFramesList.SequenceEqual(forwardFrames))
                        {
                            // Afterwards forwardFrames holds the pre-flip order and the sprite its
                            // reverse, so a later Forward finds them unequal and flips back, while
                            // a second Reverse is a no-op.
                            forwardFrames.Clear();
                            reverseFrames.Clear();
                            forwardFrames.AddRange(_sprite.AnimationData.AnimationFramesList);
                            reverseFrames.AddRange(forwardFrames);
                            reverseFrames.Reverse();
                            _sprite.AnimationData.AnimationFramesList.Reverse();
                            _sprite.PlayAnimation();
                            _sprite.SetAnimationFrame(System.Convert.ToUInt32(_sprite.FinalFrame) - frame);
                        }
                        break;
                }
            }

            /// <summary>
            /// Copies the settings and pending flag and shares the sprite and frame lists; the copy
            /// is hooked to events and ticks only when Init runs on it.
            /// </summary>
            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);

                ControlUnit unit = obj as ControlUnit;
                unit.AnimationAction = AnimationAction;
                unit.FinishCurrentAnimationBeforeAction = FinishCurrentAnimationBeforeAction;
                unit.reverseFrames = reverseFrames;
                unit.forwardFrames = forwardFrames;
                unit._bAct = _bAct;
                unit._sprite = _sprite;
            }
        }

        /// <summary>
        /// CopyTo gives the copy a copy of each unit, so each copy drives its own sprite.
        /// </summary>
        protected List<ControlUnit> _controlUnits = new List<ControlUnit> ();
        public List<ControlUnit> ControlUnits { get { return _controlUnits; } set { _controlUnits = value; } }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Event_ControlAnimationListener listener = obj as Event_ControlAnimationListener;
            // A fresh list of new units, so the copy never shares unit objects with this
            // component.
            listener.ControlUnits = new List<ControlUnit>();
            foreach (ControlUnit controlUnit in ControlUnits)
            {
                ControlUnit copy = new ControlUnit();
                controlUnit.CopyTo(copy);
                listener.ControlUnits.Add(copy);
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {

            // Every unit is initialised against the owner before the base registration runs.
            for (int i = 0; i < ControlUnits.Count; i++)
            {
                ControlUnits[i].Init(owner);
            }
            return base._OnRegister(owner);
        }

        protected override void _OnUnregister()
        {
            // Each unit registered itself in Init, so each one leaves the event manager here.
            foreach (ControlUnit unit in ControlUnits)
            {
                Game.Instance.EventManager.UnregisterListener(unit);
            }
            base._OnUnregister();
        }
    }
}
