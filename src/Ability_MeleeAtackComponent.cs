/*
 * Gives the owning actor a melee attack. On registration it fills in one link-point entry and one
 * sound entry when none were given, then copies the animation, spawn object, link point,
 * visibility, timeout and sound onto the owner's Actor_WorldComponent. The static response is then
 * set as OnTriggered. When an event fires it, the response finds that actor and calls MeleeAttack.
 * Only the first element of each list is used.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
		[TorqueXmlSchemaDependency(Type = typeof(T2DLinkPointComponent))]
		[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
		[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
		[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
	class Ability_MeleeAtackComponent : Event_ListenerComponent
	{
		protected T2DAnimationData _meleeAnim;
		/// <summary>
		/// Scene object template forwarded to the actor as MeleeSpawnObject. This class only passes
		/// it on.
		/// </summary>
		protected T2DSceneObject _meleeSpawnObject;
		protected bool _meleeVisible;
		/// <summary>
		/// Seconds between attacks, exposed as TimeBetweenMeleeAttacks with a schema default of 1.
		/// </summary>
		protected float _meleeAttackTimeout;
		
		protected List<soundList> _meleeSoundList = new List<soundList>();
		/// <summary>
		/// Only element 0 is read. If the editor supplies two link entries, the actor receives just
		/// the first entry's MeleeLinkPoint.
		/// </summary>
		protected List<linkList> _meleeLinkList = new List<linkList>();
		
		public class soundList
		    {
				protected string _meleeSound = "";

				public string MeleeAttackSound
				{
					get { return _meleeSound; }
					set { _meleeSound = value; }
				}
			}
		/// <summary>
		/// Holds one link point name. It starts as null, unlike the sound entry's empty string.
		/// </summary>
		public class linkList
			{
				protected string _meleeLink;
                
				public string MeleeLinkPoint
				{
					get { return _meleeLink; }
					set { _meleeLink = value; }
				}
				
			}
		
		[TorqueXmlSchemaType(DefaultValue = "1")]
		public bool MeleeVisible
		{
			get { return _meleeVisible; }
			set { _meleeVisible = value; }
		}

		[TorqueXmlSchemaType(DefaultValue = "1")]
		public float TimeBetweenMeleeAttacks
		{
			get { return _meleeAttackTimeout;}
			set { _meleeAttackTimeout = value;}
		}
		
		public T2DSceneObject MeleeSpawnObject
		{
			get { return _meleeSpawnObject; }
			set { _meleeSpawnObject = value; }
		}
		
		public T2DAnimationData MeleeAnim
		{
			get { return _meleeAnim; }
			set { _meleeAnim = value; }
		}
		
		public List<linkList> MeleeLinkPoint
		{
			get { return _meleeLinkList; }
			set { _meleeLinkList = value; }
		}
		
		public List<soundList> MeleeAttackSound
		{
			get{ return _meleeSoundList; }
			set {_meleeSoundList = value;}
		}
		
		public static EventResponseDelegate MakeActorMelee
        {
            get { return OnMakeActorMelee; }
        }

        /// <summary>
        /// Called as an event response, tells an actor to use a meleeAttack.
        /// This function will call its Actor_WorldComponent's MeleeAttack function.
        /// </summary>
        /// <param name="self">The Event_ListenerComponent responding to the event.</param>
        public static void OnMakeActorMelee(IEvent_ListenerComponent self)
        {
            T2DSceneObject obj = (self as Ability_MeleeAtackComponent).Owner as T2DSceneObject;
            if (obj != null)
            {
                Actor_WorldComponent actor = obj.Components.FindComponent<Actor_WorldComponent>();
                if (actor != null)
                {
                    actor.MeleeAttack();
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // Both lists are assigned by reference, so the copy and the source share the same list
            // objects.
            Ability_MeleeAtackComponent meleeAbility = obj as Ability_MeleeAtackComponent;

			meleeAbility.MeleeAnim = MeleeAnim;
			meleeAbility.MeleeAttackSound = MeleeAttackSound;
			meleeAbility.MeleeSpawnObject = MeleeSpawnObject;
			meleeAbility.MeleeLinkPoint = MeleeLinkPoint;
			meleeAbility.MeleeVisible = MeleeVisible;
			meleeAbility.TimeBetweenMeleeAttacks = TimeBetweenMeleeAttacks;
        }

    /// <summary>
    /// The base registration must succeed first. The two count checks must come before the [0]
    /// reads below, which would otherwise throw on an empty list.
    /// </summary>
    protected override bool _OnRegister(TorqueObject owner)
        {
				if (!base._OnRegister(owner))
				{
				    return false;
				}
				//if there are no elements, make one
				if (_meleeLinkList.Count == 0)
				{
					_meleeLinkList.Add(new linkList());
				}
			
				if (_meleeSoundList.Count == 0)
				{
					_meleeSoundList.Add(new soundList());
				}
				
                // The owner must already carry an Actor_WorldComponent. A null lookup here would
                // throw partway through, leaving the actor partly configured.
                owner.Components.FindComponent<Actor_WorldComponent>().AbilityMelee = true;
				owner.Components.FindComponent<Actor_WorldComponent>().MeleeAnim = MeleeAnim;
				// Passes the name string from entry 0, not the list. If the guard created that
				// entry, the string is null.
				owner.Components.FindComponent<Actor_WorldComponent>().MeleeLinkPoint = MeleeLinkPoint[0].MeleeLinkPoint;
				owner.Components.FindComponent<Actor_WorldComponent>().MeleeSpawnObject = MeleeSpawnObject;
				owner.Components.FindComponent<Actor_WorldComponent>().MeleeVisible = MeleeVisible;
				owner.Components.FindComponent<Actor_WorldComponent>().TimeBetweenMeleeAttacks = TimeBetweenMeleeAttacks;
				owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(MeleeAnim,_meleeSoundList[0].MeleeAttackSound);
				
			// Assigned only after the actor is configured and the method is about to report
			// success.
			OnTriggered = MakeActorMelee;
            return true;
        }
	}
}
