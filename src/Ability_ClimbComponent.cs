/*
 * Configures climbing for an actor: it holds climb speeds, a timeout, idle and jump animations,
 * per-step animation and sound lists and a sound entry. On registration it pushes all of them onto
 * the owner's Actor_WorldComponent. After that hand-off nothing is forwarded, so later changes to
 * these properties do not reach the actor. CopyTo carries every setting to a copied component, so
 * each copy registers with the same values.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.MathUtil;

namespace PlatformerStarter
{
    /// <summary>
    /// The climb ability allows an actor to move between the height of the two climb triggers.
    /// </summary>
    [TorqueXmlSchemaType()]
    class Ability_ClimbComponent : TorqueComponent
    {
        /// <summary>
        /// The speeds and the timeout are only stored here and copied into Actor_WorldComponent on
        /// registration. The defaults match the DefaultValue attributes beside them.
        /// </summary>
        protected float _climbUpSpeed = 25.0f;
        [TorqueXmlSchemaType(DefaultValue = "25")]
        public float ClimbUpSpeed
        {
            get { return _climbUpSpeed; }
            set { _climbUpSpeed = value; }
        }

        protected float _climbDownSpeed = 45.0f;
        [TorqueXmlSchemaType(DefaultValue = "45")]
        public float ClimbDownSpeed
        {
            get { return _climbDownSpeed; }
            set { _climbDownSpeed = value; }
        }

        protected float _climbTimeout = 0.25f;
        [TorqueXmlSchemaType(DefaultValue = "0.25")]
        public float ClimbTimeout
        {
            get { return _climbTimeout; }
            set { _climbTimeout = value; }
        }

        protected T2DAnimationData _climbIdleAnim;
        public T2DAnimationData ClimbIdleAnim
        {
            get { return _climbIdleAnim; }
            set { _climbIdleAnim = value; }
        }

        protected T2DAnimationData _climbJumpAnim;
        public T2DAnimationData ClimbJumpAnim
        {
            get { return _climbJumpAnim; }
            set { _climbJumpAnim = value; }
        }

        // the list of animations and sounds to play as the character climbs up
        protected List<Actor_WorldComponent.stepSound> _climbUpStepAnimations =
            new List<Actor_WorldComponent.stepSound>();

        /// <summary>
        /// The first entry with a non-null Animation becomes the actor's climb-up animation, and
        /// the whole list is also passed to SetStepAnimSound.
        /// </summary>
        public List<Actor_WorldComponent.stepSound> ClimbUpStepAnimations
        {
            get { return _climbUpStepAnimations; }
            set { _climbUpStepAnimations = value; }
        }

        // the list of animations and sounds to play as the character climbs down
        protected List<Actor_WorldComponent.stepSound> _climbDownStepAnimations =
            new List<Actor_WorldComponent.stepSound>();

        public List<Actor_WorldComponent.stepSound> ClimbDownStepAnimations
        {
            get { return _climbDownStepAnimations; }
            set { _climbDownStepAnimations = value; }
        }

        /// <summary>
        /// Only the first entry is read. _OnRegister adds an empty one when the list is empty, so
        /// indexing [0] stays in range.
        /// </summary>
        private List<soundList> _climbSoundList = new List<soundList>();
        public List<soundList> ClimbSounds
        {
            get { return _climbSoundList; }
            set { _climbSoundList = value; }
        }

        /// <summary>
        /// Copies all component data to a new object.
        /// </summary>
        /// <param name="obj">New object to copy data to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            // Lists and animation data are assigned by reference, so the copy shares the same List
            // instances with this component instead of holding its own.
            base.CopyTo(obj);
            Ability_ClimbComponent climb = obj as Ability_ClimbComponent;
            climb.ClimbUpStepAnimations = ClimbUpStepAnimations;
            climb.ClimbDownStepAnimations = ClimbDownStepAnimations;
            climb.ClimbIdleAnim = ClimbIdleAnim;
            climb.ClimbUpSpeed = ClimbUpSpeed;
            climb.ClimbDownSpeed = ClimbDownSpeed;
            climb.ClimbTimeout = ClimbTimeout;
            climb.ClimbSounds = ClimbSounds;
            climb.ClimbJumpAnim = ClimbJumpAnim;
        }

        /// <summary>
        /// Called when the component is registered so that the object can be initialized.
        /// </summary>
        /// <param name="owner">The object that owns this component.</param>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }

            #region soundlist
            // Guarantees that _climbSoundList[0] exists for the SetAnimSound calls below. The
            // added entry carries empty strings for both sounds.
            if (_climbSoundList.Count == 0)
            {
                _climbSoundList.Add(new soundList());
            }
            #endregion

            #region Climb Settings
            // Picks the first step entry that has an animation and skips null ones. For example,
            // entries [null, A, B] make A the climb-up animation. An empty or all-null list leaves
            // ClimbUpAnim untouched.
            foreach (Actor_WorldComponent.stepSound sound in ClimbUpStepAnimations)
            {
                if (sound.Animation == null)
                    continue;

                // The owner must carry an Actor_WorldComponent, because every FindComponent result
                // here is used directly.
                owner.Components.FindComponent<Actor_WorldComponent>().ClimbUpAnim = sound.Animation;
                break;
            }
            foreach (Actor_WorldComponent.stepSound sound in ClimbDownStepAnimations)
            {
                if (sound.Animation == null)
                    continue;

                owner.Components.FindComponent<Actor_WorldComponent>().ClimbDownAnim = sound.Animation;
                break;
            }
            // used by isclimbing.  
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityClimb = true;

            // set the climbing properties.
            owner.Components.FindComponent<Actor_WorldComponent>().ClimbUpSpeed = ClimbUpSpeed;
            owner.Components.FindComponent<Actor_WorldComponent>().ClimbDownSpeed = ClimbDownSpeed;
            owner.Components.FindComponent<Actor_WorldComponent>().ClimbTimeout = ClimbTimeout;
            owner.Components.FindComponent<Actor_WorldComponent>().ClimbIdleAnim = ClimbIdleAnim;
            owner.Components.FindComponent<Actor_WorldComponent>().ClimbJumpAnim = ClimbJumpAnim;

            // Pairs the idle and jump animations with the sound names from the first sound entry.
            owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(ClimbIdleAnim, _climbSoundList[0].ClimbIdleSound);
            owner.Components.FindComponent<Actor_WorldComponent>().SetAnimSound(ClimbJumpAnim, _climbSoundList[0].ClimbJumpSound);

            // Hands over each full step list, including entries skipped above because their
            // animation was null.
            owner.Components.FindComponent<Actor_WorldComponent>().SetStepAnimSound(_climbUpStepAnimations);
            owner.Components.FindComponent<Actor_WorldComponent>().SetStepAnimSound(_climbDownStepAnimations);
            #endregion


            return true;
        }

        /// <summary>
        /// Holds the sound names for the climb idle and jump animations. Both default to empty
        /// strings.
        /// </summary>
        public class soundList
        {
            protected string _climbJumpSound = "";
            protected string _climbIdleSound = "";
            public string ClimbIdleSound
            {
                get { return _climbIdleSound; }
                set { _climbIdleSound = value; }
            }

            public string ClimbJumpSound
            {
                get { return _climbJumpSound; }
                set { _climbJumpSound = value; }
            }
        }
    }
}
