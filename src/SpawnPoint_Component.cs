/*
 * Base spawn point that clones SpawnObject at the spawn point's position. It allows at most
 * SpawnLimit clones and spaces them by SpawnTimeout seconds, converted to milliseconds.
 * ProcessTick refreshes a player Target before base processing. Spawn either links the clone's
 * existing SpawnedObjectComponent or adds one, records and tags the clone, and registers it.
 * _OnRegister adds the spawn point to CheckpointManager.
 */
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.MathUtil; // Vector2F
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework; // Vector2
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    public class SpawnPoint_Component : CheckpointSystemSpawnPointComponent
    {
        #region Members

        /// <summary>
        /// In milliseconds. These defaults apply only when SpawnTimeout is never set.
        /// </summary>
        protected float _spawnTimeout = 500;
        protected float _lastSpawnTime = -100000;

        #endregion

        #region Properties

        /// <summary>
        /// Backs onto the inherited _spawnLimit, which Spawn compares with _spawnCount.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "1")]
        public int SpawnLimit
        {
            get { return _spawnLimit; }
            set { _spawnLimit = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "1")]
        public float SpawnTimeout
        {
            get { return _spawnTimeout; }
            set
            {
                // Example: a value of 1 gives _spawnTimeout 1000 and _lastSpawnTime -1000, so any
                // TorqueTime above 0 already passes the first check.
                _spawnTimeout = value * 1000;
                _lastSpawnTime = -value * 1000;
            }
        }

        #endregion

        #region Interface to game methods

        public override void ProcessTick(Move move, float elapsed)
        {

            if (Target == null)
                return;


            if (Target.TestObjectType(PlatformerData.PlayerObjectType))
                Target = Game.Instance.GetPlayerActor();

            base.ProcessTick(move, elapsed);
        }


        public override void Spawn()
        {
            if (SpawnObject == null)
                return;


            float time = TorqueEngineComponent.Instance.TorqueTime;

            // Both conditions must hold: fewer than SpawnLimit clones so far, and more than
            // _spawnTimeout since the last spawn.
            if ((_spawnCount < _spawnLimit) && ((time - _lastSpawnTime) > _spawnTimeout))
            {
            
                    // The time and count are recorded before the clone is built.
                    _lastSpawnTime = time;
                _spawnCount++;
                T2DSceneObject spawnObject = SpawnObject.Clone() as T2DSceneObject;
                spawnObject.Position = SceneObject.Position;


                SpawnedObjectComponent soc = spawnObject.Components.FindComponent<SpawnedObjectComponent>();
                if ((spawnObject.PoolWithComponents) || (soc != null)) // implies object already has script.
                {
                    Assert.Fatal(soc != null, "When using spawn points to spawn objects with PoolWithComponents turned on, the SpawnedObjectComponent must already be present on the temlate object.");

                    if (soc is CheckpointSystemSpawnedObjectComponent)
                        (soc as CheckpointSystemSpawnedObjectComponent).Recover = true;

                    soc.SpawnPoint = this;

                }
                else
                {
                    spawnObject.Components.AddComponent(_getSpawnedComponent());

                }

                // The clone is recorded in SpawnedObjects and tagged with SpawnedObjectType before
                // registration.
                SpawnedObjects.Add(spawnObject);

                //  // Add the new object as a spawned object so we can clean it up when needed.
                spawnObject.SetObjectType(PlatformerData.SpawnedObjectType, true);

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
