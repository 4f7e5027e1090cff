/*
 * Gives an actor a crouch ability by copying this component's settings onto the owner's
 * Actor_WorldComponent at registration, then setting the listener's trigger so a raised event
 * calls Crouch(true). Registration passes on the crouch and crouch-walk animations, the max
 * crouch-walk speed, a vertical collision scale and the first sound entry's sounds. OnTriggered is
 * set to MakeActorCrouch, and ReTriggered is set as well only when CrouchOnRetrigger is true.
 * CopyTo carries the same settings to clones.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;


using GarageGames.Torque.MathUtil;
using Microsoft.Xna.Framework.Graphics;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    class Ability_CrouchComponent : Event_ListenerComponent
    {
        protected T2DAnimationData _crouchAnim;
        protected T2DAnimationData _crouchWalkAnim;
        protected float _maxCrouchWalkSpeed;
        /// <summary>
        /// Percentage of normal collision height kept while crouching. For example, 50 becomes a
        /// vertical scale of 0.5 in _OnRegister.
        /// </summary>
        protected float _collisionPercent;
        /// <summary>
        /// Scale sent to the world component. X stays 1 and only Y is scaled.
        /// </summary>
        protected Vector2 _crouchCollisionPercent;

        protected bool _crouchOnRetrigger;
        /// <summary>
        /// Pairs the sound names for the two crouch animations, both defaulting to empty strings.
        /// _OnRegister reads only the first entry of the list.
        /// </summary>
        public class soundList
        {
            protected string _crouchSound = "";
            protected string _crouchWalkSound = "";

            public string CrouchSound
            {
                get { return _crouchSound; }
                set { _crouchSound = value; }
            }

            public string CrouchWalkSound
            {
                get { return _crouchWalkSound; }
                set { _crouchWalkSound = value; }
            }

        }
        protected List<soundList> _crouchSoundList = new List<soundList>();

        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float MaxCrouchWalkSpeed { get { return _maxCrouchWalkSpeed; } set { _maxCrouchWalkSpeed = value; } }

        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float CollisionModifierPercent { get { return _collisionPercent; } set { _collisionPercent = value; } }

        public List<soundList> CrouchSounds
        {
            get { return _crouchSoundList; }
            set { _crouchSoundList = value; }
        }
        public T2DAnimationData CrouchAnim { get { return _crouchAnim; } set { _crouchAnim = value; } }
        public T2DAnimationData CrouchWalkAnim { get { return _crouchWalkAnim; } set { _crouchWalkAnim = value; } }

        /// <summary>
        /// Each get builds a new delegate wrapping OnMakeActorCrouch.
        /// </summary>
        public static EventResponseDelegate MakeActorCrouch
        {
            get { return new EventResponseDelegate(OnMakeActorCrouch); }
        }

        public bool CrouchOnRetrigger { get { return _crouchOnRetrigger; } set { _crouchOnRetrigger = value; } }

        /// <summary>
        /// If the owner is not a T2DSceneObject or has no Actor_WorldComponent, nothing happens.
        /// </summary>
        public static void OnMakeActorCrouch(IEvent_ListenerComponent self)
        {
            T2DSceneObject sceneObject = (self as Ability_CrouchComponent).Owner as T2DSceneObject;
            if (sceneObject != null)
            {
                Actor_WorldComponent actorComp = sceneObject.Components.FindComponent<Actor_WorldComponent>();
                if (actorComp != null)
                {
                    actorComp.Crouch(true);
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Ability_CrouchComponent comp = obj as Ability_CrouchComponent;
            comp.CrouchAnim = CrouchAnim;
            // Assigns the list reference, so the clone shares this list instead of getting its own
            // entries.
            comp.CrouchSounds = CrouchSounds;
            comp.CrouchWalkAnim = CrouchWalkAnim;
            comp.MaxCrouchWalkSpeed = MaxCrouchWalkSpeed;
            comp.CrouchOnRetrigger = CrouchOnRetrigger;
            comp.CollisionModifierPercent = CollisionModifierPercent;

        }

        /// <summary>
        /// Returns false without applying any settings if base registration fails.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            // Adds a default entry when the list is empty, so the reads of index 0 below have an
            // entry to use.
            if (_crouchSoundList.Count == 0)
            {
                _crouchSoundList.Add(new soundList());
            }
            // The collision scale is pushed only when the owner has a collision component.
            // Otherwise the world component's crouch collision value is left as it was.
            if (owner.Components.FindComponent<T2DCollisionComponent>()!=null)
            {
                _crouchCollisionPercent = Vector2.One;
                _crouchCollisionPercent.Y = _collisionPercent / 100;
                owner.Components.FindComponent<Actor_WorldComponent>().CrouchCollisionPercent=
                    _crouchCollisionPercent;
            }
            // Every line from here on requires the owner to have an Actor_WorldComponent.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityCrouch = true;
            owner.Components.FindComponent<Actor_WorldComponent>().CrouchAnim = CrouchAnim;
            owner.Components.FindComponent<Actor_WorldComponent>().CrouchWalkAnim = CrouchWalkAnim;
            owner.Components.FindComponent<Actor_WorldComponent>().MaxCrouchWalkSpeed = MaxCrouchWalkSpeed;
            owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(CrouchAnim, _crouchSoundList[0].CrouchSound);
            owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(CrouchWalkAnim, _crouchSoundList[0].CrouchWalkSound);
            OnTriggered = MakeActorCrouch;
            // When false, ReTriggered is not assigned here, so re-raising the events does not call
            // Crouch through this component.
            if (_crouchOnRetrigger)
            {
                ReTriggered = MakeActorCrouch;
            }
            return true;
        }



    }

}
