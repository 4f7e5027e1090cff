/*
 * Breaks a platform when a player actor in inertia mode collides with it. On each collision the
 * other object is checked for an Actor_PlayerComponent whose Inertia flag is set. If it has one,
 * the owner's SolidPlatformComponent stops acting as a platform and the inherited Kill is called
 * with the player object. Registration accepts only T2DSceneObject owners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;


namespace PlatformerStarter.InertiaComponents
{
    /// <summary>
    /// Boxing component, instead of owner.MarkForDelete
    /// </summary>
    [TorqueXmlSchemaType]
    public class BreakableComponent : ActorComponent
    {
        /// <summary>
        /// Null when the owner is not a T2DSceneObject, though _OnRegister refuses such owners.
        /// </summary>
        public T2DSceneObject SceneObject
        {
            get
            {
                return Owner as T2DSceneObject;
            }
        }

        /// <summary>
        /// Adds no fields of its own, so a copy carries only the base component's state.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
        }

        public override void OnCollision(T2DSceneObject ourObject, T2DSceneObject theirObject, T2DCollisionInfo info, ref T2DResolveCollisionDelegate resolve, ref T2DCollisionMaterial physicsMaterial)
        {
            base.OnCollision(ourObject, theirObject, info, ref resolve, ref physicsMaterial);
            // Both conditions must hold: a non-player object, or a player whose Inertia is false,
            // leaves the platform untouched.
            if (theirObject.Components.FindComponent<Actor_PlayerComponent>() != null &&
                theirObject.Components.FindComponent<Actor_PlayerComponent>().Inertia)
            {
                // The owner is expected to carry a SolidPlatformComponent; the platform behaviour
                // is switched off before Kill runs.
                Owner.Components.FindComponent<SolidPlatformComponent>().PlatformEnabled = false;
                Kill(theirObject);
            }
        }


        #region ComponenetMethods
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Refuses owners that are not T2DSceneObject, since the component works on scene
            // objects and their collisions.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called when the component is removed from the owner TorqueObject.
        /// </summary>
        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        /// <summary>
        /// Called as part of the object's registration process for components to register their TorqueObject interfaces.
        /// </summary>
        /// <param name="owner">The object being registered.</param>
        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);
        }

        #endregion
    }
}
