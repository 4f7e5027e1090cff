/*
 * Keeps the HUD shown only while a player actor exists. On registration the component adds itself
 * to the tick list and moves its owner into the platform's safe frame. That step marks it created,
 * and registration then sets Game.Instance._hudIsAlive. From then on, each tick asks Game.Instance
 * for the player actor. It calls HUDIsActive(true) on the HUD loader when one is found and
 * HUDIsActive(false) when not.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using System.Xml.Serialization;


namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField(Name = "OnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "ReTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "UnTriggered", ExportField = false)]
    [TorqueXmlSchemaField(Name = "TriggerWhenALLEventsRaised", ExportField = false)]
    public class HUD_Image : TorqueComponent, ITickObject
    {
        // Single shared instance
        private static HUD_Image _instance = null;
        /// <summary>
        /// The first read creates a bare component, which has no owner until something registers
        /// it. Later reads return that same object.
        /// </summary>
        public static HUD_Image Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HUD_Image();
                }
                return _instance;
            }
        }

        protected bool _isCreated = false;
        [XmlIgnore]
        public bool IsCreated
        {
            get { return _isCreated; }
            set { _isCreated = value; }
        }

        protected float _elapsed = 0;

        public HUD_Image()
        {

        }
        public void InterpolateTick(float k)
        {
            // interpolates between k and k+1
        }

        public void ProcessTick(Move move, float elapsed)
        {
            // Ticks do nothing until CreateHUDImageGUI has set IsCreated. After that the player is
            // looked up every tick, so the HUD state follows the player's presence tick by tick.
            if (IsCreated)
            {
                T2DSceneObject player = Game.Instance.GetPlayerActor(false);
                if (player != null)
                {
                    _elapsed += elapsed;

                        if (_elapsed >= .1f)
                        {
                            _elapsed = 0;

                        }

                        Game.Instance._hudLoader.HUDIsActive(true);
                }
                else
                {
                    Game.Instance._hudLoader.HUDIsActive(false);
                }
            }
        }

        public void CreateHUDImageGUI()
        {
            // Assumes the owner is a T2DSceneObject. Each call converts the owner's current
            // position into the platform's safe frame.
            T2DSceneObject owner = (T2DSceneObject)Owner;
            owner.SetPosition(Game.Instance.thisPlatform.ConvertCoordsToSafeFrame(owner.Position), false);

            IsCreated = true;
        }


        /// <summary>
        /// Copies the HUD_Image to an object.
        /// </summary>
        /// <param name="obj">The object to be copied to.</param>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            HUD_Image hudImage = obj as HUD_Image;

            // Copy
            hudImage.IsCreated = this.IsCreated;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner))
            {
                return false;
            }
            _elapsed = 0;

            // Register with tick process list for ProcessTick of this object
            ProcessList.Instance.AddTickCallback(Owner, this);

            // This sets IsCreated, which gates the per-tick HUD updates in ProcessTick.
            CreateHUDImageGUI();

            Game.Instance._hudIsAlive = true;
            return true;
        }

    }
}
