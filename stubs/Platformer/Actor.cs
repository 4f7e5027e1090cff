// Stand-in for the Platformer Starter Kit framework's actors (GarageGames.Torque.PlatformerFramework):
// ActorComponent with its physics states and animation manager, and the controllers that possess
// actors. Written from the game's overrides and calls; simple platformer physics.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.PlatformerFramework
{
    /// <summary>Something a controller can possess and move.</summary>
    public class MoveComponent : TorqueComponent
    {
        protected MoveController _controller;

        public MoveController Controller { get { return _controller; } set { _controller = value; } }

        public virtual void MoveLeft() { }
        public virtual void MoveRight() { }
        public virtual void MoveUp() { }
        public virtual void MoveDown() { }
        public virtual void HorizontalStop() { }
        public virtual void VerticalStop() { }
    }

    /// <summary>Possesses movers and hands them back.</summary>
    public class MoveController : TorqueObject
    {
        protected List<MoveComponent> _movers = new List<MoveComponent>();

        public List<MoveComponent> Movers { get { return _movers; } }

        public virtual void PossessMover(MoveComponent mover)
        {
            if (mover.Controller != null && mover.Controller != this)
            {
                mover.Controller.UnpossessMover(mover);
            }
            if (!_movers.Contains(mover))
            {
                _movers.Add(mover);
            }
            mover.Controller = this;
        }

        /// <summary>Possesses the mover component of that object.</summary>
        public void PossessMover(T2DSceneObject obj)
        {
            MoveComponent mover = obj == null ? null : obj.Components.FindComponent<MoveComponent>();
            if (mover != null)
            {
                PossessMover(mover);
            }
        }

        public virtual void UnpossessMover(MoveComponent mover)
        {
            _movers.Remove(mover);
            if (mover.Controller == this)
            {
                mover.Controller = null;
            }
        }
    }

    /// <summary>A controller that actors tell of what happens to them.</summary>
    public class ActorController : MoveController
    {
        public virtual void ActorHitWall(ActorComponent actor, T2DCollisionInfo info, float dot) { }
        public virtual void ActorDamaged(ActorComponent actor, float damage, T2DSceneObject sourceObject) { }
        public virtual void ActorSpawned(ActorComponent actor) { }
    }

    /// <summary>
    /// A platformer actor: health, armor, lives, moves, jumps, gravity, ground and ladders,
    /// damage, death and respawn.
    /// </summary>
    public class ActorComponent : MoveComponent, IFSMObject, ITickObject
    {
        #region Physics states

        /// <summary>
        /// A physics state: UpdatePhysics each tick, then Execute picks the next state. The velocity
        /// (keeping what others add, less what the last tick's state added on top) approaches the
        /// move speed as the last tick left it, then the move speed the target speed, by the state's
        /// acceleration.
        /// </summary>
        public class ActorPhysicsState : FSMState
        {
            public virtual void UpdatePhysics(ActorComponent actor, float elapsed) { }
        }

        public class OnGroundState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                actor._actor.Physics.VelocityX = _approach(actor._velocityLessAdded(), actor._moveSpeed.X + actor._inheritedVelocity.X, actor._groundAccel * elapsed);
                actor._moveSpeed.X = _approach(actor._moveSpeed.X, actor._targetSpeedX(), actor._groundAccel * elapsed);
                // An upward push is kept: it lifts the actor off the ground.
                actor._actor.Physics.VelocityY = Math.Min(actor._actor.Physics.VelocityY, 0);
                actor._stateVelocityX = actor._actor.Physics.VelocityX;
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                if (!actor.Alive)
                    return "dead";
                if (actor._Climbing)
                    return "climbing";
                if (!actor._onGround)
                    return "inAir";
                return null;
            }
        }

        public class InAirState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                actor._actor.Physics.VelocityX = _approach(actor._velocityLessAdded(), actor._moveSpeed.X, actor._airAccel * elapsed);
                actor._moveSpeed.X = _approach(actor._moveSpeed.X, actor._targetSpeedX(), actor._airAccel * elapsed);
                actor._stateVelocityX = actor._actor.Physics.VelocityX;
                actor._actor.Physics.VelocityY = Math.Min(actor._actor.Physics.VelocityY + actor._gravity * elapsed, actor._maxFallSpeed);
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                if (!actor.Alive)
                    return "dead";
                if (actor._Climbing)
                    return "climbing";
                if (actor._onGround)
                    return "onGround";
                return null;
            }
        }

        public class ClimbingState : ActorPhysicsState
        {
            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                actor._actor.Physics.Velocity = new Vector2(actor._moveSpeed.X, actor._climbSpeed);
            }

            public override string Execute(IFSMObject obj)
            {
                ActorComponent actor = (ActorComponent)obj;
                if (!actor.Alive)
                    return "dead";
                if (!actor._Climbing)
                    return actor._onGround ? "onGround" : "inAir";
                return null;
            }
        }

        public class DeadState : ActorPhysicsState
        {
            public override void Enter(IFSMObject obj)
            {
                ((ActorComponent)obj)._actor.Physics.Velocity = Vector2.Zero;
            }

            public override void UpdatePhysics(ActorComponent actor, float elapsed)
            {
                actor._actor.Physics.Velocity = Vector2.Zero;
            }

            public override string Execute(IFSMObject obj)
            {
                return ((ActorComponent)obj).Alive ? "inAir" : null;
            }
        }

        #endregion

        #region Animation manager

        /// <summary>Plays the actor's animations through its own animation states.</summary>
        public class ActorAnimationManager : IFSMObject
        {
            protected ActorComponent _actorComponent;
            protected FSMState _currentState;
            protected FSMState _previousState;
            protected T2DAnimationData _transitioningTo;
            protected bool _transitioning;
            protected Dictionary<string, T2DAnimationData> _transitions = new Dictionary<string, T2DAnimationData>();
            protected Dictionary<T2DAnimationData, string> _soundEvents = new Dictionary<T2DAnimationData, string>();
            protected Dictionary<T2DAnimationData, Dictionary<int, string>> _stepSounds = new Dictionary<T2DAnimationData, Dictionary<int, string>>();
            protected float _standToFallThreshold = 0.2f;
            protected static uint _targetFrame;
            private float _airTime;
            private int _lastStepFrame = -1;

            /// <summary>True once the actor has been off the ground for longer than the stand-to-fall threshold.</summary>
            public bool FallingFromGround { get { return _airTime > _standToFallThreshold; } }

            public ActorAnimationManager(ActorComponent actorComponent)
            {
                _actorComponent = actorComponent;
            }

            public FSMState CurrentState { get { return _currentState; } set { _currentState = value; } }
            public FSMState PreviousState { get { return _previousState; } set { _previousState = value; } }

            public void Init()
            {
                _registerAnimStates();
                if (_currentState != null)
                {
                    _currentState.Enter(this);
                }
            }

            /// <summary>The animation played between leaving one state and entering another.</summary>
            public void SetTransition(string fromState, string toState, T2DAnimationData animation)
            {
                _transitions[fromState + "->" + toState] = animation;
            }

            public void SetSoundEvent(T2DAnimationData animation, string sound)
            {
                if (animation != null)
                {
                    _soundEvents[animation] = sound;
                }
            }

            /// <summary>Plays the sound each time the animation reaches that frame.</summary>
            public void AddStepSoundFrame(T2DAnimationData animation, int frame, string sound)
            {
                Dictionary<int, string> frames;
                if (!_stepSounds.TryGetValue(animation, out frames))
                {
                    frames = new Dictionary<int, string>();
                    _stepSounds[animation] = frames;
                }
                frames[frame] = sound;
            }

            public void Update(float elapsed)
            {
                _airTime = _actorComponent._onGround || _actorComponent._Climbing ? 0 : _airTime + elapsed;
                T2DAnimatedSprite sprite = _actorComponent._animatedSprite;
                Dictionary<int, string> steps;
                if (sprite != null && sprite.AnimationData != null && _stepSounds.TryGetValue(sprite.AnimationData, out steps))
                {
                    string step;
                    if (sprite.CurrentFrame != _lastStepFrame && steps.TryGetValue(sprite.CurrentFrame, out step))
                    {
                        GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound(_actorComponent._soundBank, step);
                    }
                    _lastStepFrame = sprite.CurrentFrame;
                }
                if (_transitioning && !_actorComponent._animatedSprite.IsAnimationPlaying)
                {
                    _transitioning = false;
                    _playAnimation(_transitioningTo);
                }
                FSM.Instance.Execute(this);
            }

            protected virtual void _registerAnimStates()
            {
                FSM.Instance.RegisterState<IdleState>(this, "idle");
                FSM.Instance.RegisterState<RunState>(this, "run");
                FSM.Instance.RegisterState<JumpState>(this, "jump");
                FSM.Instance.RegisterState<FallState>(this, "fall");
                FSM.Instance.RegisterState<RunFallState>(this, "runFall");
                FSM.Instance.RegisterState<DieState>(this, "die");
                FSM.Instance.RegisterState<DamageState>(this, "damage");
                _currentState = FSM.Instance.GetState(this, "idle");
            }

            /// <summary>Plays the animation on the actor's sprite; a transition set for this state change plays first.</summary>
            public void _playAnimation(T2DAnimationData animation)
            {
                T2DAnimatedSprite sprite = _actorComponent._animatedSprite;
                if (sprite == null || animation == null)
                {
                    return;
                }
                T2DAnimationData transition;
                if (!_transitioning && _previousState != null && _currentState != null
                    && _transitions.TryGetValue(_previousState.StateName + "->" + _currentState.StateName, out transition)
                    && transition != null && transition != animation)
                {
                    _transitioning = true;
                    _transitioningTo = animation;
                    sprite.PlayAnimation(transition);
                    return;
                }
                sprite.PlayAnimation(animation);
                string sound;
                if (_soundEvents.TryGetValue(animation, out sound) && !string.IsNullOrEmpty(sound))
                {
                    GarageGames.Torque.GameUtil.SoundManager.Instance.PlaySound(_actorComponent._soundBank, sound);
                }
            }

            public class AnimationState : FSMState
            {
            }

            public class IdleState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.IdleAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorComponent a = ((ActorAnimationManager)obj)._actorComponent;
                    if (!a.Alive) return "die";
                    if (!a._onGround) return "fall";
                    if (a._moveSpeed.X != 0) return "run";
                    return null;
                }
            }

            public class RunState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.RunAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorComponent a = ((ActorAnimationManager)obj)._actorComponent;
                    if (!a.Alive) return "die";
                    if (!a._onGround) return "runFall";
                    if (a._moveSpeed.X == 0) return "idle";
                    return null;
                }
            }

            public class JumpState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.JumpAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorComponent a = ((ActorAnimationManager)obj)._actorComponent;
                    if (!a.Alive) return "die";
                    if (a._onGround) return "idle";
                    if (a._actor.Physics.VelocityY > 0) return "fall";
                    return null;
                }
            }

            public class FallState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.FallAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorComponent a = ((ActorAnimationManager)obj)._actorComponent;
                    if (!a.Alive) return "die";
                    if (a._onGround) return a._moveSpeed.X != 0 ? "run" : "idle";
                    return null;
                }
            }

            public class RunFallState : FallState
            {
            }

            public class DieState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.DieAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorComponent a = ((ActorAnimationManager)obj)._actorComponent;
                    return a.Alive ? "idle" : null;
                }
            }

            public class DamageState : AnimationState
            {
                public override void Enter(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    m._playAnimation(m._actorComponent.DamageAnim);
                }

                public override string Execute(IFSMObject obj)
                {
                    ActorAnimationManager m = (ActorAnimationManager)obj;
                    if (!m._actorComponent.Alive) return "die";
                    if (m._actorComponent._animatedSprite == null || !m._actorComponent._animatedSprite.IsAnimationPlaying) return "idle";
                    return null;
                }
            }
        }

        #endregion

        #region Fields

        protected T2DSceneObject _actor;
        protected T2DSceneObject _sceneObject;
        protected T2DAnimatedSprite _animatedSprite;
        protected ActorAnimationManager _animationManager;
        protected FSMState _currentState;
        protected FSMState _previousState;
        protected MoveController _previousController;

        protected float _health = 100;
        protected float _maxHealth = 100;
        protected float _armor;
        protected int _lives = 3;
        protected bool _alive = true;
        protected bool _allowRespawn = true;
        protected float _damageTimeout = 1;
        protected float _lastDamageTime = -1000;
        protected Vector2 _respawnPosition;

        protected Vector2 _moveSpeed;
        protected Vector2 _inheritedVelocity;
        private float? _stateVelocityX;
        private float _addedX;
        protected Vector2 _groundContactPosition;
        protected float _maxMoveSpeed = 20;
        protected float _groundAccel = 100;
        protected float _airAccel = 50;
        protected float _airDecel = 0.5f;
        protected float _gravity = 50;
        protected float _maxFallSpeed = 80;
        protected float _jumpForce = 30;
        protected float _climbSpeed;
        protected float _maxGroundNormalY = -0.707f;
        protected float _groundCheckYThreshold = 0.1f;
        protected float _actorMaxY;
        protected Vector2 _groundSurfaceNormal = new Vector2(0, -1);
        protected Vector2 _platformError;
        protected bool _allowJumpDown = true;
        protected float _jumpDownTimeout = 0.3f;
        protected float _jumpTimeThreshold = 0.1f;
        protected float _climbUpSpeed = 10;
        protected float _climbDownSpeed = 10;
        protected float _climbTimeout = 0.3f;
        protected T2DAnimationData _idleAnim;
        protected T2DAnimationData _runAnim;
        protected T2DAnimationData _jumpAnim;
        protected T2DAnimationData _runJumpAnim;
        protected T2DAnimationData _fallAnim;
        protected T2DAnimationData _slideAnim;
        protected T2DAnimationData _dieAnim;
        protected T2DAnimationData _damageAnim;
        protected bool _onGround;
        protected bool _Jumping;
        protected bool _Climbing;
        protected bool _moveLeft;
        protected bool _moveRight;
        protected bool _moveUp;
        protected bool _moveDown;
        protected bool _jumpDown;
        protected float _jumpDownTime;
        protected bool _useAnimationManagerSoundEvents;
        protected bool _useAnimationStepSoundList;
        protected bool _scaleRunAnimBySpeed;
        protected float _runAnimSpeedScale = 1;
        protected float _minRunAnimSpeedScale = 0.1f;
        protected string _soundBank;
        protected float _time;
        protected List<T2DCollisionInfo> _groundCollisionList = new List<T2DCollisionInfo>();
        protected T2DSceneObject _ladder;
        protected T2DPolyImage _groundPolyImage;

        #endregion

        public ActorComponent()
        {
            _registerPhysicsStates();
            _createAnimationManager();
        }

        #region Properties

        public T2DSceneObject Actor { get { return _actor; } }
        protected T2DSceneObject _Actor { get { return _actor; } }
        public T2DAnimatedSprite AnimatedSprite { get { return _animatedSprite; } }
        public ActorAnimationManager AnimationManager { get { return _animationManager; } }
        public FSMState CurrentState { get { return _currentState; } set { _currentState = value; } }
        public FSMState PreviousState { get { return _previousState; } set { _previousState = value; } }
        protected T2DPolyImage _GroundPolyImage
        {
            get
            {
                if (_groundPolyImage == null)
                {
                    _groundPolyImage = (_actor.Collision != null && _actor.Collision.Images.Count > 0 ? _actor.Collision.Images[0] as T2DPolyImage : null) ?? new T2DPolyImage();
                    _groundPolyImage.SceneObject = _actor;
                }
                return _groundPolyImage;
            }
        }
        /// <summary>How far the actor's feet are below its position.</summary>
        protected float _ActorMaxY { get { return _actorMaxY; } }

        public float Health { get { return _health; } set { _health = MathHelper.Clamp(value, 0, _maxHealth); } }
        public float MaxHealth { get { return _maxHealth; } set { _maxHealth = value; } }
        /// <summary>The share of damage taken away, in percent.</summary>
        public float Armor { get { return _armor; } set { _armor = MathHelper.Clamp(value, 0, 100); } }
        public int Lives { get { return _lives; } set { _lives = value; } }
        public bool Alive { get { return _alive; } }
        public bool AllowRespawn { get { return _allowRespawn; } set { _allowRespawn = value; } }
        public float DamageTimeout { get { return _damageTimeout; } set { _damageTimeout = value; } }
        public Vector2 RespawnPosition { get { return _respawnPosition; } set { _respawnPosition = value; } }

        public float MaxMoveSpeed { get { return _maxMoveSpeed; } set { _maxMoveSpeed = value; } }
        public float GroundAccel { get { return _groundAccel; } set { _groundAccel = value; } }
        public float AirAccel { get { return _airAccel; } set { _airAccel = value; } }
        public float AirDecel { get { return _airDecel; } set { _airDecel = value; } }
        public float Gravity { get { return _gravity; } set { _gravity = value; } }
        public float JumpForce { get { return _jumpForce; } set { _jumpForce = value; } }
        public float MaxGroundNormalY { get { return _maxGroundNormalY; } set { _maxGroundNormalY = value; } }
        public bool ScaleRunAnimBySpeed { get { return _scaleRunAnimBySpeed; } set { _scaleRunAnimBySpeed = value; } }

        public bool AllowJumpDown { get { return _allowJumpDown; } set { _allowJumpDown = value; } }
        public float JumpDownTimeout { get { return _jumpDownTimeout; } set { _jumpDownTimeout = value; } }
        public float JumpTimeThreshold { get { return _jumpTimeThreshold; } set { _jumpTimeThreshold = value; } }
        public float ClimbUpSpeed { get { return _climbUpSpeed; } set { _climbUpSpeed = value; } }
        public float ClimbDownSpeed { get { return _climbDownSpeed; } set { _climbDownSpeed = value; } }
        public float ClimbTimeout { get { return _climbTimeout; } set { _climbTimeout = value; } }

        public T2DAnimationData IdleAnim { get { return _idleAnim; } set { _idleAnim = value; } }
        public T2DAnimationData RunAnim { get { return _runAnim; } set { _runAnim = value; } }
        public T2DAnimationData JumpAnim { get { return _jumpAnim; } set { _jumpAnim = value; } }
        public T2DAnimationData RunJumpAnim { get { return _runJumpAnim; } set { _runJumpAnim = value; } }
        public T2DAnimationData FallAnim { get { return _fallAnim; } set { _fallAnim = value; } }
        public T2DAnimationData SlideAnim { get { return _slideAnim; } set { _slideAnim = value; } }
        public T2DAnimationData DieAnim { get { return _dieAnim; } set { _dieAnim = value; } }
        public T2DAnimationData DamageAnim { get { return _damageAnim; } set { _damageAnim = value; } }
        public T2DAnimationData ClimbIdleAnim { get; set; }
        public T2DAnimationData ClimbUpAnim { get; set; }
        public T2DAnimationData ClimbDownAnim { get; set; }
        public T2DAnimationData ClimbJumpAnim { get; set; }

        #endregion

        #region Moves

        /// <summary>Moves left; the sprite faces the way it moves.</summary>
        public override void MoveLeft() { _moveLeft = true; _moveRight = false; if (_actor != null) _actor.FlipX = true; }
        public override void MoveRight() { _moveRight = true; _moveLeft = false; if (_actor != null) _actor.FlipX = false; }
        public override void MoveUp() { _moveUp = true; _moveDown = false; }
        public override void MoveDown() { _moveDown = true; _moveUp = false; }
        public override void HorizontalStop() { _moveLeft = false; _moveRight = false; }
        public override void VerticalStop() { _moveUp = false; _moveDown = false; }

        /// <summary>Jumps when on the ground or a ladder.</summary>
        public virtual void Jump()
        {
            if (!_alive || !(_onGround || _Climbing))
            {
                return;
            }
            _Climbing = false;
            _onGround = false;
            _Jumping = true;
            _actor.Physics.VelocityY = -_jumpForce;
            _setPhysicsState("inAir");
            FSM.Instance.SetState(_animationManager, "jump");
        }

        /// <summary>Drops through the platform below: platforms are passed through for JumpDownTimeout and until the actor is clear of them.</summary>
        public virtual void JumpDown()
        {
            if (!_alive || !_onGround || !_allowJumpDown)
            {
                return;
            }
            _jumpDown = true;
            _jumpDownTime = _time;
            _onGround = false;
            _actor.Position += new Vector2(0, _groundCheckYThreshold * 8 + 0.5f);
            _setPhysicsState("inAir");
        }

        private float _targetSpeedX()
        {
            return _moveLeft ? -_maxMoveSpeed : (_moveRight ? _maxMoveSpeed : 0);
        }

        /// <summary>The velocity less what the last tick's state added on top of its own step (a boost), as far as it is still there.</summary>
        private float _velocityLessAdded()
        {
            float v = _actor.Physics.VelocityX;
            return v - (_addedX > 0 ? MathHelper.Clamp(v, 0, _addedX) : MathHelper.Clamp(v, _addedX, 0));
        }

        private static float _approach(float value, float target, float step)
        {
            return value < target ? Math.Min(value + step, target) : Math.Max(value - step, target);
        }

        #endregion

        #region Damage

        public virtual bool TakeDamage(float damage, T2DSceneObject sourceObject)
        {
            return TakeDamage(damage, sourceObject, false, false);
        }

        public virtual bool TakeDamage(float damage, T2DSceneObject sourceObject, bool ignoreArmor)
        {
            return TakeDamage(damage, sourceObject, ignoreArmor, false);
        }

        /// <summary>Takes damage less armor; inside the damage timeout nothing is taken. False when none was taken.</summary>
        public virtual bool TakeDamage(float damage, T2DSceneObject sourceObject, bool ignoreArmor, bool ignoreDamageTimeout)
        {
            if (!_alive || damage <= 0)
            {
                return false;
            }
            if (!ignoreDamageTimeout && _time - _lastDamageTime < _damageTimeout)
            {
                return false;
            }
            _lastDamageTime = _time;
            float taken = ignoreArmor ? damage : damage * (100 - _armor) / 100;
            _health -= taken;
            if (_health <= 0)
            {
                _health = 0;
                _die(taken, sourceObject);
            }
            else
            {
                _tookDamage(taken, sourceObject);
            }
            return true;
        }

        public virtual void HealDamage(float amount, T2DSceneObject sourceObject)
        {
            if (_alive)
            {
                _health = Math.Min(_health + amount, _maxHealth);
            }
        }

        public virtual void SetHealth(float health)
        {
            _health = MathHelper.Clamp(health, 0, _maxHealth);
        }

        public virtual void Kill(T2DSceneObject sourceObject)
        {
            if (_alive)
            {
                _health = 0;
                _die(_maxHealth, sourceObject);
            }
        }

        public virtual void Kill()
        {
            Kill(null);
        }

        protected virtual void _tookDamage(float damage, T2DSceneObject sourceObject)
        {
            if (_controller is ActorController)
            {
                ((ActorController)_controller).ActorDamaged(this, damage, sourceObject);
            }
        }

        /// <summary>Dies: a life is taken, collisions end, and the dead state then respawns the actor while it may.</summary>
        protected virtual void _die(float damage, T2DSceneObject sourceObject)
        {
            _alive = false;
            _lives--;
            _moveSpeed = Vector2.Zero;
            _actor.CollisionsEnabled = false;
            _setPhysicsState("dead");
            FSM.Instance.SetState(_animationManager, "die");
        }

        /// <summary>Comes back at RespawnPosition with full health, while respawn is allowed.</summary>
        protected virtual void _respawn()
        {
            if (!_allowRespawn)
            {
                return;
            }
            _health = _maxHealth;
            _alive = true;
            _moveSpeed = Vector2.Zero;
            _actor.Position = _respawnPosition;
            _actor.Physics.Velocity = Vector2.Zero;
            _actor.Visible = true;
            _actor.CollisionsEnabled = true;
            _setPhysicsState("inAir");
        }

        #endregion

        #region Possession

        public void RevertPossession()
        {
            if (_previousController != null)
            {
                _previousController.PossessMover(this);
            }
        }

        #endregion

        #region Collision

        public virtual void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            if (theirObject.TestObjectType(PlatformerData.PlatformObjectType))
            {
                SolidPlatformComponent platform = theirObject.Components.FindComponent<SolidPlatformComponent>();
                if ((platform != null && !platform.PlatformEnabled) || _jumpDown)
                {
                    resolve = null;
                }
            }
            else
            {
                resolve = null;
            }
        }

        /// <summary>Stops the actor against a wall or a ceiling it hit.</summary>
        public virtual void ResolveActorCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, ref T2DCollisionInfo info, T2DCollisionMaterial physicsMaterial, bool handleBoth)
        {
            if (info.Normal.Y < _maxGroundNormalY || _jumpDown)
            {
                return;
            }
            if (Math.Abs(info.Normal.X) > 0.5f)
            {
                if (Math.Sign(_moveSpeed.X) == -Math.Sign(info.Normal.X))
                {
                    _moveSpeed.X = 0;
                }
                _actor.Physics.VelocityX = 0;
                if (_controller is ActorController)
                {
                    ((ActorController)_controller).ActorHitWall(this, info, Vector2.Dot(info.Normal, Vector2.UnitX));
                }
            }
            else if (info.Normal.Y > 0.5f && _actor.Physics.VelocityY < 0)
            {
                _actor.Physics.VelocityY = 0;
            }
        }

        #endregion

        #region Ticks

        public virtual void ProcessTick(Move move, float elapsed)
        {
            if (_actor == null || !_actor.IsRegistered)
            {
                return;
            }
            _time += elapsed;
            _preUpdate(elapsed);
            _postUpdate(elapsed);
        }

        public virtual void InterpolateTick(float k)
        {
        }

        /// <summary>Runs the physics state and the animation state.</summary>
        protected virtual void _preUpdate(float elapsed)
        {
            ActorPhysicsState state = _currentState as ActorPhysicsState;
            if (state != null)
            {
                _stateVelocityX = null;
                state.UpdatePhysics(this, elapsed);
                _addedX = _stateVelocityX.HasValue ? _actor.Physics.VelocityX - _stateVelocityX.Value : 0;
            }
            FSM.Instance.Execute(this);
            if (_animationManager != null)
            {
                _animationManager.Update(elapsed);
            }
        }

        /// <summary>Finds the ground below the actor and updates climbing.</summary>
        protected virtual void _postUpdate(float elapsed)
        {
            _checkGround();
            _updateClimbing();
            if (_onGround)
            {
                _jumpDown = false;
                _Jumping = false;
            }
        }

        private void _checkGround()
        {
            bool wasOnGround = _onGround;
            _onGround = false;
            if (!_alive || _Climbing || _actor.Physics.VelocityY < 0)
            {
                return;
            }
            if (_jumpDown)
            {
                if (_time - _jumpDownTime < _jumpDownTimeout || _inPlatform())
                {
                    return;
                }
                _jumpDown = false;
            }
            T2DSceneObject ground = null;
            T2DCollisionInfo landing = new T2DCollisionInfo();
            foreach (T2DSceneObject obj in T2DSceneGraph.Instance._objects.ToArray())
            {
                if (obj == _actor || !obj.TestObjectType(PlatformerData.PlatformObjectType) || !obj.CollisionsEnabled)
                {
                    continue;
                }
                SolidPlatformComponent platform = obj.Components.FindComponent<SolidPlatformComponent>();
                if (platform != null && !platform.PlatformEnabled)
                {
                    continue;
                }
                _testGroundPolyMove(obj);
                foreach (T2DCollisionInfo info in _groundCollisionList)
                {
                    if (info.Normal.Y <= _maxGroundNormalY)
                    {
                        _onGround = true;
                        ground = obj;
                        landing = info;
                        float top = obj.Position.Y - obj.Size.Y / 2;
                        _actor.Position = new Vector2(_actor.Position.X, top - _actor.Size.Y / 2);
                        _groundContactPosition = new Vector2(_actor.Position.X, top);
                        _inheritedVelocity = obj.Physics != null ? obj.Physics.Velocity : Vector2.Zero;
                        break;
                    }
                }
                _groundCollisionList.Clear();
                if (_onGround)
                {
                    break;
                }
            }
            // A landing is a contact, resolved by the actor's collision resolution as the scene's
            // are. A fall it leaves stops; an actor it sends back up (weightless) is not on the ground.
            if (_onGround && !wasOnGround)
            {
                if (_actor.Collision.ResolveCollision != null)
                {
                    _actor.Collision.ResolveCollision(_actor, ground, ref landing, _actor.Collision.CollisionMaterial, false);
                }
                _onGround = _actor.Physics.VelocityY >= 0;
                _actor.Physics.VelocityY = Math.Min(_actor.Physics.VelocityY, 0);
            }
        }

        /// <summary>True while the actor's box overlaps a platform.</summary>
        private bool _inPlatform()
        {
            foreach (T2DSceneObject obj in T2DSceneGraph.Instance._objects.ToArray())
            {
                T2DCollisionInfo info;
                if (obj != _actor && obj.TestObjectType(PlatformerData.PlatformObjectType) && obj.CollisionsEnabled
                    && Collision2D.Overlap(_actor.Position, _actor.Size, obj.Position, obj.Size, out info))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Fills _groundCollisionList with the contacts of obj just below the actor.</summary>
        protected virtual void _testGroundPolyMove(T2DSceneObject obj)
        {
            _groundCollisionList.Clear();
            Vector2 location = Vector2.Zero, normal = Vector2.Zero, penetration = Vector2.Zero;
            float depth = 0;
            if (Collision2D.IntersectMovingPolyPoly(0.03f, _GroundPolyImage.CollisionPoly, new T2DPolyImage { SceneObject = obj }.CollisionPoly,
                _actor.Position, obj.Position, 0, 0, new Vector2(0, _groundCheckYThreshold / 0.03f), Vector2.Zero,
                ref location, ref normal, ref penetration, ref depth) && normal.Y < 0)
            {
                T2DCollisionInfo info = new T2DCollisionInfo();
                info.Normal = normal;
                info.Penetration = penetration;
                info.Position = location;
                _groundCollisionList.Add(info);
            }
        }

        /// <summary>Climbs while on a ladder and moving up or down.</summary>
        protected virtual void _updateClimbing()
        {
            _ladder = null;
            foreach (T2DSceneObject obj in T2DSceneGraph.Instance._objects.ToArray())
            {
                T2DCollisionInfo info;
                if (obj.TestObjectType(PlatformerData.LadderObjectType)
                    && Collision2D.Overlap(_actor.Position, _actor.Size, obj.Position, obj.Size, out info))
                {
                    _ladder = obj;
                    break;
                }
            }
            if (_ladder == null)
            {
                _Climbing = false;
                return;
            }
            if (_moveUp || _moveDown)
            {
                _Climbing = true;
            }
            if (_Climbing)
            {
                _climbSpeed = _moveUp ? -_climbUpSpeed : (_moveDown ? _climbDownSpeed : 0);
            }
        }

        #endregion

        #region Setup

        protected void _setPhysicsState(string name)
        {
            if (_currentState == null || _currentState.StateName != name)
            {
                FSM.Instance.SetState(this, name);
            }
        }

        protected virtual void _registerPhysicsStates()
        {
            FSM.Instance.RegisterState<OnGroundState>(this, "onGround");
            FSM.Instance.RegisterState<InAirState>(this, "inAir");
            FSM.Instance.RegisterState<ClimbingState>(this, "climbing");
            FSM.Instance.RegisterState<DeadState>(this, "dead");
        }

        protected virtual void _createAnimationManager()
        {
            _animationManager = new ActorAnimationManager(this);
        }

        protected virtual void _initAnimationManager()
        {
            _animationManager.Init();
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            _actor = owner as T2DSceneObject;
            _sceneObject = _actor;
            _animatedSprite = owner as T2DAnimatedSprite;
            if (_actor == null)
            {
                return false;
            }
            owner.SetObjectType(PlatformerData.ActorObjectType, true);
            if (_actor.Physics == null)
            {
                _actor.Components.AddComponent(new T2DPhysicsComponent());
            }
            if (_actor.Collision == null)
            {
                T2DCollisionComponent collision = new T2DCollisionComponent();
                _actor.Components.AddComponent(collision);
            }
            _actor.Collision.CollidesWith += PlatformerData.PlatformObjectType;
            _actor.Collision.OnCollision = OnCollision;
            _actor.Collision.ResolveCollision = ResolveActorCollision;
            _respawnPosition = _actor.Position;
            _currentState = null;
            _setPhysicsState("inAir");
            _initAnimationManager();
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        protected override void _OnUnregister()
        {
            if (_controller != null)
            {
                _controller.UnpossessMover(this);
            }
            base._OnUnregister();
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ActorComponent a = (ActorComponent)obj;
            a.MaxHealth = MaxHealth;
            a._health = _health;
            a.Armor = Armor;
            a.Lives = Lives;
            a.AllowRespawn = AllowRespawn;
            a.DamageTimeout = DamageTimeout;
            a.MaxMoveSpeed = MaxMoveSpeed;
            a.GroundAccel = GroundAccel;
            a.AirAccel = AirAccel;
            a.AirDecel = AirDecel;
            a.Gravity = Gravity;
            a.JumpForce = JumpForce;
            a.MaxGroundNormalY = MaxGroundNormalY;
            a.IdleAnim = IdleAnim;
            a.RunAnim = RunAnim;
            a.JumpAnim = JumpAnim;
            a.FallAnim = FallAnim;
            a.DieAnim = DieAnim;
            a.DamageAnim = DamageAnim;
            a.ClimbIdleAnim = ClimbIdleAnim;
            a.ClimbUpAnim = ClimbUpAnim;
            a.ClimbDownAnim = ClimbDownAnim;
            a.ClimbJumpAnim = ClimbJumpAnim;
        }

        #endregion
    }
}
