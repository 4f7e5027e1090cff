/*
 * Posts or kills named events through Game.Instance.EventManager when an object enters the owner's
 * scene object. _OnRegister must succeed first. It needs a T2DSceneObject owner with a collision
 * component, and it marks that object with the trigger object type chosen by Type; for
 * SelectedOnly it also widens what the object collides with. Each entry then runs _onEnter, which
 * walks CallEvents in list order. Type and TriggerWith are read only at registration, so changing
 * them afterwards does not retag the object.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    /// <summary>
    /// A trigger that posts its events (or kills permanent ones) when an actor of its type enters it.
    /// The base of the event triggers and pickups.
    /// </summary>
    [TorqueXmlSchemaType]
    public class Trigger_EventComponent : DirectionalTriggerComponent
    {
        /// <summary>
        /// Who sets the trigger off.
        /// </summary>
        public enum TriggerType
        {
            Player,
            Enemy,
            AllActors,
            SelectedOnly
        }

        protected TriggerType _triggerType;
        protected TorqueObjectType _triggerWith;
        protected List<string> _listEvents = new List<string>();
        protected bool _postPermanentEvents = false;
        protected bool _killPermanentEvents = false;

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

        public List<string> CallEvents
        {
            get { return _listEvents; }
            set { _listEvents = value; }
        }

        public bool CallEventIsPermanent
        {
            get { return _postPermanentEvents; }
            set { _postPermanentEvents = value; }
        }

        public bool OnTriggerKillPermanentEvents
        {
            get { return _killPermanentEvents; }
            set { _killPermanentEvents = value; }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // obj must be a Trigger_EventComponent or a subclass of it; for any other type the
            // cast gives null and the first assignment below throws.
            Trigger_EventComponent trigger = obj as Trigger_EventComponent;
            trigger.Type = this.Type;
            trigger.TriggerWith = this.TriggerWith;
            // The list is shared, not copied, so both components then hold the same List and
            // editing the events of one changes the other.
            trigger.CallEvents = this.CallEvents;
            trigger.CallEventIsPermanent = this.CallEventIsPermanent;
            trigger.OnTriggerKillPermanentEvents = this.OnTriggerKillPermanentEvents;
        }

        /// <summary>
        /// Posts each event of the list, or kills it when OnTriggerKillPermanentEvents is set.
        /// </summary>
        protected override void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
            foreach (string eventName in _listEvents)
            {
                // Empty names are skipped, but a null entry would throw here, so the list must
                // hold only strings.
                if (eventName.Length <= 0)
                    continue;

                // Killing takes precedence: while OnTriggerKillPermanentEvents is set,
                // CallEventIsPermanent has no effect.
                if (_killPermanentEvents)
                {
                    Game.Instance.EventManager.KillPermanentEvent(eventName);
                }
                else
                {
                    Game.Instance.EventManager.PostEvent(eventName, _postPermanentEvents);
                }
            }
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
                return false;

            SceneObject = owner as T2DSceneObject;
            // Both checks come before the switch below, which writes to SceneObject and to its
            // Collision, so neither may be null there.
            if (SceneObject == null || SceneObject.Collision == null)
            {
                DevConsole.Error("Trigger_EventComponent requires a T2DSceneObject with a T2DCollisionComponent.");
                return false;
            }

            switch (_triggerType)
            {
                case TriggerType.Player:
                    SceneObject.SetObjectType(PlatformerData.PlayerTriggerObjectType, true);
                    break;
                case TriggerType.Enemy:
                    SceneObject.SetObjectType(PlatformerData.EnemyTriggerObjectType, true);
                    break;
                case TriggerType.AllActors:
                    SceneObject.SetObjectType(PlatformerData.ActorTriggerObjectType, true);
                    break;
                // SelectedOnly uses the all-actor trigger type and also adds TriggerWith to
                // CollidesWith, so objects of those types are collided with as well.
                case TriggerType.SelectedOnly:
                    SceneObject.SetObjectType(PlatformerData.ActorTriggerObjectType, true);
                    SceneObject.Collision.CollidesWith += _triggerWith;
                    break;
            }

            return true;
        }
    }
}
