using System;

namespace PlatformerStarter
{
    using GarageGames.Torque.Core.Xml;
    using GarageGames.Torque.Core;
    using GarageGames.Torque.PlatformerFramework;
    using GarageGames.Torque.Sim;
    using GarageGames.Torque.T2D;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using System.Xml.Serialization;

    /// <summary>
    /// AI-driven enemy actor; each component owns its own Actor_AIController, which takes this
    /// component as its mover on registration and is dropped when the actor dies.
    /// </summary>
    public class Actor_AIComponent : Actor_WorldComponent
    {
        ///<summary>
        ///Standard AI behaviors that the developer can modify via the Commodore editor. The developer/builder can create much more complex behaviors by writing new AI logic scripts and assigning them
        ///to the attacking AI.
        ///</summary>
        // AI Fields

        #region "Standard AI Logic"
        protected float _WorldLimitMinX;
        protected float _WorldLimitMaxX;

        /// <summary>
        /// Left and Right start at 1, so a direction left at its default of 0 matches neither
        /// value.
        /// </summary>
        public enum _enumAIDirection
        {
            Left = 1,
            Right = 2
        }

        /// <summary>
        /// The initial direction is copied on clone but never read in this class.
        /// </summary>
        protected _enumAIDirection _aiInitialDirection;
        protected _enumAIDirection _aiCurrentDirection;
        private Actor_AIController _aiController = new Actor_AIController();
        T2DSceneObject _owner;

        protected float _aiMeleeDistance;
        protected float _aiShootDistance;

        protected bool _moveWhileAttacking;

        #endregion
        #region "Commodore/Torque Variables"

        public bool MoveWhileAttacking
        {
            get
            {
                return _moveWhileAttacking;
            }
            set
            {
                _moveWhileAttacking = value;
            }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public float MeleeAttackDistance
        {
            get
            {
                return _aiMeleeDistance;
            }
            set
            {
                _aiMeleeDistance = value;
            }
        }

        [TorqueXmlSchemaType(DefaultValue = "0")]
        public float ShootAttackDistance
        {
            get
            {
                return _aiShootDistance;
            }
            set
            {
                _aiShootDistance = value;
            }
        }


        /// <summary>
        /// CurrentDirection is runtime state that wall hits flip, so it stays out of XML; CopyTo
        /// still copies it by hand.
        /// </summary>
        [XmlIgnore]
        [TorqueCloneIgnore]
        public _enumAIDirection CurrentDirection
        {
            get
            {
                return _aiCurrentDirection;
            }
            set
            {
                _aiCurrentDirection = value;
            }
        }

        public _enumAIDirection InitialDirection
        {
            get
            {
                return _aiInitialDirection;
            }
            set
            {
                _aiInitialDirection = value;
            }
        }
        #endregion

        #region Callback Functions
        /// <summary>
        /// Installed as the world-limit callback only when the actor has a T2DWorldLimitComponent;
        /// it does nothing yet.
        /// </summary>
        public virtual void OnWorldLimit(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // We've reached the edge of the world ... need to not attempt to move beyond the world now.
        }
        #endregion

        #region Overridden Base Functions
        /// <summary>
        /// Shooting is skipped until engine time reaches _shootSpawnTimeout, so calls made every
        /// tick by the attack state fire at most once per timeout.
        /// </summary>
        public override void Shoot()
        {
            if (TorqueEngineComponent.Instance.TorqueTime < _shootSpawnTimeout)
                return;

            base.Shoot();

        }

        /// <summary>
        /// Collisions are passed to the base class only when the object carries an
        /// Actor_WorldComponent, so other objects that reuse this callback never reach actor
        /// collision handling.
        /// </summary>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            // Verify we're an actor before we do anything with the collision.
            if (ourObject.Components.FindComponent<Actor_WorldComponent>() == null)
                return;

            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);
        }

        public override void CopyTo(GarageGames.Torque.Core.TorqueComponent obj)
        {
            base.CopyTo(obj);

            // The cast result is used without a null check, so this throws if the copy target is
            // not an Actor_AIComponent.
            Actor_AIComponent component = obj as Actor_AIComponent;
            component.MeleeAttackDistance = MeleeAttackDistance;
            component.ShootAttackDistance = ShootAttackDistance;
            component.MoveWhileAttacking = MoveWhileAttacking;
            component.CurrentDirection = CurrentDirection;
            component.InitialDirection = InitialDirection;
        }
        #endregion

