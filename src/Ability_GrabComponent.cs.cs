/*
 * Gives a scene object a grab-and-drop ability by setting up its Actor_WorldComponent and
 * switching between Grab and Drop each time the listener is triggered. On registration it adds the
 * grab types to the collision mask, makes sure one link-point and sound entry exists, pushes that
 * entry to the actor and installs the trigger response. The actor's GrabCollide flag decides what
 * each trigger does, and the flag is cleared afterward.
 */
namespace PlatformerStarter
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using GarageGames.Torque.Core;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;


    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaType]
    class Ability_GrabComponent : Event_ListenerComponent
    {
        /// <summary>
        /// Set from Init: true only if an Actor_WorldComponent was present when this component
        /// registered.
        /// </summary>
        protected bool _initializedToActor = false;
        protected TorqueObjectType _grabTypes = new TorqueObjectType();
        public TorqueObjectType GrabObjectTypes { get { return _grabTypes; } set { _grabTypes = value; } }

        public class stringList
        {
            protected string _grabLinkPoint = "";
            protected string _dropSound = "";
            protected string _grabSound = "";
            
            public string GrabLinkPoint { get { return _grabLinkPoint; } set { _grabLinkPoint = value; } }
            public string GrabSound { get { return _grabSound; } set { _grabSound = value; } }
            public string DropSound { get { return _dropSound; } set { _dropSound = value; } }
        }
        /// <summary>
        /// Only the first entry is ever read, by Init; _OnRegister adds an empty entry when the
        /// list is empty.
        /// </summary>
        protected List<stringList> _grabStringList = new List<stringList>(1);
        public List<stringList> GrabSounds { get { return _grabStringList; } set { _grabStringList = value; } }

        public static EventResponseDelegate MakeActorGrab { get { return new EventResponseDelegate(OnMakeActorGrab); } }
        /// <summary>
        /// Grabs when the actor has set GrabCollide, otherwise drops. Clearing the flag afterward
        /// means a second trigger with no new collision drops. An owner that is not a
        /// T2DSceneObject, or has no Actor_WorldComponent, is ignored.
        /// </summary>
        public static void OnMakeActorGrab(IEvent_ListenerComponent self)
        {
            T2DSceneObject owner = (self as Ability_GrabComponent).Owner as T2DSceneObject;
            if (owner != null)
            {
                Actor_WorldComponent c = owner.Components.FindComponent<Actor_WorldComponent>();
                if (c != null)
                {
                    if (c.GrabCollide == true)
                    {
                        c.Grab();
                    }
                    else
                    {
                        c.Drop();
                    }
                    c.GrabCollide = false;
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_GrabComponent grab = obj as Ability_GrabComponent;
            // The list reference is assigned, not copied, so the copy and this component share one
            // list.
            grab.GrabSounds = GrabSounds;
            grab.GrabObjectTypes = GrabObjectTypes;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            if (_grabTypes.Valid)
            {
                owner.Components.FindComponent<T2DCollisionComponent>().CollidesWith += GrabObjectTypes;
            }

            // Guarantees that index 0 exists before Init reads _grabStringList[0].
            if (_grabStringList.Count == 0)
            {
                _grabStringList.Add(new stringList());
            }

            // Init must run after the list has an entry. If it returns false, nothing is pushed to
            // the actor, but the trigger response is still installed.
            _initializedToActor = Init();
            OnTriggered = MakeActorGrab;

            return true;
        }

        protected bool Init()
        {
            Actor_WorldComponent c = Owner.Components.FindComponent<Actor_WorldComponent>();
            if (c != null)
            {
                T2DSceneObject owner = Owner as T2DSceneObject;
                // A missing link point is created at the object's origin. A null or empty name is
                // first replaced by "grabLink", so an unset entry yields a link point named
                // grabLink.
                if (!owner.LinkPoints.HasLinkPoint(_grabStringList[0].GrabLinkPoint))
                {
                    if (_grabStringList[0].GrabLinkPoint == null || _grabStringList[0].GrabLinkPoint == "")
                    {
                        _grabStringList[0].GrabLinkPoint = "grabLink";
                    }
                    owner.LinkPoints.AddLinkPoint(_grabStringList[0].GrabLinkPoint, new Vector2(0, 0), 0);
                }
                // Sets AbilityGrab on the actor and copies over the entry's link point, both
                // sounds and the grab types.
                c.AbilityGrab = true;
                c.GrabLinkPoint = _grabStringList[0].GrabLinkPoint;
                c.GrabSound = _grabStringList[0].GrabSound;
                c.DropSound = _grabStringList[0].DropSound;
                c.GrabTypes = GrabObjectTypes;
                return true;
            }


            return false;
        }
    }

}
