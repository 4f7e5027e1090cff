// Stand-in for the Platformer Starter Kit framework (GarageGames.Torque.PlatformerFramework):
// a small working replacement written from the game's callers and overrides. Actors move,
// jump, fall, climb, take damage, die and respawn; animation and AI states run through FSM.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;

namespace GarageGames.Torque.PlatformerFramework
{
    /// <summary>An object that runs states through FSM.</summary>
    public interface IFSMObject
    {
        FSMState CurrentState { get; set; }
        FSMState PreviousState { get; set; }
    }

    /// <summary>A state: Enter, Execute (the name of the next state, or null) and Exit.</summary>
    public class FSMState
    {
        public string StateName { get; set; }

        public virtual void Enter(IFSMObject obj)
        {
        }

        public virtual string Execute(IFSMObject obj)
        {
            return null;
        }

        public virtual void Exit(IFSMObject obj)
        {
        }
    }

    /// <summary>Registers each object's states by name and switches between them.</summary>
    public class FSM
    {
        private static FSM _instance = new FSM();
        private Dictionary<IFSMObject, Dictionary<string, FSMState>> _states = new Dictionary<IFSMObject, Dictionary<string, FSMState>>();

        public static FSM Instance { get { return _instance; } }

        public void RegisterState<T>(IFSMObject obj, string name) where T : FSMState, new()
        {
            Dictionary<string, FSMState> states;
            if (!_states.TryGetValue(obj, out states))
            {
                states = new Dictionary<string, FSMState>();
                _states[obj] = states;
            }
            T state = new T();
            state.StateName = name;
            states[name] = state;
        }

        public FSMState GetState(IFSMObject obj, string name)
        {
            Dictionary<string, FSMState> states;
            FSMState state;
            if (name != null && _states.TryGetValue(obj, out states) && states.TryGetValue(name, out state))
            {
                return state;
            }
            return null;
        }

        /// <summary>Exits the current state and enters the named one.</summary>
        public void SetState(IFSMObject obj, string name)
        {
            FSMState state = GetState(obj, name);
            if (state == null)
            {
                return;
            }
            if (obj.CurrentState != null)
            {
                obj.CurrentState.Exit(obj);
            }
            obj.PreviousState = obj.CurrentState;
            obj.CurrentState = state;
            state.Enter(obj);
        }

        /// <summary>Runs the current state and moves to the state its Execute names.</summary>
        public void Execute(IFSMObject obj)
        {
            if (obj.CurrentState == null)
            {
                return;
            }
            string next = obj.CurrentState.Execute(obj);
            if (next != null && (obj.CurrentState == null || next != obj.CurrentState.StateName))
            {
                SetState(obj, next);
            }
        }
    }

    /// <summary>The object types of the platformer.</summary>
    public static class PlatformerData
    {
        public static TorqueObjectType PlayerObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("player"); } }
        public static TorqueObjectType EnemyObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("enemy"); } }
        public static TorqueObjectType ActorObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("actor"); } }
        public static TorqueObjectType PlatformObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("platform"); } }
        public static TorqueObjectType LadderObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("ladder"); } }
        public static TorqueObjectType CollectibleObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("collectible"); } }
        public static TorqueObjectType SpawnedObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("spawnedObject"); } }
        public static TorqueObjectType PlayerTriggerObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("playerTrigger"); } }
        public static TorqueObjectType EnemyTriggerObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("enemyTrigger"); } }
        public static TorqueObjectType ActorTriggerObjectType { get { return TorqueObjectDatabase.Instance.GetObjectType("actorTrigger"); } }
        public static TorqueObjectType DamageTriggerObjecType { get { return TorqueObjectDatabase.Instance.GetObjectType("damageTrigger"); } }
    }
}

namespace GarageGames.Torque.PlatformerFramework
{
    /// <summary>An AI state: Update moves the movers each tick, then Execute names the next state.</summary>
    public class AIState : FSMState
    {
        public virtual void Update(ActorAIController AI)
        {
        }
    }

