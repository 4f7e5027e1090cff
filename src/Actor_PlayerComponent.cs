/*
 * Drives the player actor on top of the shared world-actor behavior. On registration it records
 * itself as the game's player actor and lets player triggers collide with it. It hands itself to
 * the single controller named "controller", creating one if absent, and mounts the "Camera" scene
 * camera using the camera settings below. Damage and kill requests are dropped while god mode is
 * on. A respawn reloads the last checkpoint, marks every spawned object for deletion, then resets
 * the actor's position and state and enters the spawn animation state.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;

namespace PlatformerStarter
{
    /// <summary>
    /// Please see Programming the Player section of manual.
    /// </summary>
    [TorqueXmlSchemaField(Name = "RunStepAnimations", ExportField = true)]
    [TorqueXmlSchemaField(Name = "GroundDecel", ExportField = true)]
    [TorqueXmlSchemaField(Name = "DamageTimeout", ExportField = true)]
    [TorqueXmlSchemaField(Name = "AnimationTransitions", ExportField = true)]
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaDependency(Type = typeof(Inventory_Manager))]
    [TorqueXmlSchemaField(Name = "MaxMoveSpeed", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxVelocity", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxHealth", ExportField = true)]
    [TorqueXmlSchemaField(Name = "Health", ExportField = true)]
    [TorqueXmlSchemaField(Name = "Armor", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxVelocity", ExportField = true)]
    [TorqueXmlSchemaField(Name = "GroundAccel", ExportField = true)]
    [TorqueXmlSchemaField(Name = "Lives", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxHealth", ExportField = true)]
    public class Actor_PlayerComponent : Actor_WorldComponent
    {
        /// <summary>
        /// outlines the vertical location for the camera
        /// </summary>
        public enum LocationY
        {
            /// <summary>
            /// The numeric values are used directly as the camera's vertical mount offset in
            /// _OnRegister; for example Bottom converts to -1f and Middle to 0f.
            /// </summary>
            Top = 1,
            Middle = 0,
            Bottom = -1
        }

        protected LocationY _cameraLocation = LocationY.Bottom;
        /// <summary>
        /// Camera mount force; a negative value is clamped to 0 at registration.
        /// </summary>
        protected int _cameraMountForce = 8;
        /// <summary>
        /// Copied to the camera's TrackMountRotation at registration.
        /// </summary>
        protected bool _cameraRotation;

        #region Collision

        /// <summary>
        /// Reacts on collisions
        /// </summary>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);
            // Breakable objects are broken on contact only while the Inertia flag is set; the
            // component is looked up once to test and again to call Break.
            if ( theirObject.Components.FindComponent<InertiaComponents.BreakableComponent2>() != null && this.Inertia)
            {
                theirObject.Components.FindComponent<InertiaComponents.BreakableComponent2>().Break();
            }
        }
        #endregion

        #region Jumping

        /// <summary>
        /// Set the jumping sound and refer to base
        /// </summary>
        public override void Jump()
        {
            // Jumps are ignored while the ability is off or actors are being swapped, so no jump
            // event is posted in those cases.
            if (!_abilityJump || _swappingActors)
            {
                return;
            }

            // The #playerJump event is posted only when starting from a non-jumping state;
            // base.Jump is still called either way.
            if (!_Jumping)
            {
                Game.Instance.EventManager.PostEvent("#playerJump", true);
            }

            base.Jump();
        }
        #endregion Jumping

        #region Custom Attributes
        [TorqueXmlSchemaType(DefaultValue = "Bottom")]
        public LocationY Camera_Location
        {
            get { return _cameraLocation; }
            set { _cameraLocation = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "8")]
        public int Camera_Adhesion
        {
            get { return _cameraMountForce; }
            set { _cameraMountForce = value; }
        }

        public bool Camera_Rotation
        {
            get { return _cameraRotation; }
            set { _cameraRotation = value; }
        }

        #endregion
        #region Taking Damage / Dying / Respawn
        public override void CopyTo(TorqueComponent obj)
        {
            // The three camera settings are copied after the base copy; they reach the camera only
            // when the copy registers.
            base.CopyTo(obj);
            Actor_PlayerComponent playerComponent = obj as Actor_PlayerComponent;
            playerComponent.Camera_Location = this.Camera_Location;
            playerComponent.Camera_Adhesion = this.Camera_Adhesion;
            playerComponent.Camera_Rotation = this.Camera_Rotation;
        }

        /// check to see if cheats are enabled
        public override bool TakeDamage(float damage, T2DSceneObject sourceObject)
        {
            // In god mode the damage is refused and false is returned without reaching the base;
            // the other two overloads do the same.
            if (DevConsole.IsGodMode)
            {
                return false;
            }
            return base.TakeDamage(damage, sourceObject);
        }

        /// check to see if cheats are enabled
        public override bool TakeDamage(float damage, T2DSceneObject sourceObject, bool ignoreArmor)
        {
            if (DevConsole.IsGodMode)
            {
                return false;
            }
            return base.TakeDamage(damage, sourceObject, ignoreArmor);
        }

        /// check to see if cheats are enabled
        public override bool TakeDamage(float damage, T2DSceneObject sourceObject, bool ignoreArmor, bool ignoreDamageTimeout)
        {
            if (DevConsole.IsGodMode)
            {
                return false;
            }
            return base.TakeDamage(damage, sourceObject, ignoreArmor, ignoreDamageTimeout);
        }

        /// to try to take player's life
        public override void Kill(GarageGames.Torque.T2D.T2DSceneObject sourceObject)
        {
            // Kill does nothing in god mode.
            if (!DevConsole.IsGodMode)
            {
                base.Kill(sourceObject);
            }
        }

        /// <summary>
        /// execute when player dies
        /// </summary>
        /// <param name="damage">the amount of damage taken that cause this function to be called</param>
        /// <param name="sourceObject">the object that called this damage</param>
        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            base._die(damage, sourceObject);

            // After the base death handling, the body gets a vertical velocity of minus the jump
            // force, the same magnitude a jump uses.
            _actor.Physics.VelocityY = -_jumpForce;
        }

        /// <summary>
        /// Reset during respawn of the player
        /// </summary>
        protected override void _respawn()
        {
            // reset enemies and dates
            CheckpointManager.Instance.LoadCheckPoint();

            // reset spawned stuff
            foreach (TorqueObject obj in TorqueObjectDatabase.Instance.CurrentFolder)
            {
                // Spawned objects, such as melee weapons tagged at their registration, are only
                // marked for deletion here, after the checkpoint has been reloaded.
                if (obj.TestObjectType(PlatformerData.SpawnedObjectType))
                {
                    obj.MarkForDelete = true;
                }
            }

            base._respawn();

            // The base respawn runs first; when respawn is not allowed, the player state below is
            // left untouched.
            if (!_allowRespawn)
            {
                return;
            }

            // The actor is fetched fresh from the game, set to face right with no velocity or
            // carried movement, and warped to RespawnPosition with its rotation kept.
            _actor = Game.Instance.GetPlayerActor(true);
            _actor.FlipX = false;
            _actor.Physics.Velocity = Microsoft.Xna.Framework.Vector2.Zero;
            _moveSpeed = Microsoft.Xna.Framework.Vector2.Zero;
            _inheritedVelocity = Microsoft.Xna.Framework.Vector2.Zero;
            _actor.WarpToPosition(RespawnPosition, _actor.Rotation);

            // Health is refilled to its maximum and the action flags are cleared, so the player
            // starts facing right, matching _lastMoveRight.
            _alive = true;
            _health = _maxHealth;
            _swappingActors = false;
            _shootAttacking = false;
            _meleeAttacking = false;
            _crouching = false;
            _lastMoveRight = true;
            _spawning = false;

            // Entering the spawn state restarts the spawn animation, as on first registration.
            FSM.Instance.SetState(_animationManager, "spawn");
        }
        #endregion
        /// <summary>
        /// Defaults come from the field initializers: camera at Bottom, adhesion 8 and no rotation
        /// tracking.
        /// </summary>
        public Actor_PlayerComponent()
        {
        }


        #region Registration

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);
            // Registering as the game's player actor is what lets GetPlayerActor return this
            // object, as the respawn and the screen manager rely on.
            Game.Instance.SetPlayerActor(owner as T2DSceneObject);

            // Players may respawn, unlike melee weapons, which turn this off.
            _allowRespawn = true;
            // Adding the player trigger type to the collision mask lets the player hit trigger
            // objects of that type.
            base.Actor.Collision.CollidesWith += PlatformerData.PlayerTriggerObjectType;

            owner.SetObjectType(PlatformerData.PlayerObjectType, true);

            // Only one controller named "controller" is kept: an existing one is reused to possess
            // this player, otherwise a new one is created and named.
            if (TorqueObjectDatabase.Instance.FindObject<Actor_PlayerController>("controller") == null)
            {
                Actor_PlayerController controller = new Actor_PlayerController();
                controller.Name = "controller";
                controller.PossessMover(this);
            }
            else
            {
                Actor_PlayerController controller =
                    TorqueObjectDatabase.Instance.FindObject<Actor_PlayerController>("controller");
                controller.PossessMover(this);
            }

            T2DSceneCamera camera = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
            if (camera != null)
            {
                // The camera mounts to the actor with a vertical offset taken from
                // Camera_Location, for example -1 for Bottom.
                camera.Mount(_actor, string.Empty,
                             new Microsoft.Xna.Framework.Vector2(0f, Convert.ToSingle(_cameraLocation)), 0f, true);
                camera.UseMountForce = true;

                // A negative adhesion is clamped to 0 and stored back, so the property then reads
                // the clamped value.
                if (_cameraMountForce < 0)
                {
                    _cameraMountForce = 0;
                }
                camera.MountForce = _cameraMountForce;

                // World limits are turned off, and rotation tracking follows Camera_Rotation.
                camera.UseCameraWorldLimits = false;
                camera.TrackMountRotation = _cameraRotation;
            }

            FSM.Instance.SetState( _animationManager, "spawn");

            return true;
        }

        #endregion
    }
}
