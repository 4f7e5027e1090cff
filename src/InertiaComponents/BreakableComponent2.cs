using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;


namespace PlatformerStarter.InertiaComponents
{
    /// <summary>
    /// Boxing component, instead of owner.MarkForDelete
    /// </summary>
    [TorqueXmlSchemaType]
    public class BreakableComponent2 : SolidPlatformComponent
    {
        /// <summary>
        /// animation to play, when box beginns breaking
        /// </summary>
        public T2DAnimationData BreakAnimation { get; set; }
        /// <summary>
        /// sound to play, when box beginns breaking
        /// </summary>
        public string Sound { get; set; }


        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            BreakableComponent2 c = obj as BreakableComponent2;
            c.BreakAnimation = BreakAnimation;
            c.Sound = Sound;
        }

        /// <summary>
        /// Actions that occur when an object is destroyed.
        /// </summary>
        public void Break()
        {
            if (!PlatformEnabled) return;

            if (!string.IsNullOrEmpty(Sound))
            {
                SoundManager.Instance.PlaySound("General", Sound);
            }

            //Take away platforming capabilities, so Player falls
            PlatformEnabled = false;

            (Owner as T2DAnimatedSprite).PlayAnimation(BreakAnimation);
            (Owner as T2DAnimatedSprite).OnAnimationEnd += () => { Owner.MarkForDelete = true; };
        }


        #region ComponenetMethods
        protected override bool _OnRegister(TorqueObject owner)
        {
            // Only scene-object owners are accepted.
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