    /// <summary>
    /// An actor controller run by AI states: each tick the current state's Update, then FSM's
    /// Execute.
    /// </summary>
    public class ActorAIController : ActorController, IFSMObject, ITickObject
    {
        private FSMState _currentState;
        private FSMState _previousState;
        private bool _statesRegistered;

        public FSMState CurrentState { get { return _currentState; } set { _currentState = value; } }
        public FSMState PreviousState { get { return _previousState; } set { _previousState = value; } }

        public override void PossessMover(MoveComponent mover)
        {
            base.PossessMover(mover);
            if (!_statesRegistered)
            {
                _statesRegistered = true;
                _registerAIStates();
            }
            ProcessList.Instance.AddTickCallback(mover.Owner, this);
        }

        protected virtual void _registerAIStates()
        {
        }

        /// <summary>An actor that hits a wall stops there until its state moves it again.</summary>
        public override void ActorHitWall(ActorComponent actor, T2DCollisionInfo info, float dot)
        {
            actor.HorizontalStop();
        }

        public virtual void ProcessTick(Move move, float dt)
        {
            AIState state = _currentState as AIState;
            if (state != null)
            {
                state.Update(this);
            }
            FSM.Instance.Execute(this);
        }

        public virtual void InterpolateTick(float k)
        {
        }

        protected void _moveLeft()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.MoveLeft();
        }