        #region Special Utility Functions

        /// <summary>
        /// Variable to determine which side of the attacker the player is on.  Simpler than figuring it out each frame.
        /// </summary>
        protected virtual bool _getDirectionOfPlayer()
        {
            // True when the player is to the left, since this actor's X is greater than the
            // player's.
            if (this._actor.Position.X > Game.Instance.GetPlayerActor(false).Position.X)
                return true;
            else
                return false;
        }

        /// <summary>
        /// A distance of 0 always picks the melee branch below, with shooting as the fallback.
        /// </summary>
        protected virtual void _handleAttack()
        {
            _handleAttack(0);
        }

        protected virtual void _handleAttack(float distance)
        {
            // No new attack state is chosen while a melee or shoot attack is still running.
            if (_meleeAttacking == true || _shootAttacking == true)
                return;

            // Shoot distance is greater than melee distance, and melee distance is less than distance
            if (_aiShootDistance > _aiMeleeDistance && _aiMeleeDistance < distance)
            {
                if (_abilityShoot)
                    _aiController.CurrentState = FSM.Instance.GetState(_aiController, "attackshoot");
                else if (_abilityMelee)
                    _aiController.CurrentState = FSM.Instance.GetState(_aiController, "attackmelee");

            }  // Shoot distance is greater than melee distance, and melee distance is greater than distance
            else if ((_aiShootDistance > _aiMeleeDistance && _aiMeleeDistance >= distance) || (_aiShootDistance < _aiMeleeDistance || distance == 0))
            {
                if (_abilityMelee)
                    _aiController.CurrentState = FSM.Instance.GetState(_aiController, "attackmelee");
                else if (_abilityShoot)
                    _aiController.CurrentState = FSM.Instance.GetState(_aiController, "attackshoot");
            }
        }

        /// <summary>
        /// The base death logic runs first, so Lives and AllowRespawn hold their values after death
        /// when they are checked below.
        /// </summary>
        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            // Apply any death generic death logic that would need to be applied hence exit the _die function.
            base._die(damage, sourceObject);

            // If it's a spawned object, and all checkpoint requirements are met, this enemy should never respawn once they're dead.
            if (_actor.TestObjectType(PlatformerData.SpawnedObjectType))
            {
                // Setting Recover to false keeps the checkpoint system from bringing back this
                // spawned enemy.
                CheckpointSystemSpawnedObjectComponent checkpointComponent = _actor.Components.FindComponent<CheckpointSystemSpawnedObjectComponent>();
                if (checkpointComponent != null)
                    checkpointComponent.Recover = false;
            }

            #region Scene Change Checks
            // An empty death scene name turns scene changes off even when the ability is enabled.
            if (_abilityChangeSceneOnDeath == true && _deathScene != "")
            {
                // If allow respawn is active, exit out of the function and let things die off normally.
                if (base.AllowRespawn == true && base.Lives > 0)
                    return;

                StartNextScene(_deathScene, 0.1f, 4);
            }
            #endregion

            // The controller is released last, so this component drives no more AI states after
            // death.
            _aiController = null;
        }

        /// <summary>
        /// Core settings for a lot of actors are set in here.  Base enemy settings, ai stuff, etc, etc.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Nothing here runs unless the base registration succeeds, because _actor and the
            // collision setup depend on it.
            if (!base._OnRegister(owner))
                return false;

            _owner = owner as T2DSceneObject;
            // For platformer starter kit, Actor_AIComponent is a simple mover

            _aiController.PossessMover(this);

            // The world-limit bounds are cached only when the limit component exists; otherwise
            // both stay at 0.
            if (_actor.Components.FindComponent<T2DWorldLimitComponent>() != null)
            {
                _owner.WorldLimit.OnWorldLimit = OnWorldLimit;

                // Grab and store our min/max bounds.
                _WorldLimitMinX = _owner.WorldLimit.MoveLimitMin.X;
                _WorldLimitMaxX = _owner.WorldLimit.MoveLimitMax.X;

                // Don't want anything else stuffing with our resolution.
                _owner.Collision.ResolveCollision = null;
            }

            owner.SetObjectType(PlatformerData.EnemyObjectType, true);
            // Enemies collide with enemy-only triggers in addition to their normal collision set.
            _actor.Collision.CollidesWith += PlatformerData.EnemyTriggerObjectType;
            // Enemies always register with respawn off, whatever the template set.
            _allowRespawn = false;

            return true;
        }

        #endregion
    }
}
