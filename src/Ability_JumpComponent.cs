/*
 * Gives the owning actor the ability to jump. On registration it marks the owner's
 * Actor_WorldComponent as able to jump, pushes this component's force, timing, animation and sound
 * settings onto it, and then sets OnTriggered to the static jump response. When the listener base
 * later fires that response, it finds the same actor and calls Jump. The property setters only
 * store fields, so a value changed after registration does not reach the actor through this class.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
	
	[TorqueXmlSchemaType]
	[TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
	[TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
	[TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
	class Ability_JumpComponent : Event_ListenerComponent
	{
		/// <summary>
		/// Upward force handed to the actor at registration. It starts at 135, which matches the
		/// schema default declared on JumpForce.
		/// </summary>
		protected float _jumpForce = 135.0f;
		protected float _jumpTimeThreshold = 0.1f;
		protected float _jumpDownTimeout = 0.18f;
		protected bool _allowHorizontalMove = true;
		
		/// <summary>
		/// Stays false unless set. It is copied to the actor's AllowJumpDown when the component
		/// registers.
		/// </summary>
		protected bool  _allowJumpDown = false;
		protected T2DAnimationData _runJumpAnim = null;
		protected T2DAnimationData _jumpAnim = null;
		
		/// <summary>
		/// Only element 0 is ever read. Registration adds one empty entry when the list is empty,
		/// so that index always exists.
		/// </summary>
		private List<soundList> _jumpSoundList = new List<soundList>();
		
		/// <summary>
		/// Holds the two sound names for one entry. Both start as empty strings, so an entry nobody
		/// filled in still gives SetAnimSound a non-null name.
		/// </summary>
		public class soundList
		    {
				protected string _jumpSound = "";
				protected string _runJumpSound = "";

				public string JumpSound
				{
					get { return _jumpSound; }
					set { _jumpSound = value; }
				}
				
				public string RunJumpSound
				{
					get { return _runJumpSound; }
					set { _runJumpSound = value; }
				}
			}
		
        [TorqueXmlSchemaType(DefaultValue = "0")]
		public bool AllowJumpDown
		{
			get { return _allowJumpDown; }
			set { _allowJumpDown = value; }
		}
		
		[TorqueXmlSchemaType(DefaultValue = "1")]
		public bool AllowHorizontalMove
		{
			get { return _allowHorizontalMove; }
			set { _allowHorizontalMove = value; }
		}
		[TorqueXmlSchemaType(DefaultValue = "135")]
		public float JumpForce 
		{
			get{ return _jumpForce; } 
			set { _jumpForce = value; }
		}
		
		public List<soundList> JumpSounds
		{
			get{ return _jumpSoundList; }
			set {_jumpSoundList = value;}
		}
		
		public T2DAnimationData JumpAnim
		{
			get { return _jumpAnim; }
			set  { _jumpAnim = value; }
		}
		
		public T2DAnimationData RunJumpAnim
		{
			get { return _runJumpAnim; }
			set { _runJumpAnim = value; }
		}
		
		/// <summary>
		/// XmlIgnore keeps this value out of XmlSerializer output, while the Torque schema still
		/// declares a default of 0.18.
		/// </summary>
		[TorqueXmlSchemaType(DefaultValue = "0.18")]
		[XmlIgnore]
        public float JumpDownTimeout
		{
			get { return _jumpDownTimeout; }
			set { _jumpDownTimeout = value; }
		}

		[XmlIgnore]
		[TorqueXmlSchemaType(DefaultValue = "0.1")]
		public float JumpTimeThreshold
		{
			get
			{
				return _jumpTimeThreshold;
			}

			set
			{
				_jumpTimeThreshold = value;
			}
		}
		
		/// <summary>
		/// Exposes the static handler as an EventResponseDelegate so it can be assigned to
		/// OnTriggered.
		/// </summary>
		public static EventResponseDelegate MakeActorJump
        {
            get { return OnMakeActorJump; }
        }

        /// <summary>
        /// Expects self to be an Ability_JumpComponent. It does nothing when the owner is not a
        /// T2DSceneObject or has no Actor_WorldComponent.
        /// </summary>
        public static void OnMakeActorJump(IEvent_ListenerComponent self)
        {
            T2DSceneObject obj = (self as Ability_JumpComponent).Owner as T2DSceneObject;
            if (obj != null)
            {
                Actor_WorldComponent actor = obj.Components.FindComponent<Actor_WorldComponent>();
                if (actor != null)
                {
                    actor.Jump();
                }
            }
        }

        /// <summary>
        /// The base copy runs first. The list and animation references are then assigned, not
        /// duplicated, so a copy and its source share one JumpSounds list.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            Ability_JumpComponent jumpAbility = obj as Ability_JumpComponent;
			jumpAbility.JumpSounds = this.JumpSounds;
			jumpAbility.JumpAnim = this.JumpAnim;
			jumpAbility.RunJumpAnim = this.RunJumpAnim;
			jumpAbility.JumpForce = this.JumpForce;
			jumpAbility.AllowJumpDown = this.AllowJumpDown;
			jumpAbility.JumpDownTimeout = this.JumpDownTimeout;
			jumpAbility.JumpTimeThreshold = this.JumpTimeThreshold;
			jumpAbility.AllowHorizontalMove = this.AllowHorizontalMove;
        }

    /// <summary>
    /// The base registration must succeed first; if it fails, nothing is pushed to the actor and
    /// the handler is not set.
    /// </summary>
    protected override bool _OnRegister(TorqueObject owner)
		{ 
			if (!base._OnRegister(owner))
            {
                return false;
            }
			//if there are no elements, make one
			if (_jumpSoundList.Count == 0)
			{
				_jumpSoundList.Add(new soundList());
			}

            // The owner must already hold an Actor_WorldComponent. Each line looks it up again,
            // and a null result would throw before OnTriggered is set.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityJump = true;
				
			owner.Components.FindComponent<Actor_WorldComponent>().JumpForce = JumpForce;
			owner.Components.FindComponent<Actor_WorldComponent>().JumpAnim = JumpAnim;
			owner.Components.FindComponent<Actor_WorldComponent>().JumpDownTimeout = JumpDownTimeout;
			owner.Components.FindComponent<Actor_WorldComponent>().JumpTimeThreshold = JumpTimeThreshold;
			owner.Components.FindComponent<Actor_WorldComponent>().RunJumpAnim = RunJumpAnim;
			owner.Components.FindComponent<Actor_WorldComponent>().AllowJumpDown = AllowJumpDown;
			owner.Components.FindComponent<Actor_WorldComponent>().AllowJumpDown = AllowJumpDown;
			owner.Components.FindComponent<Actor_WorldComponent>().AllowHorizontalMove = AllowHorizontalMove;
			// The run jump animation gets RunJumpSound; the jump and the actor's climb jump
			// animations get JumpSound.
			owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(JumpAnim,_jumpSoundList[0].JumpSound);
			owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(RunJumpAnim,_jumpSoundList[0].RunJumpSound);
			owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(
				owner.Components.FindComponent<Actor_WorldComponent>().ClimbJumpAnim,
				_jumpSoundList[0].JumpSound);
			
			// Set last, after the actor holds every jump setting, so the response can only run
			// against a configured actor.
			OnTriggered = MakeActorJump;
			return true;
		}

	}
}
