using System;
using System.Collections.Generic;

namespace PlatformerStarter
{
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using GarageGames.Torque.Core;

    /// <summary>
    /// Tells the engine that you are passing through a trigger that is designed to teleport you or redirect your flow towards a specific location.
    /// This is mostly intended for pipes, but may have other uses that I haven't explored yet.
    /// </summary>
    [TorqueXmlSchemaType]
    public class TeleportComponent : DirectionalTriggerComponent, ITickObject
    {
        /// <summary>
        /// Which object will this object send the actor too?
        /// </summary>
        private T2DSceneObject _teleportToObject = new T2DSceneObject();

        /// <summary>
        /// Event that will be called if our teleport requirements are met.  Most commonly used to play a teleport sound effect.
        /// </summary>
        private List<string> _eventName = new List<string>(1);

        /// <summary>
        /// How much time must pass before we can teleport again?  Use to avoid infinite loops of teleporting us right back and forth. Time is measured in frames.
        /// </summary>
        protected float _teleportTimer = 0;

        /// <summary>
        /// Equivalent to _teleportTimer, but this one is settable instead of being a tick count.
        /// </summary>
        protected float _teleportDelay = 0;  // Multiplied by 30 to nicely simulate seconds.

        /// <summary>
        /// The component starts waiting, so nothing teleports until the delay has counted up.
        /// </summary>
        protected bool _teleportWait = true;
        protected bool _isTriggered = false;
        protected bool _isColliding = false;
        protected bool _teleportLast = false;

        public T2DSceneObject TeleportToSceneObject
        {
            get { return _teleportToObject; }
            set { _teleportToObject = value; }
        }

        /// <summary>
        /// Same as _teleportDelay, but multiplied by 30 in _OnRegister to help with game pacing.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "1")]
        public float TeleportDelay
        {
            get { return _teleportDelay; }
            set { _teleportDelay = value; }
        }

        public List<String> CallEventOnTeleport
        {
            get { return _eventName; }
            set { _eventName = value; }
        }
        public void InterpolateTick(float k)
        {
        }

        /// <summary>
        /// Object must be processing each tick to handle waiting some frames before teleporting again, as well as being triggered and moving away from the object before being triggered again.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            // This exists to teleport actors back and forth without creating an infinite loop.
            if (!_teleportLast)
            {
                // The timer counts one per tick until it passes _teleportDelay; for example, a
                // delay of 1 scaled to 30 ends the wait after about 30 ticks. Destination pads
                // skip this while _teleportLast is set.
                if (_teleportWait && _teleportDelay > _teleportTimer)
                    _teleportTimer++;
                else
                    _teleportWait = false;
            }

            // Only way to reset the trigger to repeat is to leave it.
            if (_isTriggered && _isColliding)
            {
                // _onEnter sets this again on each tick while the actor overlaps, so it stays true
                // only while contact continues.
                _isColliding = false;
                return;
            }
            else if (_isTriggered && !_isColliding)
            {
                // Once the actor has left, the pad resets to a waiting state and stops ticking
                // until it is entered again.
                _teleportTimer = 0;
                _isTriggered = false;
                _teleportWait = true;
                _teleportLast = false;

                ProcessList.Instance.RemoveObject(Owner);
            }
        }

        protected void _teleport(ActorComponent actor)
        {
            if (_teleportWait || _teleportLast)
                return;

            // First teleport event, process event.
            if (_eventName.Count != 0)
                Game.Instance.EventManager.PostEvent(_eventName[0]);

            // Process teleport
            if (_teleportToObject.Components.FindComponent<TeleportComponent>() != null)
            {
                // The destination is marked as just used, so an actor arriving on it is not sent
                // straight back.
                TeleportComponent teleporter = _teleportToObject.Components.FindComponent<TeleportComponent>();
                
                teleporter._isTriggered = true;
                teleporter._isColliding = true;
                teleporter._teleportWait = true;
                teleporter._teleportLast = true;

                ProcessList.Instance.AddTickCallback(teleporter.Owner, teleporter);
            }

            // The actor keeps its rotation and lands at the destination's position.
            actor.Actor.WarpToPosition(_teleportToObject.Position, actor.Actor.Rotation);
            
            _teleportWait = true;

            
        }

        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            _isColliding = true;
            ActorComponent actor = theirObject.Components.FindComponent<ActorComponent>();

            if (actor == null)
                return;

            if (!_teleportWait)
            {
                this._teleport(actor);
                return;
            }
            else if(_teleportWait && !_teleportLast)
            {
                Vector2 vel = actor.Actor.Physics.Velocity;
                // While the wait is active, the actor's velocity is cut to 65% on entry to slow it
                // down.
                actor.Actor.Physics.Velocity = vel * 0.65f;
            }

            // Setup tick processing in case nobody else does.  Commencing teleport stuff.
            if (!_isTriggered && !_teleportLast)
            {
                _isTriggered = true;
                ProcessList.Instance.AddTickCallback(Owner, this);
            }
        }

        // This is called when the datablock is registered with the engine. Anything that needs to be done one time up front should be done here.
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            SceneObject.SetObjectType(PlatformerData.PlayerTriggerObjectType, true);
            // The delay is given in seconds and turned into a tick count; this assumes about 30
            // ticks per second.
            _teleportDelay *= 30;
            // The base registration runs a second time here.
            return base._OnRegister(owner);
        }
    }
}
