/*
 * Turns on change-scene-on-death on the owner's Actor_WorldComponent when this component
 * registers, passing along only the first entry of its scene list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GarageGames.Torque.Core;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter
{
    /// <summary>
    /// Component to turn on ChangeSceneOnDeath ability  - Used with Actor_WorldComponent
    /// </summary>
    [TorqueXmlSchemaType]
    class Ability_SceneChangeOnDeathComponent : TorqueComponent
    {
        protected List<string> _deathScene = new List<string>();
        /// <summary>
        ///  List of scenes to go to after the death animation is done.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "")]
        public List<string> DeathScene
        {
            get { return _deathScene; }
            set { _deathScene = value; }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            Ability_SceneChangeOnDeathComponent c = obj as Ability_SceneChangeOnDeathComponent;
            // The copy gets the same list object rather than a new one, so the entry added at
            // registration shows up in both.
            c.DeathScene = DeathScene;
        }

        protected override bool _OnRegister(GarageGames.Torque.Core.TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            // An empty list gets one empty-string entry so the DeathScene[0] read below always has
            // an element.
            if (DeathScene.Count == 0)
            {
                DeathScene.Add("");
            }
            // Needs an Actor_WorldComponent already on the owner; if FindComponent returns null,
            // this line throws.
            owner.Components.FindComponent<Actor_WorldComponent>().AbilityChangeSceneOnDeath = true;
            owner.Components.FindComponent<Actor_WorldComponent>().DeathScene = DeathScene[0];
            return true;
        }
    }
}
