using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    /// <summary>
    /// Flying enemy that either patrols left and right, turning at walls and at its world limits,
    /// or flies about at random. It holds its height while it flies.
    /// </summary>
    [TorqueXmlSchemaType]
    public class Actor_AIFly : Actor_AIComponent
    {
        /// <summary>
        /// Values start at 1, as in Actor_AIWalk; any value but Random patrols.
        /// </summary>
        public enum _aiStatesList
        {
            Patrol = 1,
            Random = 2,
        }

        #region Fields

        /// <summary>
        /// Set in _OnRegister to the actor's Controller.
        /// </summary>
        private Actor_AIController _aiController;

        protected T2DSceneObject _owner;
        protected T2DSceneObject _pathNode;
        protected _aiStatesList _aiMyState = _aiStatesList.Patrol;

        /// <summary>
        /// In random flight, each tick has a one in this many chance to pick a new direction.
        /// </summary>
        protected int _randomTurnChance = 60;

        #endregion

        #region Properties
        [TorqueXmlSchemaType(DefaultValue = "Patrol")]
        public _aiStatesList InitialAIState
        {
            get { return _aiMyState; }
            set { _aiMyState = value; }
        }

        /// <summary>
        /// The path node a SpawnPoint_AIComponent hands to the flyer it spawns.
        /// </summary>
        public T2DSceneObject PathNodeObject
        {
            get { return _pathNode; }
            set { _pathNode = value; }
        }

        #endregion

        #region Flight

        /// <summary>
        /// Flies left or right, faces that way and keeps CurrentDirection in step. Vertical speed
        /// is cleared, so gravity does not pull the flyer down.
        /// </summary>
        public void Fly(bool flyRight)
        {
            _owner.FlipX = !flyRight;
            CurrentDirection = flyRight ? _enumAIDirection.Right : _enumAIDirection.Left;

            if (flyRight)
                MoveRight();
            else
                MoveLeft();

            _actor.Physics.VelocityY = 0;
        }

        /// <summary>
        /// Keeps flying its current way, and now and then picks a direction at random.
        /// </summary>
        public void FlyRandom()
        {
            if (Game.Instance.Random.Next(_randomTurnChance) == 0)
                CurrentDirection = Game.Instance.Random.Next(2) == 0 ? _enumAIDirection.Left : _enumAIDirection.Right;

            Fly(CurrentDirection == _enumAIDirection.Right);
        }

        #endregion

        #region Interface to ActorCollisionStrategy
        /// <summary>
        /// Turns away from a left or right world limit; a patroller's next update takes the
        /// matching patrol state.
        /// </summary>
        public override void OnWorldLimit(T2DSceneObject ourObject, T2DSceneObject theirObject,
           T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnWorldLimit(ourObject, theirObject, info, ref resolve, ref physicsMaterial);

            // The normal points back inside the limits, so +X means the left limit was hit.
            if (info.Normal.X > 0)
                CurrentDirection = _enumAIDirection.Right;
            else if (info.Normal.X < 0)
                CurrentDirection = _enumAIDirection.Left;
        }
        #endregion

        #region Interface to ActorComponent

        public override void CopyTo(TorqueComponent obj)
        {
            // Let the base class copy its fields
            base.CopyTo(obj);
            // Copy the fields we need
            Actor_AIFly c = obj as Actor_AIFly;
            c.InitialAIState = InitialAIState;
            c.PathNodeObject = PathNodeObject;
        }

        #endregion

        /// <summary>
        /// Each update a patroller takes the patrol state of its current direction, which wall
        /// hits and world limits turn.
        /// </summary>
        protected override void _preUpdate(float elapsed)
        {
            base._preUpdate(elapsed);

            if (!Alive || InitialAIState == _aiStatesList.Random)
                return;

            _aiController.CurrentState = _patrolState();
        }

        /// <summary>
        /// The fly patrol state of the current direction.
        /// </summary>
        private FSMState _patrolState()
        {
            return FSM.Instance.GetState(_aiController, _enumAIDirection.Right == CurrentDirection ? "patrolflyright" : "patrolflyleft");
        }

        #region TorqueObject

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            _owner = owner as T2DSceneObject;
            _aiController = Controller as Actor_AIController;

            // InitialDirection sets the starting facing before the initial state is chosen.
            CurrentDirection = InitialDirection;
            switch (InitialAIState)
            {
                case _aiStatesList.Random:
                    _aiController.CurrentState = FSM.Instance.GetState(_aiController, "flyRandom");
                break;

                default:
                    _aiController.CurrentState = _patrolState();
                break;
            }

            return true;
        }

        #endregion
    }
}
