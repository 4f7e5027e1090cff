using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Materials;

namespace PlatformerStarter
{
    /// <summary>
    /// Defines a component for boosting actors - requires an Actor_WorldComponent be attached to the owner before registering
    /// </summary>
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    class Ability_BoostComponent : Event_ListenerComponent
    {
        //anim and sound
        //force

        protected List<string> _boostSound = new List<string>(1);
        /// <summary>
        /// The boost values are pushed into Actor_WorldComponent once, at register time. That
        /// component applies the boost itself.
        /// </summary>
        protected T2DAnimationData _boostAnim = null;

        protected bool _boostOnRetrigger = false;
        /// <summary>
        /// BoostForce and VerticalBoostForce become the X and Y of one Vector2. With the defaults
        /// this gives (75, 50).
        /// </summary>
        protected float _boostForceX;
        protected float _boostForceY;
        protected float _boostDuration;
        protected float _boostTimeout;

        ///<summary>BoostForce - default is 75</summary>
        [TorqueXmlSchemaType(DefaultValue = "75")]
        public float BoostForce
        {
            get { return _boostForceX; }
            set { _boostForceX = value; }
        }
        ///<summary>VerticalBoostForce default Is 50</summary>
        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float VerticalBoostForce
        {
            get { return _boostForceY; }
            set { _boostForceY = value; }
        }

        /// <summary>Amount of time that boost will be active.  Different from the boost Animation which is to be left at a standard 25-30ms.  
        /// Default is 0.25</summary>
        [TorqueXmlSchemaType(DefaultValue = "0.25")]
        public float BoostDuration
        {
            get { return _boostDuration; }
            set { _boostDuration = value; }
        }
        /// <summary>Amount of time that the boost cannot be repeated.  Default is 0.5</summary>
        [TorqueXmlSchemaType(DefaultValue = "0.5")]
        public float BoostTimeout
        {
            get { return _boostTimeout; }
            set { _boostTimeout = value; }
        }
        public T2DAnimationData BoostAnim
        {
            get { return _boostAnim; }
            set { _boostAnim = value; }
        }
        public List<string> BoostSound
        {
            get { return _boostSound; }
            set { _boostSound = value; }
        }
        /// <summary>Boost delegate - used as on OnTriggered delegate to allow Ability_BoostComponents to trigger the receiving actor's boost</summary>
        public static EventResponseDelegate MakeActorBoost
        {
            get { return new EventResponseDelegate(OnMakeActorBoost); }
        }

       
        public bool BoostOnRetrigger
        {
            get { return _boostOnRetrigger; }
            set { _boostOnRetrigger = value; }
        }

        ///<summary>Boosts the owner's actor - at this time, Ability_BoostComponents don't save the "last actor boosted", so any boost delegate will trigger the owner's actor to be boosted</summary>
        public static void OnMakeActorBoost(IEvent_ListenerComponent self)
        {
            // The boost always goes to this component's own owner, never to the object that raised
            // the event.
            T2DSceneObject owner = (self as Ability_BoostComponent).Owner as T2DSceneObject;
            if (owner != null)
            {
                Actor_WorldComponent aowner = owner.Components.FindComponent<Actor_WorldComponent>();
                if (aowner != null)
                {
                    aowner.ApplyBoost(true);
                }

            }

        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_BoostComponent c = obj as Ability_BoostComponent;
            c.BoostAnim = BoostAnim;
            c.BoostSound = BoostSound;
            c.BoostForce = BoostForce;
            c.VerticalBoostForce = VerticalBoostForce;
            c.BoostTimeout = BoostTimeout;
            c.BoostDuration = BoostDuration;
            c.BoostOnRetrigger = BoostOnRetrigger;
            

        }

        /// <summary>
        /// Each FindComponent call repeats the same lookup. Any of them throws when no
        /// Actor_WorldComponent is attached.
        /// </summary>
        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityBoost = true;
            owner.Components.FindComponent<Actor_WorldComponent>().BoostAnim = BoostAnim;
            owner.Components.FindComponent<Actor_WorldComponent>().BoostForce = new Vector2(BoostForce, VerticalBoostForce);
            owner.Components.FindComponent<Actor_WorldComponent>().BoostTimeout = BoostTimeout;
            owner.Components.FindComponent<Actor_WorldComponent>().BoostDuration = BoostDuration;

            // Only the first sound is tied to BoostAnim; any further entries are ignored.
            if (_boostSound.Count != 0)
            {
                owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(BoostAnim, _boostSound[0]);
            }
            // These assignments overwrite any triggers copied or authored earlier. ReTriggered
            // stays unchanged unless BoostOnRetrigger is set, so by default a boost fires only on
            // the first dispatch of an event that keeps being raised.
            OnTriggered = MakeActorBoost;
            
            if (_boostOnRetrigger == true)
            {
                ReTriggered = MakeActorBoost;
            }
            

            return true;
        }
    }
}
