using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter
{
    /// <summary>
    /// Component to turn on SpawnOnDeathComponent ability  - Used with Actor_WorldComponent
    /// </summary>
    [TorqueXmlSchemaType]
    class Ability_SpawnOnDeathComponent : TorqueComponent
    {
        /// <summary>
        /// These values are only forwarded to Actor_WorldComponent once, at register time. Changing
        /// them afterwards has no effect on the actor.
        /// </summary>
        protected T2DSceneObject _deathSpawnObject;
        protected float _deathSpawnForce;
        protected Vector2 _deathSpawnVector;
        private List<soundList> _deathSpawnSoundList = new List<soundList>();
      

        /// <summary> List of sound to use for spawned object.  Set as an default value of "" 
        ///
        /// </summary>.
        [TorqueXmlSchemaType(DefaultValue = "")]
        public List<soundList> DeathSpawnSounds
        {
            get { return _deathSpawnSoundList; }
            set { _deathSpawnSoundList = value; }
        }
        /// <summary>
        /// DeathSpawnForce - The spawn speed the object is propelled. 
        /// Default to 0
        /// NOTE: This adds to the DeathSpawnVector as well.
        /// </summary>
        public float DeathSpawnForce
        {
            get { return _deathSpawnForce; }
            set { _deathSpawnForce = value; }
        }
        /// <summary>
        /// DeathSpawnObject
        /// Default to EmptyT2DSceneObject - object will not spawn if there is no Object
        /// This will be the actor to spawn from the entity.
        /// NOTE: SPAWN OBJECTS MUST HAVE RIGIDBODY and Movement Trigger.
        /// </summary>
        public T2DSceneObject DeathSpawnObject
        {
            get { return _deathSpawnObject; }
            set { _deathSpawnObject = value; }
        }
        /// <summary>
        /// DeathSpawnVector
        /// Default to 0,0
        /// The Vector to apply to the spawned actor.  Default is direction should be Vector2(1,0) facing or Vector(-1,0) not facing.
        /// </summary>
        public Vector2 DeathSpawnVector
        {
            get { return _deathSpawnVector; }
            set { _deathSpawnVector = value; }
        }

        protected float _objectSpawnDelay = 0.0f;
        /// <summary>
        /// ObjectSpawnDelay - Object spawns as start of timer -   
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "0")]
        public float SpawnDelay
        {
            get { return _objectSpawnDelay; }
            set { _objectSpawnDelay = value; }
        }

        /// <summary>
        /// Wrapper so the XML schema can author the sounds as a list of objects; only the first
        /// entry is ever used.
        /// </summary>
        public class soundList
        {
            protected string _deathSpawnSound = "";
            public string DeathSpawnSound
            {
                get { return _deathSpawnSound; }
                set { _deathSpawnSound = value; }
            }
        }
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_SpawnOnDeathComponent c = obj as Ability_SpawnOnDeathComponent;
            c.DeathSpawnSounds = DeathSpawnSounds;
            c.DeathSpawnForce = DeathSpawnForce;
            c.DeathSpawnVector = DeathSpawnVector;
            c.DeathSpawnObject = DeathSpawnObject;
            c.SpawnDelay = SpawnDelay;
        }
        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            // Ensures element 0 exists for the read below. The added entry's sound is "", which
            // stands for no sound.
            if (_deathSpawnSoundList.Count == 0)
                {
                _deathSpawnSoundList.Add(new soundList());
            }
            // Registration fails when there is no Actor_WorldComponent, rather than throwing as
            // the other abilities do.
            Actor_WorldComponent actorComponent = owner.Components.FindComponent<Actor_WorldComponent>();
            if (actorComponent != null)
            {
                actorComponent.AbilitySpawnOnDeath = true;
                actorComponent.DeathSpawnVector = DeathSpawnVector;
                actorComponent.DeathSpawnObject = DeathSpawnObject;
                actorComponent.DeathSpawnForce = DeathSpawnForce;
                actorComponent.DeathSpawnSound = _deathSpawnSoundList[0].DeathSpawnSound;
                actorComponent.SpawnOnDeathDelay = _objectSpawnDelay;
            }
            else
            {
                return false;
            }


            return true;
        }
    }
}
