/*
 * Gives an actor the gravity-manipulation ability by configuring its Actor_WorldComponent when
 * this component registers. It sets the ability flag, passes on the inertia animation and turns on
 * inverted-Y gravity. CopyTo carries the animation to copies, so each copy applies it when it
 * registers.
 */
using GarageGames.Torque.Materials;
using GarageGames.Torque.Sim;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.PlatformerFramework;
using System.Collections.Generic;

namespace PlatformerStarter
{
    /// <summary>
    /// Makes the actor's gravity invert
    /// </summary>
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    class Ability_ManipGravityComponent : Event_ListenerComponent
    {
        protected T2DAnimationData _inertiaAnim;

        [TorqueXmlSchemaType(DefaultValue = "")]
        public T2DAnimationData InertiaAnim
        {
            get { return _inertiaAnim; }
            set { _inertiaAnim = value; }
        }

        public override void CopyTo(GarageGames.Torque.Core.TorqueComponent obj)
        {
            base.CopyTo(obj);

            Ability_ManipGravityComponent item = obj as Ability_ManipGravityComponent;

            item.InertiaAnim = this.InertiaAnim;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // If base registration fails, the actor's world component is left unchanged and
            // failure is returned.
            if (!base._OnRegister(owner)) return false;

            // These values are written only at registration, so later changes to InertiaAnim do
            // not reach the actor; the owner must already carry an Actor_WorldComponent.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityManipGravity = true;
            owner.Components.FindComponent<Actor_WorldComponent>().InertiaAnim = this.InertiaAnim;
            owner.Components.FindComponent<Actor_WorldComponent>().GravityFlipY = true;

            return true;
        }
    }
}
