/*
 * Records a finished level when the component's interfaces are registered. It reads the player's
 * "chip" count from the inventory, rewrites the LevelIndex entry in one of three per-mode level
 * lists on Game.Instance, and unlocks the entry after it. Outside trial mode it then sets flags
 * asking the game to save. The mode is the first true flag among Normal, Speed and Reverse, in
 * that order. Registration fails for owners that are not T2DSceneObjects, and the tick methods are
 * empty virtual hooks.
 */
using System;
using System.Collections.Generic;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Audio;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Sim;

namespace PlatformerStarter.InertiaComponents
{
    [TorqueXmlSchemaType]public class SavingComponent : TorqueComponent
    {
        public T2DSceneObject SceneObject
        {
            get { return Owner as T2DSceneObject; }
        }

        /// <summary>
        /// More than one mode flag may be true, but only the first in Normal, Speed, Reverse order
        /// is used. If none is set, no level data changes, yet a save is still requested outside
        /// trial mode.
        /// </summary>
        public bool Normal
        {
            get;
            set;
        }

        public bool Speed
        {
            get;
            set;
        }

        public bool Reverse 
        {
            get;
            set;
        }

        /// <summary>
        /// LevelIndex is a zero-based index into the list the mode selects. It must be valid there,
        /// because the entry is read and written without a bounds check.
        /// </summary>
        public int LevelIndex
        {
            get;
            set;
        }
        public virtual void ProcessTick(Move move, float dt)
        {
        }

        public virtual void InterpolateTick(float k)
        {
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            // obj must be a SavingComponent; copying all four settings makes a clone record the
            // same mode and level.
            SavingComponent c = obj as SavingComponent;
            c.Normal = Normal;
            c.Speed = Speed;
            c.Reverse = Reverse;
            c.LevelIndex = LevelIndex;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Rejecting owners that are not scene objects means SceneObject yields a
            // T2DSceneObject for any registered component.
            if (!base._OnRegister(owner) || !(owner is T2DSceneObject))
                return false;

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
        }

        protected override void _RegisterInterfaces(TorqueObject owner)
        {
            base._RegisterInterfaces(owner);

           // blocks stays 0 when there is no inventory or no slot named "chip". Only the first
           // matching slot counts.
           Inventory_Manager iManager = Game.Instance.GetPlayerInventory(false);
            int blocks = 0;
            if (iManager != null)
            {
                foreach (Inventory_Manager.InventorySlot invItem in iManager.Inventory)
                {
                    if (invItem.ItemName == "chip")
                    {
                        blocks = (int)invItem.CurrentValue;
                        break;
                    }
                }
            }
            
            if (Normal)
            {
                // The entry is replaced by a new LevelData that carries over Id and LevelName
                // rather than being edited in place. Time is overwritten with the current
                // Game.TotalLevelTime, not compared with the time already stored.
                Game.Instance.normalData[LevelIndex] = new LevelData()
                {
                    Id = Game.Instance.normalData[LevelIndex].Id,
                    Available = true,
                    Time = Game.TotalLevelTime,
                    DataBlocks = blocks,
                    LevelName = Game.Instance.normalData[LevelIndex].LevelName
                };

                // This step unlocks the next level. With LevelIndex 2 in a list of 5, entry 3
                // becomes available if it was not already, keeping its stored Time and DataBlocks.
                // With LevelIndex 4 there is no next entry, so nothing is unlocked.
                if (LevelIndex + 1 < Game.Instance.normalData.Count)
                {
                    if (!Game.Instance.normalData[LevelIndex + 1].Available)
                    {
                        Game.Instance.normalData[LevelIndex + 1] = new LevelData()
                        {
                            Id = Game.Instance.normalData[LevelIndex + 1].Id,
                            Available = true,
                            Time = Game.Instance.normalData[LevelIndex + 1].Time,
                            DataBlocks = Game.Instance.normalData[LevelIndex + 1].DataBlocks,
                            LevelName = Game.Instance.normalData[LevelIndex + 1].LevelName
                        };
                    }
                }

            }
            else if (Speed)
            {
                // Speed runs store -1 for DataBlocks instead of the chip count.
                Game.Instance.speedData[LevelIndex] = new LevelData()
                {
                    Id = Game.Instance.speedData[LevelIndex].Id,
                    Available = true,
                    Time = Game.TotalLevelTime,
                    DataBlocks = -1,
                    LevelName = Game.Instance.speedData[LevelIndex].LevelName
                };

                if (LevelIndex + 1 < Game.Instance.speedData.Count)
                {
                    if (!Game.Instance.speedData[LevelIndex + 1].Available)
                    {
                        Game.Instance.speedData[LevelIndex + 1] = new LevelData()
                        {
                            Id = Game.Instance.speedData[LevelIndex + 1].Id,
                            Available = true,
                            Time = Game.Instance.speedData[LevelIndex + 1].Time,
                            DataBlocks = Game.Instance.speedData[LevelIndex + 1].DataBlocks,
                            LevelName = Game.Instance.speedData[LevelIndex + 1].LevelName
                        };
                    }
                }
            }
            else if (Reverse) 
            {
                // Reverse mode repeats the Normal steps, including the chip count.
                Game.Instance.reverseData[LevelIndex] = new LevelData()
                {
                    Id = Game.Instance.reverseData[LevelIndex].Id,
                    Available = true,
                    Time = Game.TotalLevelTime,
                    DataBlocks = blocks,
                    LevelName = Game.Instance.reverseData[LevelIndex].LevelName
                };

                if (LevelIndex + 1 < Game.Instance.reverseData.Count)
                {
                    if (!Game.Instance.reverseData[LevelIndex + 1].Available)
                    {
                        Game.Instance.reverseData[LevelIndex + 1] = new LevelData()
                        {
                            Id = Game.Instance.reverseData[LevelIndex + 1].Id,
                            Available = true,
                            Time = Game.Instance.reverseData[LevelIndex + 1].Time,
                            DataBlocks = Game.Instance.reverseData[LevelIndex + 1].DataBlocks,
                            LevelName = Game.Instance.reverseData[LevelIndex + 1].LevelName
                        };
                    }
                }
            }

            if (!Guide.IsTrialMode) //If this isn't a trial mode then save the info
            {
                Game.Instance.LookForDevice = true; //<- This is so you can have multiple people play on the same console
                //and switch between save games, while the original logic caches only one save game unless someone exits and relaunches the game
                Game.Instance.GameSaveRequested = true;
            }
            
        }
    }
}
