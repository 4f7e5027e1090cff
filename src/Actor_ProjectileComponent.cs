using Microsoft.Xna.Framework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Core.Xml;
using System;

namespace PlatformerStarter
{
    using System.Collections.Generic;
    using Microsoft.Xna.Framework.Graphics;
    using GarageGames.Torque.Materials;
    using GarageGames.Torque.GUI;
    using GarageGames.Torque.PlatformerFramework;

    /// <summary>
    /// A simple projectile that can be used AND destroyed by actors
    /// </summary>
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "DamageAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "FallAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ActorSounds", ExportField = false)]
    [TorqueXmlSchemaField(Name = "IdleAnim", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MaxHealth", ExportField = false)]
    [TorqueXmlSchemaField(Name = "MaxMoveSpeed", ExportField = true)]
    [TorqueXmlSchemaField(Name = "MaxVelocity", ExportField = true)]
    class Actor_ProjectileComponent : Actor_WorldComponent
    {
        protected float _projectileDamage;
        protected List<psoundList> _projectileSounds = new List<psoundList>();
        protected bool _inAir;

        /// <summary>
        /// The amount of damage this projectile does to targets
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "50")]
        public float ProjectileDamage
        {
            get { return _projectileDamage; }
            set { _projectileDamage = value; }
        }

        /// <summary>
        /// The animation to loop while the projectile is in the air
        /// </summary>
        public T2DAnimationData InAirAnim
        {
            // The in-air animation is stored in the inherited fall animation slot.
            get { return _fallAnim; }
            set { _fallAnim = value; }
        }

        /// <summary>
        /// Confusing mootness to make script parsing easier.
        /// </summary>
        public List<psoundList> InAirSounds
        {
            get { return _projectileSounds; }
            set { _projectileSounds = value; }
        }

        /// <summary>
        /// Damages the actor that was hit and destroys the projectile
        /// </summary>
        /// <param name="ourObject"></param>
        /// <param name="theirObject"></param>
        /// <param name="info"></param>
        /// <param name="resolve"></param>
        /// <param name="physicsMaterial"></param>
        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);

            // Collectibles, actor triggers, ladders and player triggers let the projectile pass
            // through; any other contact ends it below.
            if (theirObject.TestObjectType(PlatformerData.CollectibleObjectType)) return;
            if (theirObject.TestObjectType(PlatformerData.ActorTriggerObjectType)) return;
            if (theirObject.TestObjectType(PlatformerData.LadderObjectType)) return;
            if (theirObject.TestObjectType(PlatformerData.PlayerTriggerObjectType)) return;

            // Only objects carrying an ActorComponent take damage; walls, platforms and the like
            // just stop the projectile.
            if (theirObject.Components.FindComponent<ActorComponent>() != null)
            {
                theirObject.Components.FindComponent<ActorComponent>().TakeDamage(_projectileDamage, ourObject, true, true);
                // Cleared before Kill, so a projectile that hit an actor is killed with
                // spawn-on-death turned off, while one that hit anything else keeps the flag as it
                // was.
                _abilitySpawnOnDeath = false;
            }

            // Cleared before Kill so _postUpdate stops turning the object along its velocity once
            // it has hit something.
            _inAir = false;
            Kill(ourObject);
        }

        /// <summary>
        /// Copy properties from an Actor Prototype 'obj' onto a T2DSceneObject 'owner'.
        /// </summary>
        /// <param name="obj">The object to copy properties from.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            // obj must be an Actor_ProjectileComponent; for any other type "as" yields null.
            Actor_ProjectileComponent actor = obj as Actor_ProjectileComponent;

            actor.ProjectileDamage = this.ProjectileDamage;
            // The sound list is assigned by reference, so the copy and this prototype share one
            // list.
            actor.InAirSounds = this.InAirSounds;

            actor.InAirAnim = this.InAirAnim;
        }

        /// <summary>
        /// Called when the object is added to a scene.
        /// </summary>
        /// <remarks>Do not override this method. If you would like to initialize your component when it is owned by a <see cref="TorqueObject" /> register for the 
        /// <see cref="TorqueObject.OnRegistered" /> event and handle it accordingly.</remarks>
        /// <param name="owner">The TorqueObject that owns this component.</param>
        /// <returns>Returns true if successful; otherwise, false.</returns>
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Projectiles never respawn after they are killed.
            _allowRespawn = false;
            _inAir = true;
            // _initAnimationManager reads InAirSounds[0], so an empty list gets one default entry
            // here to keep that index valid.
            if (_projectileSounds.Count == 0)
            {
                _projectileSounds.Add(new psoundList());
            }

            return base._OnRegister(owner);
        }

        /// <summary>
        /// Called just before physics are resolved and the scene is 'rendered'. Sets rotation.
        /// </summary>
        /// <param name="elapsed"></param>
        protected override void _postUpdate(float elapsed)
        {
            if (_actor == null) return;

            if (_inAir == true)
            {
                // The sprite is turned to point along its velocity. Atan2 gives radians, converted
                // to degrees: velocity (10, 10) gives 45.
                if (_lastMoveRight == true)
                {
                    _actor.Rotation = MathHelper.ToDegrees((float)Math.Atan2(_actor.Physics.VelocityY, _actor.Physics.VelocityX));
                }
                else
                    _actor.Rotation = MathHelper.ToDegrees((float)Math.Atan2(_actor.Physics.VelocityY, _actor.Physics.VelocityX)) - 180;
            }
        }

        /// <summary>
        /// Assigns animations and their corresponding sounds.
        /// </summary>
        protected override void _initAnimationManager()
        {
            base._initAnimationManager();
            // Uses only the first InAirSounds entry; _OnRegister makes sure there is at least one.
            this.SetAnimSound(this.InAirAnim, this.InAirSounds[0].InAirSound);
        }

        /// <summary>
        /// Exposes the inherited fall sound under the name InAirSound; the other inherited sound
        /// fields are kept out of the exported schema.
        /// </summary>
        [TorqueXmlSchemaField(Name = "DamagedSound", ExportField = false)]
        [TorqueXmlSchemaField(Name = "FallingSound", ExportField = false)]
        [TorqueXmlSchemaField(Name = "IdleSound", ExportField = false)]
        public class psoundList : soundList
        {
            public string InAirSound
            {
                get
                {
                    return this._fallSound;
                }
                set
                {
                    this._fallSound = value;
                }
            }
        }
    }
}