        protected void _moveRight()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.MoveRight();
        }

        protected void _moveUp()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.MoveUp();
        }

        protected void _moveDown()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.MoveDown();
        }

        protected void _horizontalStop()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.HorizontalStop();
        }

        protected void _verticalStop()
        {
            foreach (MoveComponent m in _movers.ToArray()) m.VerticalStop();
        }
    }

    /// <summary>A trigger: calls _onEnter for each object it overlaps that its CollidesWith admits.</summary>
    public class DirectionalTriggerComponent : TorqueComponent
    {
        public T2DSceneObject SceneObject { get; set; }

        protected virtual void _onEnter(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info)
        {
        }

        public virtual void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            resolve = null;
            _onEnter(ourObject, theirObject, info);
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            SceneObject = owner as T2DSceneObject;
            if (SceneObject == null)
            {
                return false;
            }
            if (SceneObject.Collision == null)
            {
                SceneObject.Components.AddComponent(new T2DCollisionComponent());
            }
            SceneObject.Collision.OnCollision = OnCollision;
            SceneObject.Collision.SolveOverlap = false;
            return true;
        }
    }

    /// <summary>A platform actors stand on.</summary>
    public class SolidPlatformComponent : TorqueComponent
    {
        private bool _platformEnabled = true;

        public bool PlatformEnabled { get { return _platformEnabled; } set { _platformEnabled = value; } }

        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            owner.SetObjectType(PlatformerData.PlatformObjectType, true);
            return true;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ((SolidPlatformComponent)obj).PlatformEnabled = PlatformEnabled;
        }
    }

    /// <summary>Marks an object as made by a spawn point.</summary>
    public class SpawnedObjectComponent : TorqueComponent
    {
        public SpawnPointComponent SpawnPoint { get; set; }

        protected override void _OnUnregister()
        {
            if (SpawnPoint != null)
            {
                SpawnPoint.SpawnedObjects.Remove(Owner as T2DSceneObject);
            }
            base._OnUnregister();
        }
    }

    /// <summary>A spawned object that a checkpoint reload can bring back.</summary>
    public class CheckpointSystemSpawnedObjectComponent : SpawnedObjectComponent
    {
        public bool Recover { get; set; }
    }

    /// <summary>
    /// Spawns clones of its SpawnObject template at its position, up to the limit.
    /// </summary>
    public class SpawnPointComponent : TorqueComponent, ITickObject
    {
        protected int _spawnCount;
        protected int _spawnLimit = 1;
        private List<T2DSceneObject> _spawnedObjects = new List<T2DSceneObject>();

        public T2DSceneObject SceneObject { get { return Owner as T2DSceneObject; } }
        public T2DSceneObject SpawnObject { get; set; }
        public List<T2DSceneObject> SpawnedObjects { get { return _spawnedObjects; } }

        /// <summary>
        /// In this stub Spawn has an empty body, so the range check in
        /// ProximitySpawnPointComponent.ProcessTick creates nothing and adds nothing to
        /// SpawnedObjects or _spawnCount, while the kit's spawn point clones SpawnObject here and
        /// registers the copy.
        /// </summary>
        public virtual void Spawn()
        {
        }

        /// <summary>
        /// Deletes what it spawned; each one a checkpoint may recover (not killed) can be spawned
        /// again.
        /// </summary>
        public virtual void Reset()
        {
            foreach (T2DSceneObject obj in _spawnedObjects.ToArray())
            {
                CheckpointSystemSpawnedObjectComponent spawned = obj.Components.FindComponent<CheckpointSystemSpawnedObjectComponent>();
                if (spawned == null || spawned.Recover)
                {
                    _spawnCount--;
                }
                obj.MarkForDelete = true;
            }
            _spawnedObjects.Clear();
        }

        public virtual void ProcessTick(Move move, float elapsed)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }

        protected virtual SpawnedObjectComponent _getSpawnedComponent()
        {
            return new SpawnedObjectComponent { SpawnPoint = this };
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            ProcessList.Instance.AddTickCallback(owner, this);
            return true;
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            SpawnPointComponent s = (SpawnPointComponent)obj;
            s.SpawnObject = SpawnObject;
            s._spawnLimit = _spawnLimit;
        }
    }

    /// <summary>A spawn point that spawns while its Target is within SpawnRange of it.</summary>
    public class ProximitySpawnPointComponent : SpawnPointComponent
    {
        private float _spawnRange = 50;

        public T2DSceneObject Target { get; set; }
        public float SpawnRange { get { return _spawnRange; } set { _spawnRange = value; } }

        public override void ProcessTick(Move move, float elapsed)
        {
            if (Target != null && SceneObject != null && Vector2.Distance(Target.Position, SceneObject.Position) <= _spawnRange)
            {
                Spawn();
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            ProximitySpawnPointComponent s = (ProximitySpawnPointComponent)obj;
            s.Target = Target;
            s.SpawnRange = SpawnRange;
        }
    }

    /// <summary>A proximity spawn point that the checkpoint manager resets on a checkpoint reload.</summary>
    public class CheckpointSystemSpawnPointComponent : ProximitySpawnPointComponent
    {
        protected override SpawnedObjectComponent _getSpawnedComponent()
        {
            return new CheckpointSystemSpawnedObjectComponent { SpawnPoint = this, Recover = true };
        }
    }

    /// <summary>The spawn points of the level; loading a checkpoint resets them.</summary>
    public class CheckpointManager
    {
        private static CheckpointManager _instance = new CheckpointManager();
        private List<SpawnPointComponent> _spawnPoints = new List<SpawnPointComponent>();

        public static CheckpointManager Instance { get { return _instance; } }

        public void RegisterSpawnPoint(SpawnPointComponent spawnPoint)
        {
            _spawnPoints.RemoveAll(s => s.Owner == null || !s.Owner.IsRegistered);
            _spawnPoints.Add(spawnPoint);
        }

        public void LoadCheckPoint()
        {
            _spawnPoints.RemoveAll(s => s.Owner == null || !s.Owner.IsRegistered);
            foreach (SpawnPointComponent spawnPoint in _spawnPoints.ToArray())
            {
                spawnPoint.Reset();
            }
        }
    }

    /// <summary>Holds the object parallax layers follow.</summary>
    public class ParallaxManager
    {
        private static ParallaxManager _instance = new ParallaxManager();

        public static ParallaxManager Instance { get { return _instance; } }

        public T2DSceneObject ParallaxTarget { get; set; }
    }
}
