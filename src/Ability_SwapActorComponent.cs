using System;
using System.Collections.Generic;
using System.ComponentModel;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter
{
    /// <summary>
    /// Component to turn on SwapActor ability  - Used with Actor_WorldComponent
    /// This sets the first swap variable to be the default actor to use.
    /// </summary>
    [TorqueXmlSchemaType]
    class Ability_SwapActorComponent : TorqueComponent
    {
        /// <summary>
        /// The listener fields are hidden from the XML schema because Init always wires OnTriggered
        /// to OnMakeActorSwap, so any value authored there would be overwritten.
        /// </summary>
        [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
        [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
        public class SwapTheseActors : Event_ListenerComponent
        {
            /// <summary>
            /// The animation, actor and sound are handed together to
            /// Actor_WorldComponent.SwapActors each time this entry's events fire.
            /// </summary>
            protected T2DAnimationData _swapActorsAnim;
            protected T2DSceneObject _swapActor;
            protected string _swapActorsSound;
            protected bool _default = false;
            /// <summary>
            /// Init replaces this placeholder with the registering object, or with null when that
            /// object is not a T2DSceneObject.
            /// </summary>
            protected T2DSceneObject _owner = new T2DSceneObject();

            public T2DSceneObject SwapActor
            {
                get { return _swapActor; }
                set { _swapActor = value; }
            }
            public T2DAnimationData SwapActorsAnim
            {
                get { return _swapActorsAnim; }
                set { _swapActorsAnim = value; }
            }
            public string SwapActorsSound
            {
                get { return _swapActorsSound; }
                set { _swapActorsSound = value; }
            }


            /// <summary>Event delegate allowing TriggerObjects to swap to a different actors</summary>
            public static EventResponseDelegate MakeActorSwap
            {
                get { return new EventResponseDelegate(OnMakeActorSwap); }
            }

            ///<summary>Swaps the owner's actor to a new one and plays the default animation.  This can also be set to a default animation. This will only work on an active actor since the Swap actors are not defined until an Ability_SwapActorComponent is registered for the Actor.</summary>
            public static void OnMakeActorSwap(IEvent_ListenerComponent self)
            {
                // If self is not a SwapTheseActors, the cast yields null and this line throws
                // before the owner check.
                T2DSceneObject owner = (self as SwapTheseActors)._owner;
                if (owner != null)
                {
                    (self as SwapTheseActors).SwapOwnersActor();
                }

            }

            /// <summary>
            /// Does nothing when the owner has no Actor_WorldComponent. When _default is set, the
            /// swap is made a second time with the default flag passed through.
            /// </summary>
            public virtual void SwapOwnersActor()
            {
                Actor_WorldComponent actor = _owner.Components.FindComponent<Actor_WorldComponent>();

                if (actor == null) return;

                actor.SwapActors(_swapActor, _swapActorsAnim, _swapActorsSound);

                if (_default == true)
                {
                    actor.SwapActors(_swapActor, _swapActorsAnim, _swapActorsSound, _default);
                }
            }

            /// <summary>
            /// Sets the owner and the trigger callback, then registers with the event manager
            /// directly. This entry is never registered as a component, so the base _OnRegister
            /// never runs for it.
            /// </summary>
            public virtual void Init(TorqueObject owner)
            {
                _owner = owner as T2DSceneObject;
                OnTriggered = OnMakeActorSwap;
                Game.Instance.EventManager.RegisterListener(this);
            }

            public override void CopyTo(TorqueComponent obj)
            {
                base.CopyTo(obj);

                SwapTheseActors c = obj as SwapTheseActors;
                c.SwapActor = SwapActor;
                c.SwapActorsAnim = SwapActorsAnim;
                c.SwapActorsSound = SwapActorsSound;
            }

        }
        /// <summary>List of the Swap Actors.  The 1st on will be swapped to by default when the ability starts.  
        /// Includes:
        /// SwapActor - Empty Defaults to entity actor,
        /// SwapActorAnim - ,
        /// SwapActorsSound - ,
        /// UnTriggered - OnMakeActorSwap,
        /// OnTriggered - OnMakeActorSwap,
        /// ReTriggered - OnMakeActorSwap,
        /// TriggerWhenALLEventsRaised - False</summary>
        protected List<SwapTheseActors> _swapActors = new List<SwapTheseActors>();
        /// <summary>
        /// CopyTo gives the copy its own SwapTheseActors entries, so each actor's entries swap
        /// that actor.
        /// </summary>
        public List<SwapTheseActors> SwapActor
        {
            get { return _swapActors; }
            set { _swapActors = value; }
        }
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_SwapActorComponent c = obj as Ability_SwapActorComponent;
            c.SwapActor = new List<SwapTheseActors>();
            foreach (SwapTheseActors swapActor in SwapActor)
            {
                SwapTheseActors copy = new SwapTheseActors();
                swapActor.CopyTo(copy);
                c.SwapActor.Add(copy);
            }
        }

        /// <summary>
        /// With an empty list the ability stays off and nothing registers. Otherwise entry 0 is
        /// applied as the default actor before any entry starts listening. This throws when the
        /// owner has no Actor_WorldComponent.
        /// </summary>
        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            if (SwapActor.Count == 0) return true;
            owner.Components.FindComponent<Actor_WorldComponent>().AbilitySwapActors = true;
            owner.Components.FindComponent<Actor_WorldComponent>().SwapActors(_swapActors[0].SwapActor, _swapActors[0].SwapActorsAnim, _swapActors[0].SwapActorsSound, true);

            foreach (SwapTheseActors swapActor in _swapActors)
            {
                swapActor.Init(owner);
            }
           
            return true;
        }

        /// <summary>
        /// Each entry registered itself in Init, so each one must be removed here; the component
        /// itself never joined the event manager.
        /// </summary>
        protected override void _OnUnregister()
        {
            foreach (SwapTheseActors swapActor in _swapActors)
            {
                Game.Instance.EventManager.UnregisterListener(swapActor);
            }
            base._OnUnregister();
        }
    }
}
