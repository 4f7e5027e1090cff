/*
 * Gives an actor a melee weapon body that is mounted to another actor. When it collides with an
 * actor other than its mount, it calls that actor's TakeDamage with MeleeDamage. Registration sets
 * how it follows its mount, puts it in the idle animation state and tags it as a spawned object.
 * Dying removes it from the object database.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework;

namespace PlatformerStarter
{
    /// <summary>
    /// Compoent for Melee weapons
    /// </summary>
    [TorqueXmlSchemaField(Name = "IdleAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "RunningSound", ExportField = false)]
    [TorqueXmlSchemaField(Name = "Gravity", ExportField = false)]
    [TorqueXmlSchemaField(Name = "SpawnAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "LandingAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MaxHealth", ExportField = false)]
    [TorqueXmlSchemaField(Name = "DamageAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "IdleSound", ExportField = false)]
    [TorqueXmlSchemaField(Name = "FallAnim", ExportField = false)]
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "DamagedSound", ExportField = false)]
    [TorqueXmlSchemaField(Name = "FallingSound", ExportField = false)]
    internal class Actor_MeleeComponent : Actor_WorldComponent
    {
        /// <summary>
        /// Damage dealt per collision; the schema attribute on MeleeDamage gives it a default of
        /// 50.
        /// </summary>
        protected float _meleeDamage;

        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float MeleeDamage
        {
            get { return _meleeDamage; }
            set { _meleeDamage = value; }
        }

        /// <summary>
        /// Reads and writes the same _idleAnim field that the base uses for the idle animation.
        /// </summary>
        public T2DAnimationData AttackAnim
        {
            get { return _idleAnim; }
            set { _idleAnim = value; }
        }

        #region Collision
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);

            // The weapon never damages the actor it is mounted to.
            if (ourObject == null || theirObject == null || ourObject.MountedTo == theirObject)
            {
                return;
            }

            if (theirObject.TestObjectType(PlatformerData.DamageTriggerObjecType))
            {
            }
            else
            {
                // Only objects carrying an ActorComponent are damaged, and the weapon object is
                // passed as the damage source.
                if (theirObject.Components.FindComponent<ActorComponent>() != null)
                {
                    theirObject.Components.FindComponent<ActorComponent>().TakeDamage(_meleeDamage, ourObject);
                }
            }
        }
        #endregion


        #region Clone
        public override void CopyTo(TorqueComponent obj)
        {
            // The damage and animation are copied after the base copy, so clones keep the weapon
            // settings.
            base.CopyTo(obj);
            Actor_MeleeComponent meleeComponent = obj as Actor_MeleeComponent;
            meleeComponent.MeleeDamage = this.MeleeDamage;
            meleeComponent.AttackAnim = this.AttackAnim;
        }
        #endregion

        #region Registration

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            // The weapon turns and flips with its mount and is owned by it, but it keeps its own
            // visibility and does not use mount force.
            Actor.TrackMountRotation = true;
            Actor.IsOwnedByMount = true;
            Actor.InheritMountFlip = true;
            Actor.InheritMountVisibility = false;
            Actor.UseMountForce = false;

            // cannot respwan us, our parent has to
            _allowRespawn = false;
            FSM.Instance.SetState(_animationManager, "idle");

            // Tagging it as a spawned object lets the player's respawn mark it for deletion along
            // with other spawned objects.
            _sceneObject.SetObjectType(PlatformerData.SpawnedObjectType, true);

            return true;
        }

        protected override void _die(float damage, T2DSceneObject sourceObject)
        {
            base._die(damage, sourceObject);
            // After the base death handling, the actor is unregistered, which removes the weapon
            // object; its own respawn was turned off at registration.
            TorqueObjectDatabase.Instance.Unregister(_actor);
        }
        #endregion
    }

}
