using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core.Xml;

namespace PlatformerStarter
{
    /// <summary>
    /// Creates a singular trigger event each and every time it is entered
    /// </summary>
    [TorqueXmlSchemaType]
    public class Trigger_EventOnce : Trigger_EventComponent, ITickObject
    {
        private bool _isTriggered;
        private bool _isColliding;

        protected bool _kill;

        /// <summary>
        /// If true, will delete object after first trigger
        /// </summary>
        public bool KillAfterFirstTrigger
        {
            get { return _kill; }
            set { _kill = value; }
        }

        /// <summary>
        /// Copy properties from this object onto 'obj'.
        /// </summary>
        /// <param name="obj">The object to copy properties to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Trigger_EventOnce trig = obj as Trigger_EventOnce;
            trig.KillAfterFirstTrigger = this.KillAfterFirstTrigger;
        }

        /// <summary>
        /// Fires the trigger event once collided with
        /// </summary>
        /// <param name="ourObject"></param>
        /// <param name="theirObject"></param>
        /// <param name="info"></param>
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            // Only objects matching this trigger's own CollidesWith types count as entering.
            if (!theirObject.TestObjectType(ourObject.Collision.CollidesWith))
                return;

            // Set before the triggered check, so continued contact keeps the trigger latched.
            _isColliding = true;

            if (_isTriggered)
                return;

            // The base event fires only on an entry made while the trigger is not latched.
            base._onEnter(ourObject, theirObject, info);

            _isTriggered = true;

            if (_kill)
            {
                // The owner is deleted only after the event has fired.
                this.Owner.MarkForDelete = true;
            }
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
            // A latched trigger clears _isColliding on each tick. If no entry sets it again before
            // the next tick, the trigger is rearmed on that tick.
            if (_isTriggered && _isColliding)
            {
                _isColliding = false;
                return;
            }

            if (_isTriggered && !_isColliding)
            {
                _isColliding = false;
                _isTriggered = false;
                return;
            }
        }
    }
}
