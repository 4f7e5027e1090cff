/*
 * Gives the owning actor a ranged attack. Registration ensures the ammo/link-point list and the
 * sound list each hold at least one entry, then Init copies the shot settings onto the owner's
 * Actor_WorldComponent. Init records whether an actor was found, and OnTriggered is set in either
 * case. When an event fires the response, it calls Shoot on that actor. A missing actor does not
 * fail registration here; the response simply finds no actor and does nothing.
 */
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
	[TorqueXmlSchemaType]
	[TorqueXmlSchemaDependency(Type = typeof(T2DLinkPointComponent))]	
	[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
	[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
	class Ability_ShootAttackComponent : Event_ListenerComponent
	{	
		/// <summary>
		/// Holds Init's result: true only if an Actor_WorldComponent was found and configured.
		/// </summary>
		protected bool 				_initializedToActor;
		protected T2DAnimationData 	_shootAnim;
		protected T2DSceneObject	_shootSpawnObject;
		protected float 			_shootSpawnTimeout;
		protected float			    _projectileSpawnDelay;
		
		protected Vector2 			_shootVector;
		protected float 			_shootForce;
		protected bool 				_shootInheritVelocity;
		
		protected List<soundList> 	_shootSoundList = new List<soundList>();
		/// <summary>
		/// Each entry pairs a link point with an ammo inventory name. Only entry 0 is forwarded to
		/// the actor.
		/// </summary>
		protected List<stringList>	_shootStringList = new List<stringList>();		
		
		public class soundList
		    {
				protected string _shootSound = "";

				public string ShootAttackSound
				{
					get { return _shootSound; }
					set { _shootSound = value; }
				}
			}
		/// <summary>
		/// Both strings start as null. Init forwards them unchanged, including for an entry the
		/// empty-list guard created.
		/// </summary>
		public class stringList
			{
				protected string _shootAmmo;
				protected string _shootLink;
                
				public string ShootFromLinkPoint
				{
					get { return _shootLink; }
					set { _shootLink = value; }
				}
				
				public string AmmoInventoryName
				{
					get { return _shootAmmo; }
					set { _shootAmmo = value; }
				}
			}


        public Vector2 ShootDirection
		{
			get { return _shootVector; }
            set
            {
                _shootVector = value;
            }
		}
		
		public float ShootForce
		{
			get { return _shootForce; }
			set { _shootForce = value; }
		}

		public bool InheritVelocityOnShoot
		{
			get { return _shootInheritVelocity; }
			set { _shootInheritVelocity = value; }
		}

		public float TimeBetweenShots
		{
			get { return _shootSpawnTimeout;}
			set { _shootSpawnTimeout = value;}
		}
		/// <summary>
		/// The setter caps the delay at the current TimeBetweenShots. For example, with
		/// TimeBetweenShots 0.5, setting 0.8 stores 0.5. Setting it while the timeout is still 0
		/// stores 0, so TimeBetweenShots must be set first.
		/// </summary>
		[TorqueXmlSchemaType(DefaultValue = "0")]
		public float SpawnDelay
        {
            get { return _projectileSpawnDelay; }
            set
            {
                if (_shootSpawnTimeout >= value)
                {
                    _projectileSpawnDelay = value;
                }
                else
                {
                    _projectileSpawnDelay = _shootSpawnTimeout;
                }
            }
        }

		public T2DAnimationData ShootAnim
		{
			get { return _shootAnim; }
			set { _shootAnim = value; }
		}
		
		public T2DSceneObject ShootSpawnObject
		{
			get { return _shootSpawnObject; }
			set { _shootSpawnObject = value; }
		}

		public List<stringList> OtherStrings
		{
			get { return _shootStringList; }
			set { _shootStringList = value; }
		}
		
		public List<soundList> ShootAttackSound
		{
			get{ return _shootSoundList; }
			set {_shootSoundList = value;}
		}
		public static EventResponseDelegate MakeActorShoot
        {
            get { return OnMakeActorShoot; }
        }

        /// <summary>
        /// Called as an event response, tells an actor to shoot something.
        /// This function will call its Actor_WorldComponent's Shoot function.
        /// </summary>
        /// <param name="self">The Event_ListenerComponent responding to the event.</param>
        public static void OnMakeActorShoot(IEvent_ListenerComponent self)
        {
            T2DSceneObject obj = (self as Ability_ShootAttackComponent).Owner as T2DSceneObject;
            if (obj != null)
            {
                Actor_WorldComponent actor = obj.Components.FindComponent<Actor_WorldComponent>();
                if (actor != null)
                {
                    actor.Shoot();
                }
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // TimeBetweenShots is copied before SpawnDelay, so the copy's clamp compares against
            // the copied timeout and not the target's old one. The lists are shared by reference.
            Ability_ShootAttackComponent shootAbility = obj as Ability_ShootAttackComponent;
			shootAbility.ShootAnim = ShootAnim;
			shootAbility.ShootAttackSound = ShootAttackSound;
			shootAbility.OtherStrings = OtherStrings;
			shootAbility.ShootSpawnObject = ShootSpawnObject;
			shootAbility.ShootDirection = ShootDirection;
			shootAbility.ShootForce = ShootForce;
			shootAbility.TimeBetweenShots = TimeBetweenShots;
			shootAbility.InheritVelocityOnShoot = InheritVelocityOnShoot;
			shootAbility.SpawnDelay = SpawnDelay;
        }
		
		protected override bool _OnRegister(TorqueObject owner)
		{ 
			if (!base._OnRegister(owner))
            {
                return false;
            }
			//if there are no elements, make one
			if (_shootStringList.Count == 0)
			{
				_shootStringList.Add(new stringList());
			}
			//if there are no elements, make one
			if (_shootSoundList.Count == 0)
			{
				_shootSoundList.Add(new soundList());
			}
			
			// Runs after both guards because Init reads element 0 of each list.
			_initializedToActor = Init();
			OnTriggered = MakeActorShoot;
			
			return true;
		}
		
		/// <summary>
		/// Returns false without touching anything when the owner has no Actor_WorldComponent.
		/// Otherwise it pushes every shot setting and returns true.
		/// </summary>
		protected bool Init()
		{
			Actor_WorldComponent actor = Owner.Components.FindComponent<Actor_WorldComponent>();
			
            if (actor != null)
            {
				actor.AbilityShoot = true;
				actor.ShootAnim = ShootAnim;
				actor.ShootSpawnObject = ShootSpawnObject;
				actor.TimeBetweenShots = TimeBetweenShots;
				// The link point and ammo name both come from the first OtherStrings entry.
				actor.ShootLinkPoint = _shootStringList[0].ShootFromLinkPoint;
				actor.AmmoInventoryName = _shootStringList[0].AmmoInventoryName;
				actor.ShootDirection = ShootDirection;
				actor.ShootForce = ShootForce;
				actor.InheritVelocityOnShoot = InheritVelocityOnShoot;
				actor.SetAnimSound(ShootAnim,_shootSoundList[0].ShootAttackSound);
				// Uses the backing field, which the SpawnDelay setter has already clamped to
				// TimeBetweenShots.
				actor.SpawnProjectileDelay = _projectileSpawnDelay;
				
				return true;
			}
			return false;
		}
	}
}
