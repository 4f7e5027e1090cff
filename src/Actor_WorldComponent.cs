/*
 * Extends the platformer actor with optional abilities, each switched on by an Ability flag:
 * jumping, climbing, crouching, grabbing, shooting, melee, gravity reversal and weightlessness,
 * boosting, actor swapping, falling damage, and death spawns, effects, events or scene changes.
 * Action methods check those flags and set shared fields such as _crouching, _boosting and
 * _swappingActors. The onGround, inAir and dead physics states read those fields on each update to
 * change velocity and rotation. The nested animation manager's states pick the next animation and
 * call back into the component when a respawn, melee swing or swap animation ends.
 */
#region Using Statements

using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;


using GarageGames.Torque.Sim;

using Microsoft.Xna.Framework;
#endregion

namespace PlatformerStarter
{
    // Each TorqueXmlSchemaField entry names one actor setting and sets ExportField = false, which
    // keeps that setting out of this type's exported schema. The settings are still read and
    // written through base members such as JumpForce and MaxGroundNormalY.
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "MaxVelocity", ExportField = false)]
    [TorqueXmlSchemaField(Name = "GroundAccel", ExportField = false)]
    [TorqueXmlSchemaField(Name = "GroundDecel", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MaxMoveSpeed", ExportField = false)]
    [TorqueXmlSchemaField(Name = "AirAccel", ExportField = false)]
    [TorqueXmlSchemaField(Name = "AirDecel", ExportField = false)]
    [TorqueXmlSchemaField(Name = "JumpForce", ExportField = false)]
    [TorqueXmlSchemaField(Name = "JumpAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "JumpTimeThreshold", ExportField = false)]
    [TorqueXmlSchemaField(Name = "AllowJumpDown", ExportField = false)]
    [TorqueXmlSchemaField(Name = "JumpDownTimeout", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbJumpAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbUpAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbDownAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbUpSpeed", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbDownSpeed", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbJumpCoefficient", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbTimeout", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ClimbIdleAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "LadderAttachXThreshold", ExportField = false)]
    [TorqueXmlSchemaField(Name = "AllowRespawn", ExportField = false)]
    [TorqueXmlSchemaField(Name = "RunStepAnimations", ExportField = false)]
    [TorqueXmlSchemaField(Name = "GroundCheckYThreshold", ExportField = false)]
    [TorqueXmlSchemaField(Name = "GroundYBuffer", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MaxGroundNormalY", ExportField = false)]
    [TorqueXmlSchemaField(Name = "Health", ExportField = false)]
    [TorqueXmlSchemaField(Name = "Armor", ExportField = false)]
    [TorqueXmlSchemaField(Name = "DamageTimeout", ExportField = false)]
    [TorqueXmlSchemaField(Name = "Lives", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ScaleRunAnimBySpeed", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MinRunAnimSpeed", ExportField = false)]
    [TorqueXmlSchemaField(Name = "RunAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "RunJumpAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "RunFallAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "SlideAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ActionAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "AnimationTransitions", ExportField = false)]
    public class Actor_WorldComponent : ActorComponent
    {
        #region Member Variables
        #region Bool

        // Every ability flag defaults to false, and CopyTo copies all of them to clones except
        // AbilityBoost and AbilityFallingDamage. Without this flag, Jump and JumpDown return at
        // once, so neither the base jump nor the horizontal stop in JumpDown runs.
        protected bool _abilityJump = false;
        [XmlIgnore]
        public bool AbilityJump
        {
            get
            {
                return _abilityJump;
            }
            set
            {
                _abilityJump = value;
            }
        }

        // Read by _updateClimbing: when false, the base climbing update is skipped entirely for
        // this actor.
        protected bool _abilityClimb = false;
        [XmlIgnore]
        public bool AbilityClimb
        {
            get
            {
                return _abilityClimb;
            }
            set
            {
                _abilityClimb = value;
            }
        }

        // Without this flag, Crouch only forces _crouching to false. The collision polygon is left
        // as it is, including a polygon still shrunk by an earlier crouch.
        protected bool _abilityCrouch = false;
        [XmlIgnore]
        public bool AbilityCrouch
        {
            get
            {
                return _abilityCrouch;
            }
            set
            {
                _abilityCrouch = value;
            }
        }

        // Gates OnCollision's recording of a grab target. Grab and Drop do not check it
        // themselves, and _die calls Drop only when it is set.
        protected bool _abilityGrab = false;
        [XmlIgnore]
        public bool AbilityGrab
        {
            get
            {
                return _abilityGrab;
            }
            set
            {
                _abilityGrab = value;
            }
        }

        // Checked first in Shoot. _respawn also uses it to decide whether to reset the inventory
        // slots.
        protected bool _abilityShoot = false;
        [XmlIgnore]
        public bool AbilityShoot
        {
            get
            {
                return _abilityShoot;
            }
            set
            {
                _abilityShoot = value;
            }
        }

        // Gates both MeleeAttack and FinishMeleeAttack. Clearing it during a swing makes
        // FinishMeleeAttack return early, leaving the mounted melee object and _meleeAttacking as
        // they are.
        protected bool _abilityMelee = false;
        [XmlIgnore]
        public bool AbilityMelee
        {
            get
            {
                return _abilityMelee;
            }
            set
            {
                _abilityMelee = value;
            }
        }

        // ReverseGravity returns early without this flag unless called with overrideAbility, as
        // _die does. The sticky-surface flip in ResolveActorCollision needs this flag together
        // with GravitySticky.
        protected bool _abilityReverseGravity = false;
        [XmlIgnore]
        public bool AbilityReverseGravity
        {
            get
            {
                return _abilityReverseGravity;
            }
            set
            {
                _abilityReverseGravity = value;
            }
        }

        // Required by all three SwapActors overloads, including the one that only records a
        // default swap target.
        protected bool _abilitySwapActors = false;
        [XmlIgnore]
        public bool AbilitySwapActors
        {
            get
            {
                return _abilitySwapActors;
            }
            set
            {
                _abilitySwapActors = value;
            }
        }

        // Together with a non-null DeathSpawnObject, makes _die spawn that object, either at once
        // or after SpawnOnDeathDelay.
        protected bool _abilitySpawnOnDeath = false;
        [XmlIgnore]
        public bool AbilitySpawnOnDeath
        {
            get
            {
                return _abilitySpawnOnDeath;
            }
            set
            {
                _abilitySpawnOnDeath = value;
            }
        }

        // Enables the damaged, death and spawn particle effects. Each effect is spawned mounted to
        // its own link point, and only when its effect object is set.
        protected bool _abilityParticleFX = false;
        [XmlIgnore]
        public bool AbilityParticleFX
        {
            get
            {
                return _abilityParticleFX;
            }
            set
            {
                _abilityParticleFX = value;
            }
        }

        // Used in two places. _respawn changes scene, or exits the game, once no lives remain.
        // WorldDieState starts the death scene when respawning is not allowed.
        protected bool _abilityChangeSceneOnDeath = false;
        [XmlIgnore]
        public bool AbilityChangeSceneOnDeath
        {
            get
            {
                return _abilityChangeSceneOnDeath;
            }
            set
            {
                _abilityChangeSceneOnDeath = value;
            }
        }

        // When this is false, ApplyBoost clears _boosting and returns, so the physics states never
        // apply BoostForce.
        protected bool _abilityBoost = false;
        [XmlIgnore]
        public bool AbilityBoost
        {
            get
            {
                return _abilityBoost;
            }
            set
            {
                _abilityBoost = value;
            }
        }

        // The fall animation states record a start position only when this is set. _postUpdate
        // then applies FallDamage on landing if the drop exceeded FallDamageDistance.
        protected bool _abilityFallingDamage = false;
        [XmlIgnore]
        public bool AbilityFallingDamage
        {
            get
            {
                return _abilityFallingDamage;
            }
            set
            {
                _abilityFallingDamage = value;
            }
        }

        // Gates EngageGravity and DisengageGravity. The dead physics state undoes weightlessness
        // without checking this flag.
        protected bool _abilityManipGravity = false;
        [XmlIgnore]
        public bool AbilityManipGravity
        {
            get
            {
                return _abilityManipGravity;
            }
            set
            {
                _abilityManipGravity = value;
            }
        }

        // Facing direction, updated only by MoveLeft and MoveRight. It sets the projectile's
        // direction, the sign of the boost's X force and the direction EngageGravity rotates back
        // upright. It is also handed on to the actor created by a swap.
        protected bool _lastMoveRight = true;
        // Set by Crouch. While it is true, the ground physics state clamps horizontal move speed
        // to MaxCrouchWalkSpeed and chooses between the crouch and crouchWalk animation states by
        // whether the actor is moving.
        protected bool _crouching = false;
        // Cleared by _respawnAnimFinished. While it is true, the dead physics state skips its
        // update, and its Execute keeps the actor in the dead state even when alive.
        protected bool _spawning = false;
        // Set by MeleeAttack and cleared by FinishMeleeAttack. While it is true, both Shoot and
        // MeleeAttack refuse to start.
        protected bool _meleeAttacking = false;
        // Set when a swap animation starts. It blocks jumping, crouching, shooting, melee,
        // boosting, further swaps and weightless-gravity changes. While it holds, the physics
        // states zero the move speed, and in the air also the velocity. Nothing in this class
        // resets it; _actorSwapAnimFinished marks this actor for deletion instead.
        protected bool _swappingActors = false;
        // Set by Shoot and cleared when the shoot animation state exits. It blocks further shots
        // and makes the ground state hold move speed at zero, so the actor stands still while
        // firing on the ground.
        protected bool _shootAttacking = false;
        // When true, the projectile's Actor_WorldComponent receives half of this actor's move
        // speed, with X turned to the facing direction, as inherited velocity.
        protected bool _shootInheritVelocity = false;
        // Shared by Shoot and MeleeAttack. Before the first attack, an attack is allowed while the
        // engine clock is still below the cooldown, even though the elapsed-time test fails
        // against a last time of zero. After the first attack, only the elapsed-time test applies.
        protected bool _firstAttack = false;

        // When false, MeleeAttack still spawns and mounts the melee object but sets its
        // VisibilityLevel to 0.
        protected bool _meleeVisible = true;

        // Set by OnCollision when a grabbable object is touched and nothing is mounted at the grab
        // link point. Grab acts only while it is true and Drop only while it is false, so it has
        // to be cleared through the property between a grab and a drop. TorqueCloneIgnore keeps
        // clones from copying it.
        protected bool _grabCollide = false;
        [XmlIgnore]
        [TorqueCloneIgnore]
        public bool GrabCollide
        {
            get
            {
                return _grabCollide;
            }
            set
            {
                _grabCollide = value;
            }
        }

        // Used with AbilityReverseGravity. ResolveActorCollision flips gravity when a non-floor
        // surface with positive normal Y is hit, and flips it back on a surface with negative
        // normal Y once flipped.
        protected bool _gravitySticky = false;
        [XmlIgnore]
        public bool GravitySticky
        {
            get
            {
                return _gravitySticky;
            }
            set
            {
                _gravitySticky = value;
            }
        }
        // Set after a sticky flip, and by the flipped-gravity ground probe when GravitySticky and
        // GravityFlipY are both on. While it is set, animation states negate the Y velocity they
        // test. It is cleared by normal-gravity ground contact, by entering the fall states, or by
        // the second sticky flip.
        protected bool _gravityStickyReady = false;

        // When true, ReverseGravity also negates the jump force and _actorMaxY and mirrors the
        // sprite vertically. While gravity is flipped, the ground probe then accepts only contacts
        // with positive normal Y.
        protected bool _gravityFlipY = false;
        [XmlIgnore]
        public bool GravityFlipY
        {
            get
            {
                return _gravityFlipY;
            }
            set
            {
                _gravityFlipY = value;
            }
        }
        // Toggled only by ReverseGravity, so it tracks whether gravity is currently inverted. It
        // selects the mirrored floor test in ResolveActorCollision and the mirrored probe in
        // _testGroundPolyMove. _die reads it to restore normal gravity.
        protected bool _gravityFlipped = false;

        // True while standing; false while the shrunk crouch collision is installed. Crouch()
        // flips it exactly once per transition, so repeated calls with the same value do not
        // shrink the polygon twice.
        protected bool _isStanding = true;

        protected bool _isJumping = false;

        // When false, CanMove cancels horizontal velocity during jump animations, and JumpDown
        // stops horizontal movement before calling the base.
        protected bool _allowHorizontalMove = true;
        [XmlIgnore]
        public bool AllowHorizontalMove
        {
            get
            {
                return _allowHorizontalMove;
            }
            set
            {
                _allowHorizontalMove = value;
            }
        }

        // _boosting is the request the physics states act on in each update. _isBoosted marks a
        // boost window that starts at _lastBoostTime and lasts until ApplyBoost ends it and stamps
        // _lastBoostEndTime.
        protected bool _boosting = false;
        protected bool _isBoosted = false;

        #endregion

        #region Float
        // Upper bound on the size of the horizontal move speed while crouching. With 50, a move
        // speed of -120 is clamped to -50.
        protected float _maxCrouchWalkSpeed = 50.0f;
        [XmlIgnore]
        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float MaxCrouchWalkSpeed
        {
            get
            {
                return _maxCrouchWalkSpeed;
            }
            set
            {
                _maxCrouchWalkSpeed = value;
            }
        }

        // Both values are engine-clock milliseconds; _shootSpawnTimeout is the minimum gap between
        // shots.
        protected float _lastShootSpawnTime;
        protected float _shootSpawnTimeout;
        [XmlIgnore]
        public float TimeBetweenShots
        {
            get
            {
                return _shootSpawnTimeout / 1000.0f;
            }
            set
            {
                // The value is given in seconds and stored in milliseconds, to match TorqueTime.
                // The getter turns the stored value back into seconds.
                _shootSpawnTimeout = value * 1000.0f;
            }
        }

        // _shootForce scales ShootDirection to give a projectile's velocity, and _deathSpawnForce
        // scales DeathSpawnVector in the same way.
        protected float _shootForce;
        protected float _deathSpawnForce;
        // _shootAmmo mirrors the matching inventory slot after each UpdateAmmo call. _baseAmmo
        // holds the first non-zero value seen in that slot, and _respawn restores the slot to it.
        protected float _shootAmmo = 0;
        protected float _baseAmmo = 0;

        // Minimum gap between melee attacks, in milliseconds, compared with the time since
        // _lastMeleeTime.
        protected float _meleeAttackTimeout;
        [XmlIgnore]
        public float TimeBetweenMeleeAttacks
        {
            get
            {
                return _meleeAttackTimeout / 1000.0f;
            }
            set
            {
                // Seconds in, milliseconds stored, as with TimeBetweenShots. The getter returns
                // seconds.
                _meleeAttackTimeout = value * 1000.0f;
            }
        }
        protected float _lastMeleeTime = 0;

        // The two timestamps are engine-clock milliseconds, while _boostDuration and _boostTimeout
        // are seconds that ApplyBoost multiplies by 1000. A _lastBoostTime of 0 means no boost has
        // started and lifts both limits. A duration or timeout of 0 turns that limit off.
        protected float _lastBoostTime = 0;
        protected float _lastBoostEndTime = 0;
        protected float _boostDuration = 0;
        protected float _boostTimeout = 0;

        // _fallDamageDistance is compared with the absolute vertical distance between the recorded
        // fall start and the landing position. _fallDamage is the amount passed to TakeDamage.
        protected float _fallDamageDistance = 0;
        protected float _fallDamage = 0;

        // Holds the Y coordinate of each collision polygon vertex, in vertex order. _OnRegister
        // fills it only when an Ability_CrouchComponent is present. Crouch copies the values back
        // by index when standing; with an empty list, standing reinstalls the shrunk polygon
        // unchanged.
        private List<float> _initCrouchY = new List<float>();

        // Values saved by the first DisengageGravity call of a weightless period. The dead physics
        // state restores them; EngageGravity does not read them.
        protected float _gravityWas;
        protected float _airDecelWas;
        protected float _airAccelWas;

        protected float _angularVelocity = 5.0f;
        [TorqueXmlSchemaType(DefaultValue = "5")]
        public float AngularVelocity
        {
            get
            {
                return _angularVelocity;
            }
            set
            {
                _angularVelocity = value;
            }
        }

        // Degrees added to or subtracted from the rotation on each physics update while
        // _resetOrientation is non-zero. With 10, a positive reset starting at rotation 0 reaches
        // 360 and snaps back to 0 after 36 updates.
        protected float _resetAngularVelocity = 10.0f;
        [TorqueXmlSchemaType(DefaultValue = "10")]
        public float ResetAngularVelocity
        {
            get
            {
                return _resetAngularVelocity;
            }
            set
            {
                _resetAngularVelocity = value;
            }
        }

        // When a weightless actor's velocity is exactly zero, the in-air state sets it to (0,
        // -NudgeVelocity), so the actor does not come to rest.
        protected float _nudgeVelocity = 1.0f;
        [TorqueXmlSchemaType(DefaultValue = "1")]
        public float NudgeVelocity
        {
            get
            {
                return _nudgeVelocity;
            }
            set
            {
                _nudgeVelocity = value;
            }
        }

        protected int _runStepFrame = -1;
        protected int _climbStepFrame = -1;

        // 0 means no reset; 1 turns the actor in the positive direction until rotation reaches
        // 360; -1 turns it the other way until rotation reaches 0. A completed reset clears
        // _isWeightless. While the actor is weightless, the move and stop overrides act only while
        // a reset is running.
        protected int _resetOrientation = 0;
        // Set by DisengageGravity and cleared when a rotation reset completes or by the dead
        // state. While it is true, Jump is refused, collisions mirror velocity instead of
        // cancelling it, and the inertia animation state does not leave.
        protected bool _isWeightless = false;

        // Set true by DisengageGravity and false by EngageGravity.
        [XmlIgnore]
        public bool Inertia
        {
            get;
            set;
        }

        #endregion

        // When a link point name is empty or the actor lacks that link point, Shoot and
        // MeleeAttack create it at the actor's centre. An empty name becomes shootLink or
        // meleeLink.
        protected string _shootLinkPoint = "";
        protected string _meleeLinkPoint = "";
        // Name of the inventory slot that holds ammunition. Empty or null means shots need no
        // ammunition.
        protected string _ammoInventory = "";
        // Scene started when lives run out or the actor cannot respawn. When it is empty or null,
        // _respawn exits the game instead.
        protected string _deathScene = "";
        protected string _deathSpawnSound = "";
        protected string _grabSound = "";
        protected string _dropSound = "";
        protected string _grabLinkPoint = "";
        protected string _defaultSwapActorsSound = "";

        // _OnRegister makes the first entry that has an animation the base RunAnim. Every entry
        // that has both an animation and a sound is registered as a step sound.
        protected List<stepSound> _runStepAnimations = new List<stepSound>();
        // Only index 0 is read. _OnRegister adds an empty soundList when the list is empty, so
        // _initAnimationManager can index it.
        protected List<soundList> _actorSounds = new List<soundList>(1);
        // Only index 0 is read, by _die, _tookDamage and _respawnAnimFinished. _OnRegister adds an
        // empty entry when the list is empty, and an empty name posts no event.
        protected List<callEvents> _events = new List<callEvents>(1);

        // _boostForce is added to velocity on each boosting update, and ApplyBoost refuses to
        // boost with a zero vector. Only the Y component of _crouchCollisionPercent is used.
        protected Vector2 _boostForce;
        protected Vector2 _deathSpawnVector;
        protected Vector2 _shootVector;
        protected Vector2 _crouchCollisionPercent;
        protected Vector2 _startCollision;
        // Recorded by the fall animation states and cleared on landing by _postUpdate and by _die.
        // Vector2.Zero means no fall is being tracked, so a fall that starts exactly at the origin
        // is not recorded.
        protected Vector2 _fallPosition;

        protected T2DCollisionImage _initCollisionImages;

        // Object types this actor can grab. OnCollision tests the other object against them, Grab
        // removes them from the actor's CollidesWith mask, and Drop adds them back.
        protected TorqueObjectType _grabTypes = new TorqueObjectType();

        protected T2DAnimationData _crouchWalkAnim;
        [XmlIgnore]
        public T2DAnimationData CrouchWalkAnim
        {
            get
            {
                return _crouchWalkAnim;
            }
            set
            {
                _crouchWalkAnim = value;
            }
        }

        protected T2DAnimationData _crouchAnim;
        [XmlIgnore]
        public T2DAnimationData CrouchAnim
        {
            get
            {
                return _crouchAnim;
            }
            set
            {
                _crouchAnim = value;
            }
        }

        // Played by SpawnState, the first animation state. When it is null, SpawnState completes
        // the spawn on its first Execute.
        protected T2DAnimationData _spawnAnim;
        public T2DAnimationData SpawnAnim
        {
            get
            {
                return _spawnAnim;
            }
            set
            {
                _spawnAnim = value;
            }
        }

        // When set, _initAnimationManager installs it as the transition from fall and runFall into
        // idle and run.
        protected T2DAnimationData _landAnim;
        public T2DAnimationData LandingAnim
        {
            get
            {
                return _landAnim;
            }
            set
            {
                _landAnim = value;
            }
        }

        protected T2DAnimationData _shootAnim;
        [XmlIgnore]
        public T2DAnimationData ShootAnim
        {
            get
            {
                return _shootAnim;
            }
            set
            {
                _shootAnim = value;
            }
        }

        protected T2DAnimationData _meleeAnim;
        [XmlIgnore]
        public T2DAnimationData MeleeAnim
        {
            get
            {
                return _meleeAnim;
            }
            set
            {
                _meleeAnim = value;
            }
        }

        // Played by SwapActorState. When it is null, the swap completes on that state's first
        // Execute.
        protected T2DAnimationData _swapActorsAnim;
        [XmlIgnore]
        public T2DAnimationData SwapActorsAnim
        {
            get
            {
                return _swapActorsAnim;
            }
            set
            {
                _swapActorsAnim = value;
            }
        }
        // Set only through the makeDefault overload of SwapActors. The parameterless SwapActors
        // switches to it whenever a default actor exists.
        protected T2DAnimationData _defaultSwapActorsAnim;

        protected T2DAnimationData _boostAnim;
        [XmlIgnore]
        public T2DAnimationData BoostAnim
        {
            get
            {
                return _boostAnim;
            }
            set
            {
                _boostAnim = value;
            }
        }

        protected T2DAnimationData _inertiaAnim;
        [XmlIgnore]
        public T2DAnimationData InertiaAnim
        {
            get
            {
                return _inertiaAnim;
            }
            set
            {
                _inertiaAnim = value;
            }
        }

        // Particle effects are spawned through SpawnObject and mounted at their link point, so
        // they follow the actor. Each link point name defaults to empty.
        protected T2DParticleEffect _deathEffect;
        [XmlIgnore]
        public T2DParticleEffect OnDeathEffect
        {
            get
            {
                return _deathEffect;
            }
            set
            {
                _deathEffect = value;
            }
        }

        protected T2DParticleEffect _damagedEffect;
        [XmlIgnore]
        public T2DParticleEffect OnDamagedEffect
        {
            get
            {
                return _damagedEffect;
            }
            set
            {
                _damagedEffect = value;
            }
        }

        protected T2DParticleEffect _spawnEffect;
        [XmlIgnore]
        public T2DParticleEffect OnSpawnEffect
        {
            get
            {
                return _spawnEffect;
            }
            set
            {
                _spawnEffect = value;
            }
        }

        protected string _deathFXLinkPoint = "";
        [XmlIgnore]
        public string OnDeathEffectLinkPoint
        {
            get
            {
                return _deathFXLinkPoint;
            }
            set
            {
                _deathFXLinkPoint = value;
            }
        }

        protected string _damagedFXLinkPoint = "";
        [XmlIgnore]
        public string OnDamagedEffectLinkPoint
        {
            get
            {
                return _damagedFXLinkPoint;
            }
            set
            {
                _damagedFXLinkPoint = value;
            }
        }

        protected string _spawnFXLinkPoint = "";
        [XmlIgnore]
        public string OnSpawnEffectLinkPoint
        {
            get
            {
                return _spawnFXLinkPoint;
            }
            set
            {
                _spawnFXLinkPoint = value;
            }
        }

        [XmlIgnore]
        public string ShootLinkPoint
        {
            get
            {
                return _shootLinkPoint;
            }
            set
            {
                _shootLinkPoint = value;
            }
        }

        [XmlIgnore]
        public string MeleeLinkPoint
        {
            get
            {
                return _meleeLinkPoint;
            }
            set
            {
                _meleeLinkPoint = value;
            }
        }

        [XmlIgnore]
        public string AmmoInventoryName
        {
            get
            {
                return _ammoInventory;
            }
            set
            {
                _ammoInventory = value;
            }
        }

        // Template cloned for every shot. The clone must carry an Actor_WorldComponent, because
        // _spawnProjectile calls MoveLeft or MoveRight on it without a null check.
        protected T2DSceneObject _shootSpawnObject;
        [XmlIgnore]
        public T2DSceneObject ShootSpawnObject
        {
            get
            {
                return _shootSpawnObject;
            }
            set
            {
                _shootSpawnObject = value;
            }
        }

        [XmlIgnore]
        public Vector2 DeathSpawnVector
        {
            get
            {
                return _deathSpawnVector;
            }
            set
            {
                _deathSpawnVector = value;
            }
        }

        [XmlIgnore]
        public float DeathSpawnForce
        {
            get
            {
                return _deathSpawnForce;
            }
            set
            {
                _deathSpawnForce = value;
            }
        }

        [XmlIgnore]
        public Vector2 ShootDirection
        {
            get
            {
                return _shootVector;
            }
            set
            {
                _shootVector = value;
            }
        }

        [XmlIgnore]
        public float ShootForce
        {
            get
            {
                return _shootForce;
            }
            set
            {
                _shootForce = value;
            }
        }

        // Template cloned for every melee attack. FinishMeleeAttack kills the clone through its
        // Actor_WorldComponent, so the template needs one.
        [XmlIgnore]
        public T2DSceneObject MeleeSpawnObject
        {
            get
            {
                return _meleeSpawnObject;
            }
            set
            {
                _meleeSpawnObject = value;
            }
        }

        // Template cloned by _spawnObjectOnDeath and launched along DeathSpawnVector times
        // DeathSpawnForce.
        [XmlIgnore]
        public T2DSceneObject DeathSpawnObject
        {
            get
            {
                return _deathSpawnObject;
            }
            set
            {
                _deathSpawnObject = value;
            }
        }

        [XmlIgnore]
        public string DeathScene
        {
            get
            {
                return _deathScene;
            }
            set
            {
                _deathScene = value;
            }
        }

        // Template for the actor to become. The three-argument SwapActors refuses targets without
        // an Actor_WorldComponent, and _actorSwapAnimFinished reads that component from the clone.
        [XmlIgnore]
        public T2DSceneObject SwapActor
        {
            get
            {
                return _swapActor;
            }
            set
            {
                _swapActor = value;
            }
        }
        public List<stepSound> RunStepAnimations
        {
            get
            {
                return _runStepAnimations;
            }
            set
            {
                _runStepAnimations = value;
            }
        }

        public List<soundList> ActorSounds
        {
            get
            {
                return _actorSounds;
            }
            set
            {
                _actorSounds = value;
            }
        }

        public List<callEvents> CallEvents
        {
            get
            {
                return _events;
            }
            set
            {
                _events = value;
            }
        }

        [XmlIgnore]
        public string DeathSpawnSound
        {
            get
            {
                return _deathSpawnSound;
            }
            set
            {
                _deathSpawnSound = value;
            }
        }

        [XmlIgnore]
        public bool InheritVelocityOnShoot
        {
            get
            {
                return _shootInheritVelocity;
            }
            set
            {
                _shootInheritVelocity = value;
            }
        }
        // The melee template behind MeleeSpawnObject and the swap template behind SwapActor.
        protected T2DSceneObject _meleeSpawnObject;
        protected T2DSceneObject _swapActor;
        // _defaultSwapActor is the actor the parameterless SwapActors falls back to.
        protected T2DSceneObject _defaultSwapActor;
        // The template this actor was made from by a swap, so a repeated swap into the same actor
        // is refused.
        protected T2DSceneObject _currentSwapActor;
        protected T2DSceneObject _deathSpawnObject;
        // The target recorded by OnCollision, mounted by Grab and released by Drop.
        protected T2DSceneObject _grabbedObject;

        [XmlIgnore]
        public string GrabSound
        {
            get
            {
                return _grabSound;
            }
            set
            {
                _grabSound = value;
            }
        }

        [XmlIgnore]
        public string DropSound
        {
            get
            {
                return _dropSound;
            }
            set
            {
                _dropSound = value;
            }
        }

        [XmlIgnore]
        public string GrabLinkPoint
        {
            get
            {
                return _grabLinkPoint;
            }
            set
            {
                _grabLinkPoint = value;
            }
        }

        [XmlIgnore]
        public TorqueObjectType GrabTypes
        {
            get
            {
                return _grabTypes;
            }
            set
            {
                _grabTypes = value;
            }
        }

        [XmlIgnore]
        public Vector2 BoostForce
        {
            get
            {
                return _boostForce;
            }
            set
            {
                _boostForce = value;
            }
        }

        [XmlIgnore]
        public float BoostDuration
        {
            get
            {
                return _boostDuration;
            }
            set
            {
                _boostDuration = value;
            }
        }

        [XmlIgnore]
        public float BoostTimeout
        {
            get
            {
                return _boostTimeout;
            }
            set
            {
                _boostTimeout = value;
            }
        }

        [XmlIgnore]
        public float FallDamageDistance
        {
            get
            {
                return _fallDamageDistance;
            }
            set
            {
                _fallDamageDistance = value;
            }
        }

        [XmlIgnore]
        public float FallDamage
        {
            get
            {
                return _fallDamage;
            }
            set
            {
                _fallDamage = value;
            }
        }

        // Only the Y component is used: each vertex whose Y is smaller than the largest Y moves
        // this fraction of the way toward it. 0 keeps the shape, and 1 collapses all Y values onto
        // the largest.
        [XmlIgnore]
        public Vector2 CrouchCollisionPercent
        {
            get
            {
                return _crouchCollisionPercent;
            }
            set
            {
                _crouchCollisionPercent = value;
            }
        }

        [XmlIgnore]
        public bool MeleeVisible
        {
            get
            {
                return _meleeVisible;
            }
            set
            {
                _meleeVisible = value;
            }
        }

        // Delay before the death spawn, counted down by the elapsed value passed to _postUpdate. A
        // value of 0 or less makes _die spawn at once.
        [XmlIgnore]
        public float SpawnOnDeathDelay
        {
            get
            {
                return _spawnOnDeathDelay;
            }
            set
            {
                _spawnOnDeathDelay = value;
            }
        }

        // Delay between the start of the shoot animation and the projectile appearing, counted
        // down in the same way. A value of 0 or less makes Shoot spawn at once.
        [XmlIgnore]
        public float SpawnProjectileDelay
        {
            get
            {
                return _spawnProjectileDelay;
            }
            set
            {
                _spawnProjectileDelay = value;
            }
        }
        #endregion

        #region Accessor Methods
        // Releases the grabbed object, acting only when an object is recorded and _grabCollide is
        // false. The object is dismounted and forgotten, the drop sound plays, and the grab types
        // go back into this actor's collision mask, so the two can collide again.
        public virtual void Drop()
        {
            if (_grabbedObject == null || _grabCollide == true)
            {
                return;
            }
            else
            {
                _grabbedObject.Dismount();
                _grabbedObject = null;
                _playSound(this._dropSound);
                _actor.Collision.CollidesWith += _grabTypes;
            }
        }

        // Mounts the object recorded by OnCollision at the grab link point and plays the grab
        // sound. It then removes the grab types from CollidesWith, so the carried object stops
        // colliding with its carrier; Drop undoes that last step. It does nothing unless
        // OnCollision has set _grabCollide.
        public virtual void Grab()
        {
            if (_grabbedObject == null || _grabCollide == false)
            {
                return;
            }

            _grabbedObject.Mount(_actor, this._grabLinkPoint, true);
            _playSound(this._grabSound);
            _actor.Collision.CollidesWith -= _grabTypes;
        }

        // Called by the in-air physics state on every update. When horizontal movement is disabled
        // and either the current or the previous animation state is jump or runJump, it cancels
        // horizontal velocity, horizontal inherited velocity and horizontal input, so jumps move
        // only vertically.
        public virtual void CanMove()
        {
            if (_allowHorizontalMove == false)
            {
                if (_animationManager.PreviousState.StateName == "jump" ||
                    _animationManager.PreviousState.StateName == "runJump" ||
                    _animationManager.CurrentState.StateName == "jump" ||
                    _animationManager.CurrentState.StateName == "runJump")
                {
                    _inheritedVelocity = new Vector2(0.0f, _inheritedVelocity.Y);

                    _actor.Physics.Velocity = new Vector2(0.0f, _actor.Physics.Velocity.Y);

                    this.HorizontalStop();
                }
            }
        }

        // Input is ignored while the actor is weightless unless a rotation reset is running. Not
        // weightless, or a reset in progress, lets the call through; weightless with
        // _resetOrientation 0 drops it. The same test guards the other move and stop overrides
        // below.
        public override void MoveLeft()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.MoveLeft();

                _lastMoveRight = false;
            }
        }

        public override void MoveRight()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.MoveRight();

                _lastMoveRight = true;
            }
        }
        public override void MoveUp()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.MoveUp();
            }
        }

        public override void MoveDown()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.MoveDown();
            }
        }

        public override void HorizontalStop()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.HorizontalStop();
            }
        }

        public override void VerticalStop()
        {
            if (_isWeightless == false || _resetOrientation != 0)
            {
                base.VerticalStop();
            }
        }

        // Unlike the move overrides, this refuses a weightless actor even while a rotation reset
        // runs.
        public override void Jump()
        {
            if (!_abilityJump || _swappingActors)
            {
                return;
            }

            if (!_isWeightless)
            {
                base.Jump();
            }
        }

        // JumpDown has no weightless check. When horizontal movement is disallowed, the horizontal
        // stop runs first, so the jump down starts without horizontal input.
        public override void JumpDown()
        {
            if (!_abilityJump || _swappingActors)
            {
                return;
            }

            if (!_allowHorizontalMove)
            {
                HorizontalStop();
            }

            base.JumpDown();
        }

        // Shrinks or restores the collision polygon when crouching starts or stops, and
        // _isStanding makes each change happen once. Shrinking moves every vertex whose Y is below
        // the largest Y toward it by CrouchCollisionPercent.Y. For example, Y values -1, 0, 1 with
        // 0.5 become 0, 0.5, 1, which halves the height. Standing copies the values saved in
        // _initCrouchY back by index. Both paths edit a clone of collision image 0 and install it
        // in place of the original.
        public virtual void Crouch(bool value)
        {
            if (_abilityCrouch == true && _swappingActors == false)
            {
                _crouching = value;

                // if our actor is crouched...
                if (_crouching == false && _isStanding == false)
                {
                    // ..make it stand up
                    _isStanding = true;

                    T2DPolyImage crouchCollision = _actor.Collision.Images[0].Clone() as T2DPolyImage;

                    for (int i = 0; i < _initCrouchY.Count; i++)
                    {
                        crouchCollision.CollisionPoly[i].Y = _initCrouchY[i];
                    }

                    _actor.Collision.RemoveImage(_actor.Collision.Images[0]);
                    _actor.Collision.InstallImage(crouchCollision);
                }
                else if (_crouching == true && _isStanding == true)
                {
                    _isStanding = false;

                    // max starts at 0, so when every vertex has a negative Y, all vertices move
                    // toward Y = 0 rather than toward the largest vertex.
                    float max = 0.0f;
                    T2DPolyImage crouchCollision = _actor.Collision.Images[0].Clone() as T2DPolyImage;

                    for (int i = 0; i < crouchCollision.CollisionPoly.Length; i++)
                    {
                        if (crouchCollision.CollisionPoly[i].Y > max)
                        {
                            max = crouchCollision.CollisionPoly[i].Y;
                        }
                    }

                    for (int i = 0; i < crouchCollision.CollisionPoly.Length; i++)
                    {
                        if (crouchCollision.CollisionPoly[i].Y < max)
                        {
                            float newY = crouchCollision.CollisionPoly[i].Y + (max - crouchCollision.CollisionPoly[i].Y) * _crouchCollisionPercent.Y;

                            crouchCollision.CollisionPoly[i].Y = newY;
                        }
                    }

                    _actor.Collision.RemoveImage(_actor.Collision.Images[0]);
                    _actor.Collision.InstallImage(crouchCollision);
                }
            }
            else
            {
                _crouching = false;
            }
        }

        // Inverts gravity. Gravity, the recorded ground contact Y and _gravityFlipped are flipped
        // every time; with GravityFlipY, the jump force, _actorMaxY and the sprite's FlipY are
        // flipped too. Each change is its own inverse, so two calls return to the start. _die
        // calls it with overrideAbility to undo a flip even when the ability is off.
        public virtual void ReverseGravity(bool overrideAbility)
        {
            if (_abilityReverseGravity == false && overrideAbility == false)
            {
                return;
            }

            _gravity = -_gravity;

            _groundContactPosition.Y = -_groundContactPosition.Y;

            _gravityFlipped = !_gravityFlipped;

            if (_gravityFlipY == true)
            {
                _jumpForce = -_jumpForce;
                _actorMaxY = -_actorMaxY;
                _actor.FlipY = !_actor.FlipY;
            }
        }

        // Creates one projectile from ShootSpawnObject, called by Shoot directly or by _postUpdate
        // after SpawnProjectileDelay. The clone is placed at the shoot link point in world space
        // and turned to match facing. It is given ShootDirection times ShootForce as velocity, and
        // optionally inherited speed, then tagged as spawned and registered. For example,
        // direction (1, 0), force 300, facing left gives velocity (-300, 0).
        protected void _spawnProjectile()
        {
            // shoot at a point specified by a clone of the shootSpawnObject and the actor's orientation
            T2DSceneObject projectile = _shootSpawnObject.Clone() as T2DSceneObject;

            // make sure we have a link point to shoot from.
            if (!_actor.LinkPoints.HasLinkPoint(_shootLinkPoint) || _shootLinkPoint == null)
            {
                // A missing name becomes "shootLink"; a named but missing link point is created
                // under its own name. Either way it sits at the actor's local origin with rotation
                // 0.
                if (_shootLinkPoint == null || _shootLinkPoint == "")
                {
                    _shootLinkPoint = "shootLink";
                }

                // if none are provided, add one to the actor at 0, 0 in its local space (middle).
                _actor.LinkPoints.AddLinkPoint(_shootLinkPoint, new Vector2(0, 0), 0);
            }

            Vector2 linkPointPosition;
            float linkPointAngle;
            _actor.LinkPoints.GetLinkPoint(_shootLinkPoint, out linkPointPosition, out linkPointAngle);

            projectile.Position = _actor.GetWorldLinkPosition(linkPointPosition, linkPointAngle, new Vector2(0.0f));

            // Local copies are mirrored for facing, so _shootVector and _moveSpeed themselves stay
            // unchanged; Vector2 is a value type.
            Vector2 directionForce = _shootVector;
            Vector2 moveSpeed = _moveSpeed;

            // Set the initial projectile velocity based on player orientation
            if (_lastMoveRight == false)
            {
                Actor_WorldComponent c = projectile.Components.FindComponent<Actor_WorldComponent>();
                c.MoveLeft();

                directionForce.X = -directionForce.X;

                // Points the X move speed the way the actor faces. Facing left with move speed X
                // 120 gives -120, and with InheritVelocityOnShoot the projectile inherits -60.
                if (moveSpeed.X > 0.0f)
                {
                    moveSpeed.X = -moveSpeed.X;
                }
            }
            else
            {
                Actor_WorldComponent c = projectile.Components.FindComponent<Actor_WorldComponent>();
                c.MoveRight();

                if (moveSpeed.X < 0.0f)
                {
                    moveSpeed.X = -moveSpeed.X;
                }
            }

            projectile.Physics.Velocity = directionForce * _shootForce;

            if (_shootInheritVelocity == true)
            {
                projectile.Components.FindComponent<Actor_WorldComponent>()._inheritedVelocity = moveSpeed * .5f;
            }

            // The spawned-object tag is set before registration, the same order SpawnObject and
            // MeleeAttack use.
            projectile.SetObjectType(PlatformerData.SpawnedObjectType, true);
            TorqueObjectDatabase.Instance.Register(projectile);
        }

        // Fires when every gate passes and the cooldown has run: the time since the last shot
        // exceeds _shootSpawnTimeout, or, before any attack, the clock is still below the timeout.
        // With a 500 ms timeout and a first press at clock 200, 200 - 0 > 500 fails, but 200 < 500
        // with no earlier attack passes. The timestamp updates even when no ammunition is left, so
        // an empty press also restarts the cooldown.
        public virtual void Shoot()
        {
            if (_abilityShoot == false || _shootSpawnObject == null || _meleeAttacking == true ||
                _alive == false || _swappingActors == true || _shootAttacking == true || _spawnOnDeathPending == true)
            {
                return;
            }

            float timeVal = TorqueEngineComponent.Instance.TorqueTime;

            if (timeVal - _lastShootSpawnTime > _shootSpawnTimeout || timeVal < _shootSpawnTimeout && _firstAttack == false)
            {
                if (_firstAttack == false)
                {
                    _firstAttack = true;
                }

                // Refreshes _shootAmmo from the inventory slot before deciding whether a shot is
                // possible.
                UpdateAmmo();
                _lastShootSpawnTime = timeVal;

                // Fires when ammunition remains or no ammo slot is named. The shoot animation
                // starts, and one unit is taken from the slot and from _shootAmmo. The projectile
                // is made now, or later by _postUpdate when SpawnProjectileDelay is positive.
                if (_shootAmmo > 0 || _ammoInventory == "" || _ammoInventory == null)
                {
                    _shootAttacking = true;
                    FSM.Instance.SetState(_animationManager, "shoot");

                    UpdateAmmo(-1);

                    if (_spawnProjectileDelay > 0.0f)
                    {
                        _spawnProjectilePending = true;
                        _spawnProjectileTime = _spawnProjectileDelay;
                    }
                    else
                    {
                        _spawnProjectile();
                    }
                }
            }
        }

        // Starts a melee swing. It clones MeleeSpawnObject at the melee link point, registers the
        // clone and mounts it to the actor so it moves with the swing, then enters the melee
        // animation state, whose end calls FinishMeleeAttack. The cooldown follows the same
        // first-attack rule as Shoot, with _meleeAttackTimeout in milliseconds.
        public virtual void MeleeAttack()
        {
            if (_abilityMelee == false || _meleeSpawnObject == null || _meleeAttacking == true ||
                _alive == false || _swappingActors == true || _spawnOnDeathPending == true)
            {
                return;
            }

            float timeVal = TorqueEngineComponent.Instance.TorqueTime;

            if (timeVal - _lastMeleeTime > _meleeAttackTimeout || timeVal < _meleeAttackTimeout && _firstAttack == false)
            {
                if (_firstAttack == false)
                {
                    _firstAttack = true;
                }

                _meleeAttacking = true;

                _lastMeleeTime = timeVal;

                // instantiate our attack
                T2DSceneObject meleeObject = _meleeSpawnObject.Clone() as T2DSceneObject;

                // ensure we have a link point to attack from
                if (!_actor.LinkPoints.HasLinkPoint(_meleeLinkPoint) || _meleeLinkPoint == null)
                {
                    if (_meleeLinkPoint == null || _meleeLinkPoint == "")
                    {
                        _meleeLinkPoint = "meleeLink";
                    }
                    // if none are provided defauult to in the middle of the actor.
                    _actor.LinkPoints.AddLinkPoint(_meleeLinkPoint, new Vector2(0, 0), 0);
                }

                // mount the melee weapon to the link point.
                Vector2 linkPointPosition;
                float linkPointAngle;
                _actor.LinkPoints.GetLinkPoint(_meleeLinkPoint, out linkPointPosition, out linkPointAngle);

                meleeObject.Position = _actor.GetWorldLinkPosition(linkPointPosition, linkPointAngle, new Vector2(0.0f));

                meleeObject.SetObjectType(PlatformerData.SpawnedObjectType, true);

                if (_meleeVisible == false)
                {
                    meleeObject.VisibilityLevel = 0.0f;
                }

                // The melee object is registered and mounted only when this actor is itself
                // registered. Otherwise the clone is left unregistered and the melee state is not
                // entered.
                if (!_actor.IsRegistered)
                {
                    return;
                }

                // register the attack
                TorqueObjectDatabase.Instance.Register(meleeObject);

                // play the animation
                meleeObject.Mount(_actor, _meleeLinkPoint, true);
                FSM.Instance.SetState(_animationManager, "melee");
            }
        }

        // Removes the object mounted at the melee link point: it is dismounted, Kill is called on
        // its Actor_WorldComponent, and _meleeAttacking is cleared. MeleeState calls this when the
        // animation ends and again on Exit; the second call finds nothing mounted and returns at
        // once.
        public virtual void FinishMeleeAttack()
        {
            if (_abilityMelee == false || _actor.GetMountedObject(_meleeLinkPoint) == null)
            {
                return;
            }

            // kill the melee weapon
            T2DSceneObject child = _actor.GetMountedObject(_meleeLinkPoint);
            if (child != null)
            {
                child.Dismount();

                Actor_WorldComponent c = child.Components.FindComponent<Actor_WorldComponent>();
                c.Kill(_actor);
            }

            _meleeAttacking = false;
        }

        // Starts a swap into SwapActor. A swap into the actor this one was made from, compared by
        // name, is refused. When a default swap actor exists, _swapActor and the swap animation
        // are replaced by the defaults before the animation starts, so _actorSwapAnimFinished
        // clones the default actor. The swap finishes when SwapActorState sees the animation end.
        public virtual void SwapActors()
        {
            if (_abilitySwapActors == false || _alive == false || _swapActor == null || _swappingActors == true || _spawnOnDeathPending == true)
            {
                return;
            }

            if (_currentSwapActor != null && _currentSwapActor.Name == _swapActor.Name)
            {
                return;
            }

            _currentSwapActor = _swapActor;

            if (_defaultSwapActor != null)
            {
                _swapActor = _defaultSwapActor;
                _swapActorsAnim = _defaultSwapActorsAnim;

                SetAnimSound(_swapActorsAnim, _defaultSwapActorsSound);
            }

            _swappingActors = true;

            FSM.Instance.SetState(_animationManager, "swapActors");
        }

        // Swaps into the given actor with its own animation and sound. It refuses the current swap
        // actor, compared by reference, and any target without an Actor_WorldComponent. The target
        // replaces SwapActor, so later parameterless swaps use it too.
        public virtual void SwapActors(T2DSceneObject swapActor, T2DAnimationData swapAnim, string swapSound)
        {
            if (_abilitySwapActors == false || _alive == false || swapActor == null || _swappingActors == true || _spawnOnDeathPending == true)
            {
                return;
            }

            if (_currentSwapActor == swapActor)
            {
                return;
            }

            Actor_WorldComponent actorComponent = swapActor.Components.FindComponent<Actor_WorldComponent>();

            if (actorComponent == null)
            {
                return;
            }

            _swapActor = swapActor;
            _swapActorsAnim = swapAnim;
            SetAnimSound(_swapActorsAnim, swapSound);

            _swappingActors = true;

            FSM.Instance.SetState(_animationManager, "swapActors");
        }

        // Only records the defaults used by the parameterless SwapActors and starts no swap. With
        // makeDefault false it does nothing after the gate checks.
        public virtual void SwapActors(T2DSceneObject swapActor, T2DAnimationData swapAnim, string swapSound, bool makeDefault)
        {
            if (_abilitySwapActors == false || _alive == false || swapActor == null || _swappingActors == true || _spawnOnDeathPending == true)
            {
                return;
            }

            if (makeDefault == true)
            {
                _defaultSwapActor = swapActor;
                _defaultSwapActorsAnim = swapAnim;
                _defaultSwapActorsSound = swapSound;
            }
        }

        // Hands control to another object. The controller possesses it, and the object named
        // Camera is remounted on it if it was following this actor. Possession is then reverted
        // for this component. _actorSwapAnimFinished calls this when this actor is not a player.
        public virtual void SwapControl(T2DSceneObject swapControlActor)
        {
            if (swapControlActor == null || _alive == false || _spawnOnDeathPending == true)
            {
                return;
            }

            base.Controller.PossessMover(swapControlActor);

            // pass control of the camera to the actor we're swapping to.
            T2DSceneCamera camera = TorqueObjectDatabase.Instance.FindObject("Camera") as T2DSceneCamera;

            if (camera != null)
            {
                if (camera.MountedTo == _actor)
                {
                    camera.Dismount();
                    camera.Mount(swapControlActor, string.Empty, new Vector2(0.0f, -1.0f), 0.0f, true);
                    camera.UseMountForce = true;
                    camera.MountForce = 8.0f;
                    camera.UseCameraWorldLimits = false;
                }
            }

            // Turn control off for the actor we're swapping away from.
            base.RevertPossession();
        }

        // Spawns a copy at the actor's position, rotation and flips, with no velocity.
        public virtual void SpawnObject(T2DSceneObject spawnObject)
        {
            if (spawnObject == null)
            {
                return;
            }

            SpawnObject(spawnObject, new Vector2(0.0f), 0.0f);
        }

        // Clones the template and copies the actor's position, rotation and flips. The copy is
        // tagged as spawned and registered, and only then given direction times force as velocity;
        // zero force leaves it at rest.
        public virtual void SpawnObject(T2DSceneObject spawnObject, Vector2 direction, float force)
        {
            if (spawnObject == null)
            {
                return;
            }

            T2DSceneObject spawn = spawnObject.Clone() as T2DSceneObject;
            spawn.Position = _actor.Position;
            spawn.Rotation = _actor.Rotation;
            spawn.FlipX = _actor.FlipX;
            spawn.FlipY = _actor.FlipY;

            spawn.SetObjectType(PlatformerData.SpawnedObjectType, true);
            TorqueObjectDatabase.Instance.Register(spawn);

            spawn.Physics.Velocity = direction * force;
        }

        // Uses the same clone and placement as above, but mounts the copy at the given link point
        // so it follows the actor; the particle effects use this overload.
        public virtual void SpawnObject(T2DSceneObject spawnObject, string linkPoint)
        {
            if (spawnObject == null)
            {
                return;
            }

            T2DSceneObject spawn = spawnObject.Clone() as T2DSceneObject;
            spawn.Position = _actor.Position;
            spawn.Rotation = _actor.Rotation;
            spawn.FlipX = _actor.FlipX;
            spawn.FlipY = _actor.FlipY;

            spawn.SetObjectType(PlatformerData.SpawnedObjectType, true);
            TorqueObjectDatabase.Instance.Register(spawn);

            spawn.Mount(_actor, linkPoint, true);
        }

        // Refreshes _shootAmmo from the inventory without changing the inventory.
        public virtual void UpdateAmmo()
        {
            UpdateAmmo(0);
        }

        // Finds each inventory slot named AmmoInventoryName. A modifier of 0 copies the slot value
        // into _shootAmmo and records the first non-zero value seen as _baseAmmo. Any other
        // modifier is added to both the slot and _shootAmmo. A slot at 10 gives base 10 and ammo
        // 10 on refresh, and Shoot's -1 then leaves both at 9. Nothing happens without an
        // Inventory_Manager.
        public virtual void UpdateAmmo(float ammoMod)
        {
            Inventory_Manager inventory = _actor.Components.FindComponent<Inventory_Manager>();

            if (inventory == null)
            {
                return;
            }
            else
            {
                foreach (Inventory_Manager.InventorySlot slot in inventory.Inventory)
                {
                    if (slot.ItemName == _ammoInventory)
                    {
                        if (ammoMod == 0)
                        {
                            if (_baseAmmo == 0 && slot.CurrentValue != 0)
                            {
                                _baseAmmo = slot.CurrentValue;
                            }

                            _shootAmmo = slot.CurrentValue;
                        }
                        else
                        {
                            slot.CurrentValue += ammoMod;
                            _shootAmmo += ammoMod;
                        }
                    }
                }
            }
        }

        // Uses 0.1 for both fade durations.
        public virtual void StartNextScene(string nextScene)
        {
            if (nextScene == null)
            {
                return;
            }

            StartNextScene(nextScene, 0.1f, 0.1f);
        }

        // Ignored while a fade is running, so repeated triggers during a fade start only one scene
        // change. The durations and the scene name are set before EndFade starts the transition.
        public virtual void StartNextScene(string nextScene, float fadeIn, float fadeOut)
        {
            if (nextScene == null)
            {
                return;
            }

            if (GUIScreenMgr.Instance.IsFading())
            {
                return;
            }

            GUIScreenMgr.Instance.FadeInDuration = fadeIn;
            GUIScreenMgr.Instance.FadeOutDuration = fadeOut;
            GUIScreenMgr.Instance.NextScene = nextScene;
            GUIScreenMgr.Instance.EndFade();
        }

        // Ties a sound to an animation through the manager and switches on its sound events. A
        // null animation or an empty sound is ignored.
        public virtual void SetAnimSound(T2DAnimationData anim, string sound)
        {
            if (anim == null || sound == "" || sound == null)
            {
                return;
            }

            _useAnimationManagerSoundEvents = true;
            _animationManager.SetSoundEvent(anim, sound);
        }

        // Registers each entry's sound on its given frame of its animation, skipping entries
        // without an animation or a sound.
        public virtual void SetStepAnimSound(List<stepSound> list)
        {
            if (list == null)
            {
                return;
            }
            else
            {
                foreach (stepSound step in list)
                {
                    if (step.Animation != null && step.Sound != "" && step.Sound != null)
                    {
                        _useAnimationStepSoundList = true;
                        _animationManager.AddStepSoundFrame(step.Animation, step.PlaySoundOnFrame, step.Sound);
                    }
                }
            }
        }

        // Ends weightlessness. It sets the rotation reset direction from facing and applies fixed
        // gravity and air control values rather than those DisengageGravity saved. It also
        // installs a fixed four-vertex collision basis and clears Inertia. _isWeightless stays
        // true until the physics states finish rotating the actor back to 0 or 360.
        public virtual void EngageGravity()
        {
            if (!_abilityManipGravity || _swappingActors)
            {
                return;
            }
            else
            {
                if (_lastMoveRight == true)
                {
                    _resetOrientation = 1;
                }
                else
                {
                    _resetOrientation = -1;
                }

                this.Gravity = 1.0f;

                this.AirDecel = .5f;
                this.AirAccel = 2.0f;

                (Actor.Collision.Images[0] as T2DPolyImage).CollisionPolyBasis = new Vector2[4]
                {
                new Vector2(0.2428601f, -0.842856f), new Vector2(0.2428601f, 1f), new Vector2(-0.4392883f, 1f),new Vector2(-0.4392883f, -0.842856f)
                };

                Inertia = false;
            }
        }

        // Starts weightlessness. It saves gravity and air values only on the first call, so a
        // repeated call cannot overwrite them with zeros. It then zeroes gravity and air control,
        // installs a fixed eight-vertex collision basis and enters the inertia animation state;
        // collisions now mirror velocity instead of absorbing it.
        public virtual void DisengageGravity()
        {
            if (!_abilityManipGravity || _swappingActors)
            {
                return;
            }

            if (_isWeightless == false)
            {
                _gravityWas = base.Gravity;
                _airDecelWas = base.AirDecel;
                _airAccelWas = base.AirAccel;

                _isWeightless = true;
            }

            this.Gravity = 0.0f;

            this.AirDecel = 0.0f;
            this.AirAccel = 0.0f;

            // A call made during a reset cancels it here, leaving the actor weightless at its
            // current rotation.
            _resetOrientation = 0;

            (Actor.Collision.Images[0] as T2DPolyImage).CollisionPolyBasis = new Vector2[8]
            {
                new Vector2(0.0f, -.50f), new Vector2(0.35355f, -0.35355f), new Vector2(0.50f, 0.0f), new Vector2(0.35355f, 0.35355f),
                new Vector2(0.0f, 0.50f), new Vector2(-.35355f, 0.35355f), new Vector2(-.50f, -0.0f), new Vector2(-.35355f, -.35355f)
            };

            Inertia = true;

            FSM.Instance.SetState(_animationManager, "inertia");
        }
        #endregion

        #region Core Methods
        // Copies configuration onto a clone after the base copy. List properties are assigned, not
        // duplicated, so the clone shares the same RunStepAnimations, ActorSounds and CallEvents
        // lists. The boost and falling-damage settings, the spawn delays, DeathSpawnSound and the
        // default swap fields are not copied.
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Actor_WorldComponent c = obj as Actor_WorldComponent;

            c.SpawnAnim = this.SpawnAnim;
            c.LandingAnim = this.LandingAnim;

            c.RunStepAnimations = this.RunStepAnimations;
            c.ActorSounds = this.ActorSounds;
            c.CallEvents = this.CallEvents;

            c.AbilityClimb = this.AbilityClimb;
            c.ClimbDownAnim = base.ClimbDownAnim;
            c.ClimbIdleAnim = base.ClimbIdleAnim;
            c.ClimbJumpAnim = base.ClimbJumpAnim;
            c.ClimbUpAnim = base.ClimbUpAnim;

            c.AbilityChangeSceneOnDeath = this.AbilityChangeSceneOnDeath;
            c.DeathScene = this.DeathScene;

            c.AbilityJump = this.AbilityJump;
            c.JumpAnim = base.JumpAnim;
            c.JumpForce = base.JumpForce;

            c.AllowHorizontalMove = this.AllowHorizontalMove;

            c.AbilityCrouch = this.AbilityCrouch;
            c.CrouchAnim = this.CrouchAnim;
            c.CrouchWalkAnim = this.CrouchWalkAnim;
            c.MaxCrouchWalkSpeed = this.MaxCrouchWalkSpeed;
            c.CrouchCollisionPercent = this.CrouchCollisionPercent;

            c.AbilityGrab = this.AbilityGrab;
            c.GrabCollide = this.GrabCollide;
            c.GrabLinkPoint = this.GrabLinkPoint;
            c.GrabSound = this.GrabSound;
            c.GrabTypes = this.GrabTypes;
            c.DropSound = this.DropSound;

            c.AbilityMelee = this.AbilityMelee;
            c.MeleeAnim = this.MeleeAnim;
            c.MeleeLinkPoint = this.MeleeLinkPoint;
            c.MeleeVisible = this.MeleeVisible;
            c.MeleeSpawnObject = this.MeleeSpawnObject;
            c.TimeBetweenMeleeAttacks = this.TimeBetweenMeleeAttacks;

            c.AbilityReverseGravity = this.AbilityReverseGravity;
            c.GravitySticky = this.GravitySticky;
            c.GravityFlipY = this.GravityFlipY;

            c.AbilityShoot = this.AbilityShoot;
            c.ShootAnim = this.ShootAnim;
            c.ShootLinkPoint = this.ShootLinkPoint;
            c.TimeBetweenShots = this.TimeBetweenShots;
            c.ShootSpawnObject = this.ShootSpawnObject;
            c.ShootForce = this.ShootForce;
            c.ShootDirection = this.ShootDirection;
            c.AmmoInventoryName = this.AmmoInventoryName;
            c.InheritVelocityOnShoot = this.InheritVelocityOnShoot;

            c.AbilitySwapActors = this.AbilitySwapActors;
            c.SwapActor = this.SwapActor;
            c.SwapActorsAnim = this.SwapActorsAnim;

            c.AbilitySpawnOnDeath = this.AbilitySpawnOnDeath;
            c.DeathSpawnObject = this.DeathSpawnObject;
            c.DeathSpawnVector = this.DeathSpawnVector;
            c.DeathSpawnForce = this.DeathSpawnForce;

            c.AbilityParticleFX = this.AbilityParticleFX;
            c.OnDamagedEffect = this.OnDamagedEffect;
            c.OnDamagedEffectLinkPoint = this.OnDamagedEffectLinkPoint;
            c.OnDeathEffect = this.OnDeathEffect;
            c.OnDeathEffectLinkPoint = this.OnDeathEffectLinkPoint;
            c.OnSpawnEffect = this.OnSpawnEffect;
            c.OnSpawnEffectLinkPoint = this.OnSpawnEffectLinkPoint;

            c.AbilityManipGravity = this.AbilityManipGravity;
            c.InertiaAnim = this.InertiaAnim;

            // _OnRegister resets _maxGroundNormalY to -0.707 when the clone registers, replacing
            // this copied value.
            c.MaxGroundNormalY = base.MaxGroundNormalY;
        }

        // Lets another instance read the protected base extent; _actorSwapAnimFinished compares it
        // between the old and the new actor.
        public float GetActorMaxY()
        {
            return base._ActorMaxY;
        }

        // Turns a boost on or off, subject to duration and cooldown. While a boost is inside its
        // duration, the time test fails and _boosting keeps its value whatever is passed. With
        // duration 0.5 s and timeout 2 s, a press at clock 1000 starts a boost that calls up to
        // 1500 leave running. The first call after 1500 ends it, say at 1501, and the next boost
        // can start after 3501. With duration 0, the boost lasts until a call passes false.
        public virtual void ApplyBoost(bool value)
        {
            if (!_abilityBoost || _alive == false || _boostForce == Vector2.Zero || _swappingActors == true || _spawnOnDeathPending == true)
            {
                _boosting = false;
                return;
            }

            float timeVal = TorqueEngineComponent.Instance.TorqueTime;

            // The first clause passes when the cooldown since the last boost ended has run, the
            // cooldown is off, or no boost has happened. The second clause passes when the current
            // boost's duration has run, the duration is off, or no boost has happened.
            if ((timeVal - _lastBoostEndTime > _boostTimeout * 1000 || _boostTimeout == 0 || _lastBoostTime == 0) &&
                (timeVal - _lastBoostTime > _boostDuration * 1000 || _lastBoostTime == 0 || _boostDuration == 0))
            {
                _boosting = value;

                // Three outcomes are possible. A new request starts a window and stamps its start.
                // An expired timed window ends whether or not the request is still true. An
                // untimed window ends when the request turns false.
                if (_boosting && !_isBoosted)
                {
                    _isBoosted = true;
                    _lastBoostTime = timeVal;
                }
                else if (_isBoosted && timeVal - _lastBoostTime > _boostDuration * 1000 && _boostDuration != 0)
                {
                    _boosting = false;
                    _isBoosted = false;
                    _lastBoostEndTime = timeVal;
                }
                else if (!_boosting && _isBoosted && _boostDuration == 0)
                {
                    _boosting = false;
                    _isBoosted = false;
                    _lastBoostEndTime = timeVal;
                }
            }
        }

        // Resolves contact between this actor and another object. Contacts count as floor or
        // non-floor by the normal's Y against _maxGroundNormalY, and velocity relative to the
        // other object decides whether the actor moves into the surface. Non-floor hits may
        // trigger sticky gravity, notify the controller and clear inherited velocity, while floor
        // hits add to _platformError. The velocity into the face is then removed, or mirrored off
        // the surface when weightless.
        public override void ResolveActorCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, ref T2DCollisionInfo info, T2DCollisionMaterial physicsMaterial, bool handleBoth)
        {
            if (ourObject.TestObjectType(PlatformerData.ActorObjectType) == false)
            {
                return;
            }

            ActorComponent ourActorComponent = ourObject.Components.FindComponent<ActorComponent>();
            if (ourActorComponent == null)
            {
                return;
            }

            if (_actor.Physics == null)
            {
                return;
            }

            Vector2 theirVelocity = Vector2.Zero;

            if (theirObject.Physics != null)
            {
                theirVelocity = theirObject.Physics.Velocity;
            }

            // With the default -0.707, normal (0, -1) is a floor and (-1, 0) is not. With gravity
            // flipped the test mirrors, so (0, 1) is a floor.
            bool floorImpact = _gravityFlipped ? info.Normal.Y >= -_maxGroundNormalY : info.Normal.Y <= _maxGroundNormalY;

            Vector2 ourVelocity = _actor.Physics.Velocity - theirVelocity;

            // A negative value means the actor is approaching the surface. It is computed with the
            // original normal, before the adjustment below.
            float intoDepth = Vector2.Dot(ourVelocity, info.Normal);

            // On the ground, a non-floor normal loses its component along the ground normal, so
            // the response below acts only along the ground surface, and horizontal move speed is
            // zeroed.
            if (_onGround == true && floorImpact == false)
            {
                float factor = Vector2.Dot(info.Normal, _groundSurfaceNormal);
                info.Normal = info.Normal - (factor * _groundSurfaceNormal);
                _moveSpeed.X = 0.0f;
            }

            // If we're moving away from this collision, ignore it.
            if (intoDepth >= 0.0f)
            {
                return;
            }

            if (floorImpact == false)
            {
                if (_abilityReverseGravity && _gravitySticky == true)
                {
                    // On the first sticky hit on a surface with positive normal Y, gravity flips
                    // and the actor moves by -_actorMaxY, using the value after ReverseGravity.
                    // _platformError is also nudged and sticky-ready is set. A later hit on a
                    // surface with negative normal Y while flipped flips gravity back.
                    if (_gravityStickyReady == false && _gravityFlipped == false && info.Normal.Y > 0.0f)
                    {
                        ReverseGravity(false);
                        _actor.Position -= new Vector2(0.0f, _actorMaxY);
                        _platformError -= (info.Normal * 0.1f);
                        _gravityStickyReady = true;
                    }
                    else if (_gravityStickyReady == true && _gravityFlipped == true && info.Normal.Y < 0.0f)
                    {
                        ReverseGravity(false);
                        _gravityStickyReady = false;
                    }
                }

                // The controller hears about the hit only when it is an ActorController.
                if (this.Controller is ActorController)
                {
                    (this.Controller as ActorController).ActorHitWall(this, info, intoDepth);
                }
                _inheritedVelocity = Vector2.Zero;
            }
            else
            {
                // Floor contacts add a small push along the normal to _platformError.
                _platformError += (info.Normal * 0.1f);
            }

            // If we are not weightless...
            if (_isWeightless == false)
            {
                // Stop any velocity into this face and don't remove any energy.
                _actor.Physics.Velocity -= intoDepth * info.Normal;
            }
            else
            {
                // With velocity (100, 50) and normal (0, -1), v becomes (-100, -50), and the
                // reflection gives (100, -50): speed is kept and the normal component reverses.
                // The branch above would instead give (100, 0).
                Vector2 v = -_actor.Physics.Velocity;
                v = (info.Normal * (2.0f * Vector2.Dot(v, info.Normal)) - v);

                _actor.Physics.Velocity = v;
            }

            // Move ourMoveSpeed move speed into collision.
            // This allows for sliding of dynamic collisions.
            if (_onGround == false)
            {
                // In the air, horizontal move speed takes the resolved velocity, so the actor
                // keeps sliding along a moving surface after the collision.
                _moveSpeed.X = _actor.Physics.Velocity.X;
            }
        }

        // After the base handling, records the other object as a grab target. Grabbing must be
        // enabled, the object's type must match GrabTypes, no target may already be flagged, and
        // nothing may be mounted at the grab link point. Only the record is made here; Grab does
        // the mounting.
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);

            if (_abilityGrab && theirObject.TestObjectType(_grabTypes) && _grabCollide == false)
            {
                // if our object doesn't have anything in the grab link point, grab whatever we're colliding with.
                T2DSceneObject mountedObject = ourObject.GetMountedObject(_grabLinkPoint);
                if (mountedObject == null)
                {
                    _grabbedObject = theirObject;
                    _grabCollide = true;
                }
            }
        }

        // Sets health directly, without damage handling or death checks; _actorSwapAnimFinished
        // uses it to carry health over.
        public void SetHealth(float health)
        {
            _health = health;
        }

        // Plays a one-shot sound from the General bank. Sounds of the player's own actor play
        // without a distance; other actors pass their distance to the player.
        protected virtual void _playSound(string sound)
        {
            if (sound == null || sound == "")
            {
                return;
            }
            if (_actor.Components.FindComponent<Actor_PlayerComponent>() != null)
            {
                SoundManager.Instance.PlaySound("General", sound);
            }
            else
            {
                SoundManager.Instance.PlaySound("General", sound, _getDistanceToPlayer());
            }
        }

        // With loop set, keeps a single cue in _cueSound: the same sound already playing is left
        // alone, and a different one is stopped first. _postUpdate updates that cue's Distance
        // variable on each update. Without loop it behaves like the overload above.
        protected virtual void _playSound(string sound, bool loop)
        {
            if (sound == null || sound == "")
            {
                return;
            }

            if (loop)
            {
                if (_cueSound != null)
                {
                    if (sound == _cueSound.Name)
                    {
                        return;
                    }
                    else
                    {
                        _stopSound();
                    }
                }

                if (_actor.Components.FindComponent<Actor_PlayerComponent>() != null)
                {
                    _cueSound = SoundManager.Instance.PlaySound("General", sound);
                }
                else
                {
                    _cueSound = SoundManager.Instance.PlaySound("General", sound, _getDistanceToPlayer());
                }

                return;
            }
            else
            {
                if (_actor.Components.FindComponent<Actor_PlayerComponent>() != null)
                {
                    SoundManager.Instance.PlaySound("General", sound);
                }
                else
                {
                    SoundManager.Instance.PlaySound("General", sound, _getDistanceToPlayer());
                }
            }

        }

        // Stops the cue as authored and then clears the reference, so the next looping sound
        // starts fresh.
        protected virtual void _stopSound()
        {
            if (_cueSound != null)
            {
                _cueSound.Stop(Microsoft.Xna.Framework.Audio.AudioStopOptions.AsAuthored);
            }

            _cueSound = null;
        }

        // Returns the fixed value 1000 when there is no player actor, and otherwise the distance
        // between the two positions.
        protected virtual float _getDistanceToPlayer()
        {
            if (Game.Instance.GetPlayerActor(false) == null)
            {
                return 1000;
            }

            return Vector2.Distance(_actor.Position, Game.Instance.GetPlayerActor(false).Position);
        }

        // Plays the death spawn sound, then launches DeathSpawnObject along DeathSpawnVector times
        // DeathSpawnForce.
        protected void _spawnObjectOnDeath()
        {
            _playSound(_deathSpawnSound);
            SpawnObject(_deathSpawnObject, _deathSpawnVector, _deathSpawnForce);
        }

        // Runs after the base death handling. It stops all motion and forgets any fall in
        // progress, so the landing costs no damage. It then spawns the death object now or later,
        // spawns the death effect, posts the death event, restores normal gravity if flipped,
        // drops any held object and enters the die animation state.
        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            base._die(damage, sourceObject);
            _actor.Physics.Velocity = Vector2.Zero;
            _moveSpeed = Vector2.Zero;
            _fallPosition = Vector2.Zero;

            // A positive delay arms the countdown in _postUpdate. While that spawn is pending,
            // attacks and swaps are refused and the animation states go to die.
            if (_abilitySpawnOnDeath == true && _deathSpawnObject != null)
            {
                if (_spawnOnDeathDelay > 0.0f)
                {
                    _spawnOnDeathPending = true;
                    _spawnOnDeathTime = _spawnOnDeathDelay;
                }
                else
                {
                    _spawnObjectOnDeath();
                }
            }

            if (_abilityParticleFX == true && _deathEffect != null)
            {
                SpawnObject(_deathEffect, _deathFXLinkPoint);
                DevConsole.Log("Spawning deathEffect " + _deathEffect);
            }

            if (_events[0].OnDeathEvent != "")
            {
                Game.Instance.EventManager.PostEvent(_events[0].OnDeathEvent);
                DevConsole.Log("Posting event: " + _events[0].OnDeathEvent);
            }

            // overrideAbility lets this restore gravity even if the ability was switched off while
            // flipped.
            if (_gravityFlipped)
            {
                ReverseGravity(true);
            }

            if (_abilityGrab == true)
            {
                Drop();
            }

            FSM.Instance.SetState(_animationManager, "die");
        }

        // Called by the dead physics state once the sprite is hidden. With shooting and an ammo
        // slot name, every inventory slot is reset: the ammo slot to _baseAmmo and each other slot
        // to its initial value, so an Inventory_Manager must then exist. When the scene changes on
        // death and no lives remain, the death scene starts or the game exits, and the base
        // respawn is skipped.
        protected override void _respawn()
        {
            if (_abilityShoot && _ammoInventory != string.Empty)
            {
                Inventory_Manager invComp =
                    _actor.Components.FindComponent<Inventory_Manager>();

                foreach (Inventory_Manager.InventorySlot slot in invComp.Inventory)
                {
                    if (slot.ItemName == _ammoInventory)
                    {
                        slot.CurrentValue = _baseAmmo;
                    }
                    else
                    {
                        slot.CurrentValue = slot.InitialValue;
                    }
                }
            }

            if (_abilityChangeSceneOnDeath == true && _lives <= 0)
            {
                if (_deathScene != "" && _deathScene != null)
                {
                    StartNextScene(_deathScene);
                }
                else
                {
                    Game.Instance.Exit();
                }

                return;
            }
            else
            {
                base._respawn();
            }
        }

        // Called by SpawnState once the spawn animation ends. It re-enables collisions and the
        // actor object type, tells the controller, spawns the spawn effect and posts the spawned
        // event.
        protected virtual void _respawnAnimFinished()
        {
            _spawning = false;
            _actor.CollisionsEnabled = true;
            _actor.SetObjectType(PlatformerData.ActorObjectType, true);

            if (Controller != null)
            {
                (Controller as ActorController).ActorSpawned(this);
            }

            if (_abilityParticleFX == true && _spawnEffect != null)
            {
                SpawnObject(_spawnEffect, _spawnFXLinkPoint);
                DevConsole.Log("Spawning spawnEffect " + _spawnEffect);
            }

            if (_events[0].OnSpawnedEvent != "")
            {
                Game.Instance.EventManager.PostEvent(_events[0].OnSpawnedEvent);
                DevConsole.Log("Posting event: " + _events[0].OnSpawnedEvent);
            }
        }

        // Completes a swap when the swap animation ends. A clone of _swapActor takes this actor's
        // name, rotation, facing, velocity, lives, ammunition, inventory, respawn position and
        // health. It is registered, placed at this actor's position, and raised when it is taller.
        // It then receives the player type, or control through SwapControl. Finally, this actor is
        // marked for deletion and released by its controller.
        protected virtual void _actorSwapAnimFinished()
        {
            // Spawn the swapActor and position it at our position.
            T2DSceneObject newActor = _swapActor.Clone() as T2DSceneObject;
            newActor.Name = _actor.Name;
            newActor.Rotation = _actor.Rotation;
            newActor.FlipX = _actor.FlipX;
            newActor.Physics.Velocity = _actor.Physics.Velocity;

            newActor.Components.FindComponent<ActorComponent>().Lives = Lives;

            newActor.Components.FindComponent<Actor_WorldComponent>()._lastMoveRight = _lastMoveRight;
            newActor.Components.FindComponent<Actor_WorldComponent>()._shootAmmo = _shootAmmo;
            // The new actor records the template it came from, so a later parameterless swap into
            // the same actor is refused by name.
            newActor.Components.FindComponent<Actor_WorldComponent>()._currentSwapActor = _swapActor;

            if (_actor.Components.FindComponent<Inventory_Manager>() != null)
            {
                // When the new actor has no inventory, this actor's own Inventory_Manager
                // instance is attached to it.
                Inventory_Manager inventory = _actor.Components.FindComponent<Inventory_Manager>();

                // If the swapActor doesn't have an inventory, assign one.
                if (newActor.Components.FindComponent<Inventory_Manager>() == null)
                {
                    newActor.Components.AddComponent(inventory);
                }
                else
                {
                    // First look to see if the new actor already has the item
                    // copy old settings to it if it does.
                    bool alreadyHas;

                    // A slot that matches by item name gets all four values copied. A slot the new
                    // actor lacks is added as the same slot object, not a copy.
                    foreach (Inventory_Manager.InventorySlot slot in inventory.Inventory)
                    {
                        alreadyHas = false;

                        foreach (Inventory_Manager.InventorySlot newSlot in newActor.Components.FindComponent<Inventory_Manager>().Inventory)
                        {
                            if (newSlot.ItemName == slot.ItemName)
                            {
                                newSlot.InitialValue = slot.InitialValue;
                                newSlot.MaximumValue = slot.MaximumValue;
                                newSlot.MinimumValue = slot.MinimumValue;
                                newSlot.CurrentValue = slot.CurrentValue;

                                alreadyHas = true;

                                break;
                            }
                        }

                        // if it doesn't have the item we're looking to pass
                        // pass that item as well
                        if (!alreadyHas)
                        {
                            newActor.Components.FindComponent<Inventory_Manager>().Inventory.Add(slot);
                        }
                    }
                }
            }

            // The clone is registered before its extent is read for the height comparison below.
            TorqueObjectDatabase.Instance.Register(newActor);

            // The height difference keeps feet on the ground. If the old extent is 1 and the new
            // one 1.5, heightDifference is -0.5, so the new actor is placed 0.5 higher so it does
            // not sink into the floor.
            float heightDifference = _ActorMaxY - newActor.Components.FindComponent<Actor_WorldComponent>().GetActorMaxY();

            if (heightDifference < 0)
            {
                newActor.Position = new Vector2(_actor.Position.X, _actor.Position.Y + heightDifference);
            }
            else
            {
                newActor.Position = _actor.Position;
            }

            newActor.Components.FindComponent<ActorComponent>().RespawnPosition = this.RespawnPosition;

            // Every slot, whether moved or matched, is pointed at the new actor as its owner.
            if (newActor.Components.FindComponent<Inventory_Manager>() != null)
            {
                foreach (Inventory_Manager.InventorySlot slot in newActor.Components.FindComponent<Inventory_Manager>().Inventory)
                {
                    slot.Object = newActor;
                }
            }

            newActor.Components.FindComponent<Actor_WorldComponent>().SetHealth(Health);

            // Pass player control to the new actor or swap control control.
            if (_actor.TestObjectType(PlatformerData.PlayerObjectType))
            {
                // When this actor is a player, the new actor gets the player object type; for any
                // other actor, control passes through SwapControl.
                newActor.SetObjectType(PlatformerData.PlayerObjectType, true);
            }
            else
            {
                SwapControl(newActor);
            }

            // Delete ourselves
            _actor.MarkForDelete = true;
            // Releases the controller after marking this actor for deletion.
            if (Controller != null)
            {
                Controller.UnpossessMover(this);
            }
        }

        protected override void _updateClimbing()
        {
            if (!_abilityClimb)
            {
                return;
            }

            base._updateClimbing();
        }

        // After the base registration, registers this class's ground, dead and air states under
        // the names onGround, dead and inAir.
        protected override void _registerPhysicsStates()
        {
            base._registerPhysicsStates();

            FSM.Instance.RegisterState<worldActorOnGroundState>(this, "onGround");
            FSM.Instance.RegisterState<worldActorDeadState>(this, "dead");
            FSM.Instance.RegisterState<worldInAirState>(this, "inAir");
        }

        // Supplies the extended animation manager, whose constructor keeps a typed reference to
        // this component.
        protected override void _createAnimationManager()
        {
            _animationManager = new Actor_WorldAnimationManager(this);
        }

        // After the base setup, installs the landing transitions when a landing animation exists
        // and sets the sound bank. It ties the idle, damage, die, fall and landing animations to
        // sounds from _actorSounds[0] and registers the run step sounds; SetAnimSound skips empty
        // names.
        protected override void _initAnimationManager()
        {
            base._initAnimationManager();

            if (_landAnim != null)
            {
                _animationManager.SetTransition("fall", "idle", _landAnim);
                _animationManager.SetTransition("fall", "run", LandingAnim);
                _animationManager.SetTransition("runFall", "run", LandingAnim);
                _animationManager.SetTransition("runFall", "idle", LandingAnim);
            }

            _soundBank = "General";

            // _actorSounds[0] is guaranteed by _OnRegister.
            SetAnimSound(IdleAnim, _actorSounds[0].IdleSound);
            SetAnimSound(DamageAnim, _actorSounds[0].DamagedSound);
            SetAnimSound(DieAnim, _actorSounds[0].DyingSound);
            SetAnimSound(FallAnim, _actorSounds[0].FallingSound);
            SetAnimSound(LandingAnim, _actorSounds[0].LandingSound);

            SetStepAnimSound(_runStepAnimations);
        }

        // Enters the damage state when a damage animation exists and reports the damage to the
        // controller. It then spawns the damaged effect and posts the damaged event.
        protected override void _tookDamage(float damage, T2DSceneObject sourceObject)
        {
            if (DamageAnim != null)
            {
                FSM.Instance.SetState(_animationManager, "damage");
            }

            // If we know our controller type, pass along our damage event.
            if (Controller != null)
            {
                (Controller as ActorController).ActorDamaged(this, damage, sourceObject);
            }

            if (_abilityParticleFX == true && _damagedEffect != null)
            {
                SpawnObject(_damagedEffect, _damagedFXLinkPoint);
                DevConsole.Log("Spawning damagedEffect " + _damagedEffect);
            }

            if (_events[0].OnDamagedEvent != "")
            {
                Game.Instance.EventManager.PostEvent(_events[0].OnDamagedEvent);
                DevConsole.Log("Posting event: " + _events[0].OnDamagedEvent);
            }
        }

        // Prepares state before the base registration. It turns respawning off, restores full
        // health, sets the floor threshold and clears the cue. It also guarantees the first
        // entries of the sound and event lists, takes the run animation from the step list and
        // stores the crouch Y snapshot.
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Overwrites any respawn setting made earlier, on every registration.
            _allowRespawn = false;
            _health = _maxHealth;

            // A contact counts as floor when its normal Y is at most -0.707, that is within about
            // 45 degrees of the negative Y axis, since cos 45° ≈ 0.707.
            _maxGroundNormalY = -0.707f;

            _cueSound = null;

            if (_actorSounds.Count == 0)
            {

                _actorSounds.Add(new soundList());
            }

            // Only the first entry that has an animation is used.
            foreach (stepSound step in this.RunStepAnimations)
            {
                if (step.Animation != null)
                {
                    base.RunAnim = step.Animation;
                    break;
                }
            }

            if (_events.Count < 1)
            {
                _events.Add(new callEvents());
            }

            if (owner.Components.FindComponent<Ability_CrouchComponent>() != null)
            {
                // The Y values are read from a clone of the owner's collision polygon and kept in
                // vertex order for Crouch.
                T2DSceneObject actor = (owner as T2DSceneObject).Clone() as T2DSceneObject;

                Vector2[] poly = (actor.Components.FindComponent<T2DCollisionComponent>().Images[0] as T2DPolyImage).CollisionPoly;

                for (int i = 0; i < poly.Length; i++)
                {
                    _initCrouchY.Add(poly[i].Y);
                }
            }

            return base._OnRegister(owner);
        }

        // Countdowns armed by _die and Shoot. While a pending flag is set, _postUpdate subtracts
        // elapsed on each update and fires the spawn when the time reaches 0 or less.
        protected bool _spawnOnDeathPending = false;
        protected bool _spawnProjectilePending = false;
        protected float _spawnOnDeathDelay;
        protected float _spawnProjectileDelay;
        protected float _spawnOnDeathTime;
        protected float _spawnProjectileTime;

        protected float _ticker;

        // The single looping cue managed by the looping _playSound overload and by _stopSound.
        protected Microsoft.Xna.Framework.Audio.Cue _cueSound;

        // Runs after the base update: it applies fall damage on landing, keeps the looping cue's
        // Distance variable current, and runs the two delayed-spawn countdowns.
        protected override void _postUpdate(float elapsed)
        {
            base._postUpdate(elapsed);

            // Landing ends the fall the fall states recorded: falling further than
            // FallDamageDistance costs FallDamage.
            if (_onGround && _fallPosition != Vector2.Zero)
            {
                // A fall recorded at Y 100 that lands at Y 400 covers 300. With FallDamageDistance
                // 250, the actor takes FallDamage once; the record is cleared either way.
                if (Math.Abs(_actor.Position.Y - _fallPosition.Y) > _fallDamageDistance)
                {
                    TakeDamage(_fallDamage, null);
                }
                _fallPosition = Vector2.Zero;
            }

            if (_cueSound != null)
            {
                _cueSound.SetVariable("Distance", _getDistanceToPlayer());
            }

            if (_spawnOnDeathPending == true)
            {
                // A delay of 0.5 with elapsed 0.125 per update reaches 0 on the fourth update and
                // spawns then.
                if ((_spawnOnDeathTime = _spawnOnDeathTime - elapsed) <= 0)
                {
                    _spawnOnDeathPending = false;
                    _spawnOnDeathTime = 0;
                    _spawnObjectOnDeath();
                }
            }

            if (_spawnProjectilePending == true)
            {
                if ((_spawnProjectileTime = _spawnProjectileTime - elapsed) <= 0)
                {
                    _spawnProjectilePending = false;
                    _spawnProjectileTime = 0;
                    _spawnProjectile();
                }
            }
        }

        // After the base unregistration, stops any looping cue and releases the controller.
        protected override void _OnUnregister()
        {
            base._OnUnregister();

            if (_cueSound != null)
            {
                _stopSound();
            }

            if (this.Controller != null)
            {
                base.Controller.UnpossessMover(this);
            }
        }

        /// <summary>
        /// check ground collision
        /// </summary>
        /// <param name="obj"></param>
        protected override void _testGroundPolyMove(T2DSceneObject obj)
        {
            // Sweeps the ground polygon against each polygon image of the other object for 0.03
            // time units and keeps contacts facing the right way. Normally the probe starts 4 ×
            // _groundCheckYThreshold before the position in Y, and that distance divided by the
            // sweep time is added to |VelocityY|. Threshold 0.1 adds 0.4 / 0.03 ≈ 13.3. Flipped,
            // the probe starts at Position.Y - Size.Y plus that offset and the term is subtracted.
            _groundCollisionList.Clear();
            T2DCollisionComponent otherC = obj.Collision;
            if (otherC == null)
            {
                return;
            }

            float time = 0.03f;
            float penetration = 0.0f;
            Vector2 normal = Vector2.Zero;
            Vector2 location = Vector2.Zero;
            Vector2 penetrationVector = Vector2.Zero;

            Vector2 probePosition;
            if (_gravityFlipped)
            {
                probePosition = new Vector2(base._Actor.Position.X, base._Actor.Position.Y - _actor.Size.Y + _groundCheckYThreshold * 4.0f);
            }
            else
            {
                probePosition = new Vector2(base._Actor.Position.X, base._Actor.Position.Y - _groundCheckYThreshold * 4.0f);
            }

            Vector2 velocity;
            if (_gravityFlipped)
            {
                velocity = new Vector2(_actor.Physics.VelocityX, Math.Abs(_actor.Physics.VelocityY) - _groundCheckYThreshold * 4.0f / time);
            }
            else
            {
                velocity = new Vector2(_actor.Physics.VelocityX, Math.Abs(_actor.Physics.VelocityY) + _groundCheckYThreshold * 4.0f / time);
            }

            // Test collision with every image for this collider.
            int i = 0;
            while (i < obj.Collision.Images.Count)
            {
                T2DPolyImage polyImage = obj.Collision.Images[i] as T2DPolyImage;
                if (polyImage != null)
                {
                    bool retVal = Collision2D.IntersectMovingPolyPoly(
                                               time,
                                               base._GroundPolyImage.CollisionPoly,
                                               polyImage.CollisionPoly,
                                               probePosition,
                                               polyImage.SceneObject.Position,
                                               base._GroundPolyImage.SceneObject.Rotation,
                                               polyImage.SceneObject.Rotation,
                                               velocity,
                                               Vector2.Zero,
                                               ref location,
                                               ref normal,
                                               ref penetrationVector,
                                               ref penetration);

                    if (retVal == true)
                    {
                        // Contacts are kept by the sign of the normal's Y. Without flipped
                        // gravity, only negative normals are kept; with flipped gravity and
                        // GravityFlipY, only positive ones; with flipped gravity alone, any
                        // normal.
                        if (!(_gravityFlipped && _gravityFlipY && normal.Y <= 0.0f) &&
                            !(!_gravityFlipped && normal.Y >= 0.0f))
                        {
                            T2DCollisionInfo info = new T2DCollisionInfo();
                            // Under flipped gravity the kept normal is negated, and the contact
                            // point is placed halfway along the penetration vector.
                            info.Normal = _gravityFlipped ? -normal : normal;
                            info.Penetration = penetrationVector;
                            info.Position = location + penetrationVector / 2.0f;
                            _groundCollisionList.Add(info);
                            if (_gravityFlipped && _gravitySticky && _gravityFlipY)
                            {
                                _gravityStickyReady = true;
                            }
                        }
                    }
                }

                i++;
            }
        }
        #endregion

        #region Classes

        // Names of events posted through the game's event manager when the actor spawns, takes
        // damage or dies. An empty name posts nothing.
        public class callEvents
        {
            protected string _spawnedEvent = "";
            public string OnSpawnedEvent
            {
                get
                {
                    return _spawnedEvent;
                }

                set
                {
                    _spawnedEvent = value;
                }
            }

            protected string _damagedEvent = "";
            public string OnDamagedEvent
            {
                get
                {
                    return _damagedEvent;
                }

                set
                {
                    _damagedEvent = value;
                }
            }

            protected string _deathEvent = "";
            public string OnDeathEvent
            {
                get
                {
                    return _deathEvent;
                }

                set
                {
                    _deathEvent = value;
                }
            }
        }
        // One step sound: SetStepAnimSound ties the sound to the given frame of the animation
        // through AddStepSoundFrame.
        public class stepSound
        {
            protected T2DAnimationData _animation;
            public T2DAnimationData Animation
            {
                get
                {
                    return _animation;
                }

                set
                {
                    _animation = value;
                }
            }

            protected string _sound = "";
            public string Sound
            {
                get
                {
                    return _sound;
                }

                set
                {
                    _sound = value;
                }
            }

            protected int _frame;
            public int PlaySoundOnFrame
            {
                get
                {
                    return _frame;
                }
                set
                {
                    _frame = value;
                }
            }
        }
        // Sound names tied to animations in _initAnimationManager; empty names are skipped.
        public class soundList
        {
            protected string _dieSound = "";
            public string DyingSound
            {
                get
                {
                    return _dieSound;
                }

                set
                {
                    _dieSound = value;
                }
            }

            protected string _spawnSound = "";
            public string SpawningSound
            {
                get
                {
                    return _spawnSound;
                }

                set
                {
                    _spawnSound = value;
                }
            }

            protected string _idleSound = "";
            public string IdleSound
            {
                get
                {
                    return _idleSound;
                }

                set
                {
                    _idleSound = value;
                }
            }

            protected string _damagedSound = "";
            public string DamagedSound
            {
                get
                {
                    return _damagedSound;
                }

                set
                {
                    _damagedSound = value;
                }
            }

            protected string _fallSound = "";
            public string FallingSound
            {
                get
                {
                    return _fallSound;
                }

                set
                {
                    _fallSound = value;
                }
            }

            protected string _landSound = "";
            public string LandingSound
            {
                get
                {
                    return _landSound;
                }

                set
                {
                    _landSound = value;
                }
            }
        }

        // Ground physics after the base update. During a swap or a shot, move speed is held at
        // zero; otherwise a boost adds force; otherwise crouching clamps speed and picks crouch or
        // crouchWalk. After that, normal gravity clears sticky-ready, and a running rotation reset
        // advances.
        protected class worldActorOnGroundState : ActorComponent.OnGroundState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                Actor_WorldComponent a = actor as Actor_WorldComponent;

                if (a._actor.IsRegistered == false)
                {
                    return;
                }

                if (a == null)
                {
                    return;
                }
                else
                {
                    base.UpdatePhysics(actor, elapsed);

                    if (a._swappingActors == true || a._shootAttacking == true)
                    {
                        a._moveSpeed = Vector2.Zero;
                    }
                    else if (a._boosting == true)
                    {
                        // Entering the boost animation zeroes vertical velocity once, on the first
                        // boosting update.
                        if (a.AnimationManager.CurrentState.StateName != "boost")
                        {
                            a.Actor.Physics.VelocityY = 0.0f;
                            FSM.Instance.SetState(a._animationManager, "boost");
                        }

                        // Each boosting update adds BoostForce.X in the facing direction and sets
                        // Y to (VelocityY ∓ BoostForce.Y) × _airDecel. With force (20, 5), facing
                        // right, normal gravity, air decel 0.5 and VelocityY 0, VelocityX grows by
                        // 20 and VelocityY becomes -2.5.
                        a.Actor.Physics.VelocityX += (a._lastMoveRight == true ? a._boostForce.X : -a._boostForce.X);
                        a.Actor.Physics.VelocityY = (a.Actor.Physics.VelocityY + (a._gravityFlipped == true && a._gravityFlipY == true ? a._boostForce.Y : -a._boostForce.Y)) * a._airDecel;
                    }
                    else if (a._crouching == true)
                    {
                        // The animation follows exact velocity: zero velocity picks crouch, and
                        // any non-zero velocity picks crouchWalk.
                        a._moveSpeed.X = MathHelper.Clamp(a._moveSpeed.X, -a._maxCrouchWalkSpeed, a._maxCrouchWalkSpeed);

                        if (a.AnimationManager.CurrentState.StateName != "crouch" && a.Actor.Physics.Velocity == Vector2.Zero)
                        {
                            FSM.Instance.SetState(a._animationManager, "crouch");
                        }
                        else if (a.AnimationManager.CurrentState.StateName != "crouchWalk" && a.Actor.Physics.Velocity != Vector2.Zero)
                        {
                            FSM.Instance.SetState(a._animationManager, "crouchWalk");
                        }
                    }

                    // Below this point, only flipped-gravity ground frames and rotation resets run.
                    // Normal-gravity ground contact clears the sticky-ready flag.
                    if (a._gravityFlipped == false)
                    {
                        a._gravityStickyReady = false;
                        if (a._resetOrientation == 0)
                        {
                            return;
                        }
                    }

                    // With _resetOrientation 1, rotation grows by ResetAngularVelocity until it
                    // reaches 360; any other value shrinks it until it reaches 0. Either end snaps
                    // to 0 and ends weightlessness. Under flipped gravity this part also runs with
                    // no reset pending and takes the shrinking branch, which at rotation 0 just
                    // sets 0 and clears _isWeightless.
                    if (a._resetOrientation == 1)
                    {
                        a.Actor.SetRotation(a.Actor.Rotation + a._resetAngularVelocity, false);

                        if (a.Actor.Rotation >= 360.0f)
                        {
                            a.Actor.SetRotation(0.0f, false);
                            a._resetOrientation = 0;

                            a._isWeightless = false;
                        }
                    }
                    else
                    {
                        a.Actor.SetRotation(a.Actor.Rotation - a._resetAngularVelocity, false);

                        if (a.Actor.Rotation <= 0.0f)
                        {
                            a.Actor.SetRotation(0.0f, false);
                            a._resetOrientation = 0;

                            a._isWeightless = false;
                        }
                    }
                }
            }
        }

        // Dead physics state. Once WorldDieState has hidden the sprite, each update calls
        // _respawn. A weightless actor is set upright with its saved gravity and air values
        // restored, and velocity is held at zero. Nothing runs while _spawning is set.
        protected class worldActorDeadState : ActorComponent.DeadState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                Actor_WorldComponent a = actor as Actor_WorldComponent;

                if (a == null)
                {
                    return;
                }

                if (a._spawning == true)
                {
                    return;
                }

                if (a.AnimatedSprite.Visible == false)
                {
                    a._respawn();
                }

                if (a._isWeightless)
                {
                    a.Actor.SetRotation(0.0f, false);

                    a.Gravity = a._gravityWas;
                    a.AirDecel = a._airDecelWas;
                    a.AirAccel = a._airAccelWas;

                    a._resetOrientation = 0;
                    a._isWeightless = false;
                }

                a._actor.Physics.Velocity = Vector2.Zero;
            }

            /// <summary>
            /// Leaves for the air state once the actor is alive and not spawning.
            /// </summary>
            public override string Execute(IFSMObject obj)
            {
                Actor_WorldComponent a = obj as Actor_WorldComponent;

                if (a.Alive && !a._spawning)
                {
                    return "inAir";
                }

                return null;
            }
        }

        // Air physics after the base update. A swap freezes the actor, and a boost adds force as
        // on the ground. A weightless actor is nudged when still and rotated back while a reset
        // runs, and CanMove applies the horizontal-move lock.
        protected class worldInAirState : ActorComponent.InAirState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                Actor_WorldComponent a = actor as Actor_WorldComponent;
                if (a == null)
                {
                    return;
                }
                else
                {
                    base.UpdatePhysics(actor, elapsed);

                    if (a._swappingActors == true)
                    {
                        a._moveSpeed = Vector2.Zero;
                        a._actor.Physics.Velocity = Vector2.Zero;
                    }
                    else if (a._boosting == true)
                    {
                        if (a.AnimationManager.CurrentState.StateName != "boost")
                        {
                            a.Actor.Physics.VelocityY = 0.0f;
                            FSM.Instance.SetState(a._animationManager, "boost");
                        }

                        a.Actor.Physics.VelocityX += (a._lastMoveRight == true ? a._boostForce.X : -a._boostForce.X);
                        a.Actor.Physics.VelocityY = (a.Actor.Physics.VelocityY + (a._gravityFlipped == true && a._gravityFlipY == true ? a._boostForce.Y : -a._boostForce.Y)) * a._airDecel;
                    }

                    if (a._isWeightless)
                    {
                        if (a.Actor.Physics.Velocity == Vector2.Zero)
                        {
                            a.Actor.Physics.Velocity = new Vector2(0.0f, -a._nudgeVelocity);
                        }

                        if (a._resetOrientation == 1)
                        {
                            a.Actor.SetRotation(a.Actor.Rotation + a._resetAngularVelocity, false);

                            if (a.Actor.Rotation >= 360.0f)
                            {
                                a.Actor.SetRotation(0.0f, false);
                                a._resetOrientation = 0;
                                a._isWeightless = false;
                            }
                        }
                        else if (a._resetOrientation != 0)
                        {
                            a.Actor.SetRotation(a.Actor.Rotation - a._resetAngularVelocity, false);
                            if (a.Actor.Rotation <= 0.0f)
                            {
                                a.Actor.SetRotation(0.0f, false);
                                a._resetOrientation = 0;
                                a._isWeightless = false;
                            }
                        }
                    }

                    a.CanMove();
                }
            }
        }

        // Animation manager that adds the world states. Each state's Enter sets the animation to
        // play and plays it at once unless a transition is under way. Each Execute returns the
        // name of the next state, or null to stay, and most check death and climbing first.
        public class Actor_WorldAnimationManager : ActorComponent.ActorAnimationManager
        {
            private Actor_WorldComponent _actorComponent;

            public Actor_WorldAnimationManager(Actor_WorldComponent actorComponent)
                : base(actorComponent)
            {
                _actorComponent = actorComponent;
            }

            /// <summary>
            /// Registers the added states by name after the base states and starts the machine in
            /// spawn, so each registration begins with SpawnState.
            /// </summary>
            protected override void _registerAnimStates()
            {
                base._registerAnimStates();

                FSM.Instance.RegisterState<SpawnState>(this, "spawn");
                FSM.Instance.RegisterState<WorldDieState>(this, "die");
                FSM.Instance.RegisterState<CrouchState>(this, "crouch");
                FSM.Instance.RegisterState<BoostState>(this, "boost");
                FSM.Instance.RegisterState<CrouchWalkState>(this, "crouchWalk");
                FSM.Instance.RegisterState<ShootState>(this, "shoot");
                FSM.Instance.RegisterState<MeleeState>(this, "melee");
                FSM.Instance.RegisterState<SwapActorState>(this, "swapActors");
                FSM.Instance.RegisterState<WorldJumpState>(this, "jump");
                FSM.Instance.RegisterState<WorldFallState>(this, "fall");
                FSM.Instance.RegisterState<WorldIdleState>(this, "idle");
                FSM.Instance.RegisterState<WorldRunState>(this, "run");
                FSM.Instance.RegisterState<WorldRunJumpState>(this, "runJump");
                FSM.Instance.RegisterState<WorldRunFallState>(this, "runFall");
                FSM.Instance.RegisterState<WorldClimbIdleState>(this, "climbIdle");
                FSM.Instance.RegisterState<WorldClimbUpState>(this, "climbUp");
                FSM.Instance.RegisterState<WorldClimbDownState>(this, "climbDown");
                FSM.Instance.RegisterState<WorldClimbJumpState>(this, "climbJump");
                FSM.Instance.RegisterState<InertiaState>(this, "inertia");

                _currentState = FSM.Instance.GetState(this, "spawn");
            }

            /// <summary>
            /// Crouching in place. Leaves for die, the matching climb state, fall when airborne and
            /// falling fast enough, crouchWalk or run when moving, and idle when no longer
            /// crouching.
            /// </summary>
            public class CrouchState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.CrouchAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else if (!animationManager._actorComponent._onGround)
                    {
                        // Fall test shared by several states: the Y velocity, negated while
                        // sticky-ready, must exceed _ActorMaxY × _gravity. With _ActorMaxY 300 and
                        // gravity 1, Y velocity must exceed 300; below that, the state is kept
                        // while airborne.
                        if ((animationManager._actorComponent._gravityStickyReady ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                            animationManager._actorComponent._ActorMaxY * animationManager._actorComponent._gravity)
                        {
                            return "fall";
                        }
                    }
                    else if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                    {
                        if (animationManager._actorComponent._crouching)
                        {
                            return "crouchWalk";
                        }
                        else
                        {
                            return "run";
                        }
                    }
                    else if (animationManager._actorComponent._crouching)
                    {
                        return null;
                    }
                    else
                    {
                        return "idle";
                    }

                    return null;
                }
            }

            /// <summary>
            /// Moving while crouched. Stays while moving and crouching, goes to runFall rather than
            /// fall when airborne, and goes to crouch when stopped.
            /// </summary>
            public class CrouchWalkState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.CrouchWalkAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else if (!animationManager._actorComponent._onGround)
                    {
                        if ((animationManager._actorComponent._gravityStickyReady ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                            animationManager._actorComponent._ActorMaxY * animationManager._actorComponent._gravity)
                        {
                            return "runFall";
                        }
                    }
                    else if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                    {
                        if (animationManager._actorComponent._crouching)
                        {
                            return null;
                        }
                        else
                        {
                            return "run";
                        }
                    }
                    else if (animationManager._actorComponent._crouching)
                    {
                        return "crouch";
                    }
                    else
                    {
                        return "idle";
                    }

                    return null;
                }
            }
            /// <summary>
            /// Stays until _boosting is false, then picks runFall or fall in the air, or run or
            /// idle on the ground. Vertical velocity is zeroed before runFall.
            /// </summary>
            public class BoostState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent._boostAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else if (animationManager._actorComponent._boosting == false)
                    {
                        if (!animationManager._actorComponent._onGround)
                        {
                            if ((animationManager._actorComponent._gravityStickyReady ?
                                -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                                animationManager._actorComponent._ActorMaxY * animationManager._actorComponent._gravity)
                            {
                                animationManager._actorComponent.Actor.Physics.VelocityY = 0.0f;

                                return "runFall";
                            }
                            else
                            {
                                return "fall";
                            }
                        }
                        else if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                        {
                            return "run";
                        }
                        else
                        {
                            return "idle";
                        }
                    }

                    return null;
                }
            }
            /// <summary>
            /// Plays JumpAnim. The climb direction reads the Y move speed with its sign flipped
            /// under reversed gravity; the other transitions follow the shared pattern.
            /// </summary>
            public class WorldJumpState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.JumpAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if ((animationManager._actorComponent._gravityFlipped == true ? -animationManager._actorComponent._moveSpeed.Y :
                            animationManager._actorComponent._moveSpeed.Y) < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if ((animationManager._actorComponent._gravityFlipped == true ? -animationManager._actorComponent._moveSpeed.Y :
                            animationManager._actorComponent._moveSpeed.Y) > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else if (!animationManager._actorComponent._onGround)
                    {
                        if ((animationManager._actorComponent._gravityStickyReady ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                            animationManager._actorComponent._ActorMaxY * animationManager._actorComponent._gravity)
                        {
                            return "fall";
                        }
                    }
                    else if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                    {
                        return "run";
                    }
                    else
                    {
                        return "idle";
                    }

                    return null;
                }

                /// <summary>
                /// For the player, leaving the jump kills the permanent "#playerJump" event before
                /// the base exit.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent.Actor.TestObjectType(PlatformerData.PlayerObjectType))
                    {
                        Game.Instance.EventManager.KillPermanentEvent("#playerJump");
                    }

                    base.Exit(obj);
                }
            }
            /// <summary>
            /// Plays SpawnAnim. As soon as it stops, or at once without one, it completes the
            /// respawn through _respawnAnimFinished and moves to fall.
            /// </summary>
            public class SpawnState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.SpawnAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent.SpawnAnim == null || animationManager._actorComponent._animatedSprite.IsAnimationPlaying == false)
                    {
                        animationManager._actorComponent._respawnAnimFinished();
                        return "fall";
                    }

                    return null;
                }
            }
            /// <summary>
            /// Plays ShootAnim and returns to idle when it stops or is missing. Exit clears
            /// _shootAttacking, so the next shot can start.
            /// </summary>
            public class ShootState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.ShootAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._animatedSprite.IsAnimationPlaying == false || animationManager._actorComponent.ShootAnim == null)
                    {
                        return "idle";
                    }

                    return null;
                }

                public override void Exit(IFSMObject obj)
                {
                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    animationManager._actorComponent._shootAttacking = false;

                    base.Exit(obj);
                }
            }
            /// <summary>
            /// Plays MeleeAnim and returns to idle when it stops, removing the melee object. Exit
            /// removes it too, so leaving for die mid-swing also clears it; the second call does
            /// nothing. Exit also clears the transitioning flag and resets _targetFrame.
            /// </summary>
            public class MeleeState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.MeleeAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._animatedSprite.IsAnimationPlaying == false)
                    {
                        animationManager._actorComponent.FinishMeleeAttack();

                        return "idle";
                    }

                    return null;
                }

                public override void Exit(IFSMObject obj)
                {
                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioning = false;
                    animationManager._actorComponent.FinishMeleeAttack();
                    _targetFrame = 0;
                }
            }

            /// <summary>
            /// On Enter, plays DieAnim unless the previous state was die. Once the animation is
            /// missing or finished and no death spawn is pending, the actor is hidden, and the dead
            /// physics state then calls _respawn. It goes to spawn when respawning is allowed.
            /// Otherwise the death scene may start with a 4.0 fade-out, and the actor is marked for
            /// deletion. An actor alive again returns to idle.
            /// </summary>
            public class WorldDieState : ActorAnimationManager.DieState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    if (animationManager._previousState.StateName != "die")
                    {
                        animationManager._transitioningTo = animationManager._actorComponent.DieAnim;

                        if (animationManager._transitioning == false)
                        {
                            animationManager._playAnimation(animationManager._transitioningTo);
                        }
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;


                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent.DieAnim == null ||
                        animationManager._actorComponent._animatedSprite.IsAnimationPlaying == false && animationManager._actorComponent._spawnOnDeathPending == false)
                    {
                        animationManager._actorComponent._actor.Visible = false;

                        if (animationManager._actorComponent._allowRespawn)
                        {
                            return "spawn";
                        }
                        else
                        {
                            if (animationManager._actorComponent._abilityChangeSceneOnDeath == true)
                            {
                                if (animationManager._actorComponent._deathScene != "" && animationManager._actorComponent._deathScene != null)
                                {
                                    animationManager._actorComponent.StartNextScene(animationManager._actorComponent._deathScene, 0.1f, 4.0f);
                                }
                            }

                            animationManager._actorComponent._actor.MarkForDelete = true;
                        }
                    }

                    if (animationManager._actorComponent._alive)
                    {
                        return "idle";
                    }
                    else if (animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return null;
                    }

                    return null;
                }
            }

            /// <summary>
            /// Plays the swap animation. When it stops or is missing, finishes the swap and goes to
            /// idle.
            /// </summary>
            public class SwapActorState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.SwapActorsAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent.SwapActorsAnim == null || animationManager._actorComponent._animatedSprite.IsAnimationPlaying == false)
                    {
                        animationManager._actorComponent._actorSwapAnimFinished();
                        return "idle";
                    }

                    return null;
                }
            }

            // idle state can transition to run or jump
            public class WorldIdleState : ActorAnimationManager.AnimationState
            {
                /// <summary>
                /// Idle on the ground. Besides die and climbing, it falls when FallingFromGround
                /// reports it and the Y velocity, negated while sticky-ready, is positive. When
                /// moving it chooses run, or runFall when grounded with positive Y velocity.
                /// </summary>
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // Fudge the standToFallThreshold to account for the actor moving back onto level ground
                    // from an inverted jump.
                    float standToFallThreshold = animationManager._standToFallThreshold;

                    // The threshold is a manager field read by FallingFromGround, so it is set to
                    // 0.075 only for that call and restored on each path before returning.
                    if (animationManager._actorComponent._gravityStickyReady == true)
                    {
                        animationManager._standToFallThreshold = 0.075f;
                    }

                    if (animationManager.FallingFromGround)
                    {
                        animationManager._standToFallThreshold = standToFallThreshold;

                        if ((animationManager._actorComponent._gravityStickyReady == true ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) > 0.0f)
                        {
                            return "fall";
                        }
                    }

                    animationManager._standToFallThreshold = standToFallThreshold;

                    // We may have jumped (force us into air state)
                    if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                    {
                        if (animationManager._actorComponent._onGround == false)
                        {
                            return "run";
                        }
                        else if ((animationManager._actorComponent._gravityStickyReady == true ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) > 0.0f)
                        {
                            return "runFall";
                        }
                        else
                        {
                            return "run";
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// Clears sticky-ready, and when falling damage is on and no fall is being tracked,
            /// records the fall start; both happen before the base Enter.
            /// </summary>
            public class WorldFallState : ActorAnimationManager.FallState
            {
                public override void Enter(IFSMObject obj)
                {
                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    if (animationManager._actorComponent._gravityStickyReady == true)
                    {
                        animationManager._actorComponent._gravityStickyReady = false;
                    }

                    if (animationManager._actorComponent._fallPosition == Vector2.Zero && animationManager._actorComponent.AbilityFallingDamage)
                    {
                        animationManager._actorComponent._fallPosition = animationManager._actorComponent.Actor.Position;
                    }

                    base.Enter(obj);
                }
            }

            public class WorldRunFallState : ActorAnimationManager.RunFallState
            {
                public override void Enter(IFSMObject obj)
                {
                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    // Unlike WorldFallState, a sticky-ready actor entering runFall also flips
                    // gravity back.
                    if (animationManager._actorComponent._gravityStickyReady == true)
                    {
                        animationManager._actorComponent.ReverseGravity(false);
                        animationManager._actorComponent._gravityStickyReady = false;
                    }

                    if (animationManager._actorComponent._fallPosition == Vector2.Zero && animationManager._actorComponent.AbilityFallingDamage)
                    {
                        animationManager._actorComponent._fallPosition = animationManager._actorComponent.Actor.Position;
                    }

                    base.Enter(obj);
                }
            }

            /// <summary>
            /// Running. It uses the same sticky threshold swap as idle, then slides when input
            /// opposes the current move direction. It goes to idle when input stops, or, with speed
            /// scaling, when speed falls to MinRunAnimSpeed × MaxMoveSpeed or below; otherwise it
            /// scales the run animation by speed.
            /// </summary>
            public class WorldRunState : ActorAnimationManager.AnimationState
            {
                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }

                    // Somewhat fudge the standToFallThreshold to account for the actor moving back onto level ground
                    // from an inverted jump.
                    float standToFallThreshold = animationManager._standToFallThreshold;

                    if (animationManager._actorComponent._gravityStickyReady == true)
                    {
                        animationManager._standToFallThreshold = 0.075f;
                    }

                    if (animationManager.FallingFromGround)
                    {
                        animationManager._standToFallThreshold = standToFallThreshold;

                        if ((animationManager._actorComponent._gravityStickyReady == true ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                            animationManager._actorComponent._actorMaxY * animationManager._actorComponent._gravity)
                        {
                            return "runFall";
                        }
                    }

                    animationManager._standToFallThreshold = standToFallThreshold;

                    if (animationManager._actorComponent._slideAnim != null)
                    {
                        if ((animationManager._actorComponent._moveSpeed.X > 0f && animationManager._actorComponent._moveLeft) ||
                            (animationManager._actorComponent._moveSpeed.X < 0f && animationManager._actorComponent._moveRight))
                        {
                            return "slide";
                        }
                    }

                    // If we've arrived at a threshold where we're not meant to be
                    // running anymore, go back to idle.
                    if ((!animationManager._actorComponent._scaleRunAnimBySpeed &&
                            !animationManager._actorComponent._moveLeft && !animationManager._actorComponent._moveRight) ||
                            (animationManager._actorComponent._scaleRunAnimBySpeed &&
                             animationManager._actorComponent._runAnimSpeedScale <=
                             animationManager._actorComponent._minRunAnimSpeedScale * animationManager._actorComponent._maxMoveSpeed))
                    {
                        return "idle";
                    }

                    // A speed scale of 150 with MaxMoveSpeed 300 plays the run animation at half
                    // speed; with a minimum of 0.1, values of 30 or less switch to idle.
                    if (animationManager._actorComponent._scaleRunAnimBySpeed)
                    {
                        animationManager._actorComponent._animatedSprite.AnimationTimeScale =
                            animationManager._actorComponent._runAnimSpeedScale / animationManager._actorComponent._maxMoveSpeed;
                    }

                    return null;
                }

                /// <summary>
                /// Restores normal animation speed for whatever plays next.
                /// </summary>
                public override void Exit(IFSMObject obj)
                {
                    base.Exit(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._actorComponent._animatedSprite.AnimationTimeScale = 1.0f;
                }
            }

            /// <summary>
            /// Running jump: plays JumpAnim and goes to runFall rather than fall when airborne and
            /// falling.
            /// </summary>
            public class WorldRunJumpState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.JumpAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else if (!animationManager._actorComponent._onGround)
                    {
                        if ((animationManager._actorComponent._gravityStickyReady ?
                            -animationManager._actorComponent.Actor.Physics.Velocity.Y : animationManager._actorComponent.Actor.Physics.Velocity.Y) >
                            animationManager._actorComponent._ActorMaxY * animationManager._actorComponent._gravity)
                        {
                            return "runFall";
                        }
                    }
                    else if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                    {
                        return "run";
                    }
                    else
                    {
                        return "idle";
                    }

                    return null;
                }
            }

            /// <summary>
            /// Stays while climbing with zero Y move speed. When climbing stops, it goes to fall or
            /// idle.
            /// </summary>
            public class WorldClimbIdleState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.ClimbIdleAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                    }
                    else
                    {
                        if (!animationManager._actorComponent._onGround)
                        {
                            return "fall";
                        }
                        else
                        {
                            return "idle";
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Stays while climbing with negative Y move speed. Positive speed switches to
            /// climbDown and zero to climbIdle.
            /// </summary>
            public class WorldClimbUpState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.ClimbUpAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y == 0.0f)
                        {
                            return "climbIdle";
                        }
                    }
                    else
                    {
                        if (!animationManager._actorComponent._onGround)
                        {
                            return "fall";
                        }
                        else
                        {
                            return "idle";
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Stays while climbing with positive Y move speed. Negative speed switches to climbUp
            /// and zero to climbIdle.
            /// </summary>
            public class WorldClimbDownState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.ClimbDownAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y == 0.0f)
                        {
                            return "climbIdle";
                        }
                    }
                    else
                    {
                        if (!animationManager._actorComponent._onGround)
                        {
                            return "fall";
                        }
                        else
                        {
                            return "idle";
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// In the air it stays while VelocityY is zero or negative, then falls as runFall or
            /// fall depending on input. On the ground it goes to run or idle.
            /// </summary>
            public class WorldClimbJumpState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.ClimbJumpAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (animationManager._actorComponent._alive == false || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._Climbing)
                    {
                        if (animationManager._actorComponent._moveSpeed.Y < 0.0f)
                        {
                            return "climbUp";
                        }
                        else if (animationManager._actorComponent._moveSpeed.Y > 0.0f)
                        {
                            return "climbDown";
                        }
                        else
                        {
                            return "climbIdle";
                        }
                    }
                    else
                    {
                        if (!animationManager._actorComponent._onGround)
                        {
                            if (animationManager._actorComponent._actor.Physics.VelocityY > 0.0f)
                            {
                                if (animationManager._actorComponent._moveLeft ||
                                    animationManager._actorComponent._moveRight)
                                {
                                    return "runFall";
                                }
                                else
                                {
                                    return "fall";
                                }
                            }
                        }
                        else
                        {
                            if (animationManager._actorComponent._moveLeft ||
                                animationManager._actorComponent._moveRight)
                            {
                                return "run";
                            }
                            else
                            {
                                return "idle";
                            }
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Stays while the actor is weightless. Afterwards it goes to run or idle on the
            /// ground, or to jump in the air.
            /// </summary>
            public class InertiaState : ActorAnimationManager.AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    base.Enter(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return;
                    }

                    animationManager._transitioningTo = animationManager._actorComponent.InertiaAnim;

                    if (animationManager._transitioning == false)
                    {
                        animationManager._playAnimation(animationManager._transitioningTo);
                    }
                }

                public override string Execute(IFSMObject obj)
                {
                    base.Execute(obj);

                    Actor_WorldAnimationManager animationManager = obj as Actor_WorldAnimationManager;

                    if (animationManager._actorComponent == null)
                    {
                        return null;
                    }

                    if (!animationManager._actorComponent._alive || animationManager._actorComponent._spawnOnDeathPending == true)
                    {
                        return "die";
                    }

                    if (animationManager._actorComponent._isWeightless == false)
                    {
                        if (animationManager._actorComponent._onGround)
                        {
                            if (animationManager._actorComponent._moveLeft || animationManager._actorComponent._moveRight)
                            {
                                return "run";
                            }
                            else
                            {
                                return "idle";
                            }
                        }
                        else
                        {
                            return "jump";
                        }
                    }

                    return null;
                }
            }
        }
        #endregion
    }
}
