using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core.Xml;

namespace PlatformerStarter
{
    /// <summary>
    /// Creates a singular trigger event each and every time the object is entered
    /// Will wait set time after the collision object exits before allowing retrigger.
    /// </summary>
    [TorqueXmlSchemaType]
    public class Trigger_EventMultiple : Trigger_EventComponent, ITickObject
    {
        private bool _isTriggered;
        private bool _isColliding;
        private float _ticker;

        protected float _retriggerTime;

        /// <summary>
        /// Amount of time to wait after leaving trigger before retriggering is allowed
        /// </summary>
        public float RetriggerTime
        {
            get { return _retriggerTime; }
            set { _retriggerTime = value; }
        }

        /// <summary>
        /// Copy properties from this object onto 'obj'.
        /// </summary>
        /// <param name="obj">The object to copy properties to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Trigger_EventMultiple trig = obj as Trigger_EventMultiple;
            trig.RetriggerTime = this.RetriggerTime;
        }

        /// <summary>
        /// Fires the trigger event once collided with
        /// </summary>
        /// <param name="ourObject"></param>
        /// <param name="theirObject"></param>
        /// <param name="info"></param>
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            // There is no type filter here, unlike Trigger_EventOnce; every entry counts as
            // contact.
            _isColliding = true;

            if (_isTriggered)
                return;

            base._onEnter(ourObject, theirObject, info);

            // A _ticker of 1 starts the count; 0 means the count is idle.
            _ticker = 1;
            _isTriggered = true;
        }

        /// <summary>
        ///  Called when the object is added to a scene.
        /// </summary>
        /// <param name="owner"></param>
        /// <returns></returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            ProcessList.Instance.AddTickCallback(this.Owner, this);
            return base._OnRegister(owner);
        }

        /// <summary>
        /// Stubbed from ITickObject interface
        /// </summary>
        /// <param name="k"></param>
        public void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// Stubbed from ITickObject interface, tick update here
        /// </summary>
        /// <param name="move"></param>
        /// <param name="dt"></param>
        public void ProcessTick(Move move, float dt)
        {
            // Idle until an entry that fired the event has started the count.
            if (_ticker == 0)
                return;

            _ticker++;

            // Counted in ticks against RetriggerTime × 100. With 0.5, the limit is 50; starting
            // from 1, it is reached after 49 ticks. A RetriggerTime of 0 or less reaches it on the
            // first tick.
            if (_ticker >= _retriggerTime * 100)
            {
                // A contact recorded during the count means the object is still inside: the
                // count starts over. Rearming happens only once a whole count passes without one.
                if (_isColliding)
                {
                    _isColliding = false;
                    _ticker = 1;
                    return;
                }

                _isTriggered = false;
                _ticker = 0;
            }
        }
    }
}
