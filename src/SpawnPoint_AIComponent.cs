/*
 * A spawn point that clones its template under the same count and timeout limits as
 * SpawnPoint_Component. It also gives each clone the spawn point's movement limits and, for flying
 * actors, a path node. ProcessTick replaces a player Target with the current player actor before
 * base processing. Spawn builds, sets up and registers each clone. _OnRegister adds the spawn
 * point to CheckpointManager.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil; // Vector2F
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework; // Vector2
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Materials;


namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    public class SpawnPoint_AIComponent : SpawnPoint_Component
    {


        #region Members

        /// <summary>
        /// Starts as a new object. Spawn treats an ObjectId of 0 as meaning that no path node is
        /// set.
        /// </summary>
        protected T2DSceneObject _pathNode = new T2DSceneObject();

        #endregion

        #region Properties

        public T2DSceneObject PathNodeObject
        {
            get { return _pathNode; }
            set { _pathNode = value; }
        }

        #endregion

        #region Interface to game methods

        public override void ProcessTick(Move move, float elapsed)
        {

            // With no target, this tick does no spawn processing at all.
            if (Target == null)
                return;


            // A player target is replaced by whatever actor Game reports now, before base
            // processing uses it.
            if (Target.TestObjectType(PlatformerData.PlayerObjectType))
                Target = Game.Instance.GetPlayerActor();

            base.ProcessTick(move, elapsed);
        }


        public override void Spawn()
        {
            if (SpawnObject == null)
                return;


            // _spawnTimeout is in milliseconds (SpawnTimeout times 1000), and TorqueTime is
            // compared with it directly.
            float time = TorqueEngineComponent.Instance.TorqueTime;

            // Example: with a limit of 2 and SpawnTimeout 2, _spawnTimeout is 2000 and
            // _lastSpawnTime is -2000. At time 500, 2500 > 2000, so a clone spawns, and the next
            // one needs a time greater than 2500.
            if ((_spawnCount < _spawnLimit) && ((time - _lastSpawnTime) > _spawnTimeout))
            {
                                   _lastSpawnTime = time;
                _spawnCount++;
                T2DSceneObject spawnObject = SpawnObject.Clone() as T2DSceneObject;
                spawnObject.Position = SceneObject.Position;


                SpawnedObjectComponent soc = spawnObject.Components.FindComponent<SpawnedObjectComponent>();
                if ((spawnObject.PoolWithComponents) || (soc != null)) // implies object already has script.
                {
                    // A pooled template must already carry the component. Checkpoint-aware
                    // components get Recover set, and each is pointed back at this spawn point.
                    Assert.Fatal(soc != null, "When using spawn points to spawn objects with PoolWithComponents turned on, the SpawnedObjectComponent must already be present on the temlate object.");

                    if (soc is CheckpointSystemSpawnedObjectComponent)
                        (soc as CheckpointSystemSpawnedObjectComponent).Recover = true;

                    soc.SpawnPoint = this;

                }
                else
                {
                    // A template without a SpawnedObjectComponent gets a fresh one from
                    // _getSpawnedComponent.
                    spawnObject.Components.AddComponent(_getSpawnedComponent());

                }

                // If the clone already has a world limit, only MoveLimitMin and MoveLimitMax are
                // overwritten and its other limit settings stay. Otherwise a copy of the spawn
                // point's limit component is added to it.
                if (SceneObject.WorldLimit != null)
                {
                    // The copy goes into a new component rather than moving the spawn point's own
                    // component onto the clone.
                    T2DWorldLimitComponent worldLimitComponent = new  T2DWorldLimitComponent();
                    SceneObject.WorldLimit.CopyTo(worldLimitComponent);
                    if (spawnObject.WorldLimit != null)
                    {
                        spawnObject.Components.FindComponent<T2DWorldLimitComponent>().MoveLimitMax = worldLimitComponent.MoveLimitMax;
                        spawnObject.Components.FindComponent<T2DWorldLimitComponent>().MoveLimitMin = worldLimitComponent.MoveLimitMin;
                    }
                    else
                        spawnObject.Components.AddComponent(worldLimitComponent);
                }

                // Applies only to clones with Actor_AIFly. A node without AI_PathNode gets a
                // warning and is not assigned.
                if (spawnObject.Components.FindComponent<Actor_AIFly>() != null && _pathNode.ObjectId != 0)
                {
                    if (_pathNode.Components.FindComponent<AI_PathNode>() != null)
                        spawnObject.Components.FindComponent<Actor_AIFly>().PathNodeObject = _pathNode;
                    else
                        DevConsole.Warning("The path node object " + _pathNode.Name + ", is not valid because it does not have a AI_PathNode attached to it.");
                }
                SpawnedObjects.Add(spawnObject);

                //  // Add the new object as a spawned object so we can clean it up when needed.
                spawnObject.SetObjectType(PlatformerData.SpawnedObjectType, true);

                // Registration happens last, after components, limits and the object type are in
                // place.
                TorqueObjectDatabase.Instance.Register(spawnObject);
            }
        }
        #endregion

        #region Callbacks

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;


            CheckpointManager.Instance.RegisterSpawnPoint(this);
            return true;
        }

        #endregion
    }
}
