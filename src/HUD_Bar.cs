/*
 * Drives an animated sprite as a bar gauge by holding it paused on the frame that matches a player
 * value: health, lives, armor or a named inventory item. When the component registers, it adds
 * itself to the tick list and calls CreateHUDBarGUI. That method needs a player to exist; it
 * derives _barCellsDelta and _barLastValue, then sets IsCreated. ProcessTick does nothing until
 * IsCreated is set. Its first pass after that pauses the sprite, picks the starting frame and
 * moves the sprite into the safe frame, and later passes refresh the frame at most every 0.1
 * seconds.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace PlatformerStarter
{
    // PlatformerStarter - HUD_Bar.cs
    // Displays various player properties as an animation frame in a sprite
    [TorqueXmlSchemaType]
    public class HUD_Bar : TorqueComponent, ITickObject
    {
        private static HUD_Bar _instance = null;
        /// <summary>
        /// Builds its own instance on first access. Nothing else here assigns _instance, so it is
        /// never the component that _OnRegister sets up and ticks.
        /// </summary>
        public static HUD_Bar Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new HUD_Bar();
                return _instance;
            }
        }

        public HUD_Bar()
        { }

        /// <summary>
        /// Chooses which value CreateHUDBarGUI and ProcessTick read. Custom reads the inventory
        /// slot whose ItemName equals CustomProperty.
        /// </summary>
        public enum _enumBarTypes
        {
            Health = 1,
            Lives = 2,
            Armor = 3,
            Custom = 4
        } protected _enumBarTypes _barProperty;

        /// <summary>
        /// MaxToMin starts at frame 0 for a full bar and moves toward higher frames as the value
        /// drops. MinToMax starts at the last frame and moves toward frame 0.
        /// </summary>
        public enum _enumBarCellsDirection
        {
            MinToMax = 1,
            MaxToMin = 2
        } protected _enumBarCellsDirection _barCellsDirection;


        protected string _barPropertyCustom;
        protected T2DAnimationData _barImage;
        /// <summary>
        /// _isCreated gates all ticking, and _isInited marks that the one-time sprite setup in
        /// ProcessTick has run.
        /// </summary>
        protected bool _isCreated, _isInited;
        /// <summary>
        /// Seconds accumulated since the last refresh; it is reset to zero on register and whenever
        /// it reaches 0.1.
        /// </summary>
        protected float _elapsed;
        /// <summary>
        /// Value units per animation cell, or cells per unit in the Lives and Custom cases when
        /// frames outnumber the value. Set in CreateHUDBarGUI and used as a divisor or multiplier
        /// in ProcessTick.
        /// </summary>
        protected int _barCellsDelta;
        /// <summary>
        /// _barLastValue is the value seen at the last refresh, and Health and Armor use it to skip
        /// unchanged frames. For Lives it changes only when lives rise, so it holds the highest
        /// count since creation, which also picks divide or multiply.
        /// </summary>
        protected float _barCellsDeltaFloat, _barLastValue;
        protected Vector2 _barPosition;

        /// <summary>
        /// Which property type
        /// </summary>
        public _enumBarTypes Property
        {
        get { return _barProperty; }
        set { _barProperty = value; }
        }

        /// <summary>
        /// Custom Property to Display
        /// </summary>
        public string CustomProperty
        {
        get { return _barPropertyCustom; }
        set { _barPropertyCustom = value; }
        }

        /// <summary>
        /// Animated sprite displayed (created through editor)
        /// </summary>
        public T2DAnimationData CellsImage
        {
        get { return _barImage; }
        set { _barImage = value; }
        }

        /// <summary>
        /// Direction of animation cells
        /// </summary>
        public _enumBarCellsDirection CellsDirection
        {
        get { return _barCellsDirection; }
        set { _barCellsDirection = value; }
        }

        /// <summary>
        /// Runtime flag set by CreateHUDBarGUI; XmlIgnore keeps it out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public bool IsCreated
        {
        get { return _isCreated; }
        set { _isCreated = value; }
        }

        # region ProcessList Methods
        /// <summary>
        /// Required by ITickObject; the bar only changes in ProcessTick, so there is nothing to
        /// interpolate.
        /// </summary>
        public void InterpolateTick(float k)
        { }

        public void ProcessTick(Move move, float elapsed)
        {
            if (IsCreated)
            {
                // One-time setup on the first tick after creation; that tick reads no value.
                // _isInited is set even when the owner is not an animated sprite, so the error is
                // logged once.
                if (_isInited == false)
                {
                    T2DAnimatedSprite animatedSprite = this.Owner as T2DAnimatedSprite;
                    if (animatedSprite != null)
                    {
                        // Stops the frames from cycling and pauses playback, so each frame set
                        // here or later stays until ProcessTick changes it.
                        _barImage.AnimationCycle = false;
                        animatedSprite.PauseAnimation();
                        // The starting frame is the full-bar frame for each direction: frame 0 for
                        // MaxToMin, and the last frame (Count - 1) for MinToMax.
                        switch (_barCellsDirection)
                        {
                            case _enumBarCellsDirection.MaxToMin: animatedSprite.SetAnimationFrame(0); break;
                            case _enumBarCellsDirection.MinToMax: animatedSprite.SetAnimationFrame(Convert.ToUInt32(_barImage.AnimationFramesList.Count - 1)); break;
                        }
                        // The safe-frame conversion runs only here, so it is applied to the sprite
                        // once.
                        Vector2 pos = Game.Instance.thisPlatform.ConvertCoordsToSafeFrame(animatedSprite.Position);
                        animatedSprite.SetPosition(pos, false);
                    }
                    else
                        DevConsole.Error("HUD_Bar component must be attached to Animated sprite material in the editor.");
                    _isInited = true;
                }
                else
                {
                    T2DSceneObject player = Game.Instance.GetPlayerActor(false);
                    if (player != null)
                    {
                        // Refreshes at most every 0.1 seconds; time beyond 0.1 is dropped by
                        // resetting to zero rather than subtracting.
                        _elapsed += elapsed;
                        if (_elapsed >= 0.1f)
                        {
                            _elapsed = 0f;
                            Actor_PlayerComponent playerInfo = player.Components.FindComponent<Actor_PlayerComponent>();
                            T2DAnimatedSprite barObject = this.Owner as T2DAnimatedSprite;
                            switch (_barProperty)
                            {
                                case _enumBarTypes.Health:
                                    // The frame changes only when health differs from the last
                                    // refresh, but UpdateAnimation and _barLastValue still run on
                                    // every refresh.
                                    if (_barLastValue != playerInfo.Health)
                                    {
                                        switch (_barCellsDirection)
                                        {
                                            case _enumBarCellsDirection.MaxToMin:
                                                // Example with 20 frames and a delta of 5: health 60
                                                // gives 20 - 12 = frame 8, health 100 gives frame 0,
                                                // and health 0 gives 20, clamped to 19.
                                                // Convert.ToUInt32 of the clamped float rounds to
                                                // the nearest whole frame.
                                                barObject.SetAnimationFrame(
                                                Convert.ToUInt32(
                                                    MathHelper.Clamp(
                                                   _barImage.AnimationFramesList.Count - (playerInfo.Health / _barCellsDelta),
                                                   0,
                                                   _barImage.AnimationFramesList.Count - 1)));
                                                break;
                                            case _enumBarCellsDirection.MinToMax:
                                                // Same example counted upward: health 60 gives 12 -
                                                // 1 = frame 11, health 100 gives frame 19, and
                                                // health 0 gives -1, clamped to frame 0.
                                                barObject.SetAnimationFrame(
                                                    Convert.ToUInt32(
                                                    MathHelper.Clamp((
                                                    (playerInfo.Health / _barCellsDelta)) - 1,
                                                    0,
                                                    _barImage.AnimationFramesList.Count - 1)));
                                                break;
                                        }
                                    }
                                    barObject.UpdateAnimation(elapsed);
                                    _barLastValue = playerInfo.Health;
                                    break;
                                case _enumBarTypes.Lives:
                                    // The delta is recomputed only when lives rise above the
                                    // recorded count, so losing lives keeps the scale and only
                                    // moves the frame.
                                    if (playerInfo.Lives > _barLastValue)
                                    {
                                        if (playerInfo.Lives >= _barImage.AnimationFramesList.Count)
                                            _barCellsDelta = Convert.ToInt32(Math.Round((float)playerInfo.Lives / (float)_barImage.AnimationFramesList.Count));
                                        else
                                            _barCellsDelta = Convert.ToInt32(Math.Round((float)_barImage.AnimationFramesList.Count / (float)playerInfo.Lives));
                                        _barLastValue = playerInfo.Lives;
                                    }
                                    // _barLastValue holds the count the delta was taken from:
                                    // lives per cell divide, cells per life multiply.
                                    int livesCells = _barLastValue >= _barImage.AnimationFramesList.Count ? playerInfo.Lives / _barCellsDelta : playerInfo.Lives * _barCellsDelta;
                                    // The frame is set on every refresh, with no change check.
                                    // Example with 10 frames and 5 lives at creation: the delta is
                                    // 10 / 5 = 2, so 3 lives give 6 cells, which is frame 5 for
                                    // MinToMax and 10 - 6 - 1 = frame 3 for MaxToMin. With 5
                                    // lives, MinToMax shows frame 9 and MaxToMin gives -1, clamped
                                    // to 0.
                                    switch (_barCellsDirection)
                                    {
                                        case _enumBarCellsDirection.MaxToMin:
                                            barObject.SetAnimationFrame(
                                                Convert.ToUInt32(
                                                MathHelper.Clamp(
                                                _barImage.AnimationFramesList.Count - livesCells - 1,
                                                0,
                                                _barImage.AnimationFramesList.Count - 1)));
                                            break;
                                        case _enumBarCellsDirection.MinToMax:
                                            barObject.SetAnimationFrame(
                                                Convert.ToUInt32(
                                                MathHelper.Clamp(
                                                livesCells - 1,
                                                0,
                                                _barImage.AnimationFramesList.Count - 1)));
                                            break;
                                    }
                                    barObject.UpdateAnimation(elapsed);
                                    break;
                                case _enumBarTypes.Armor:
                                    // Uses the same change check as Health, but the delta comes
                                    // from the armor held at creation. Any armor above that amount
                                    // clamps to the full-bar frame, and Math.Round is applied
                                    // before the clamp.
                                    if (_barLastValue != playerInfo.Armor)
                                    {
                                        switch (_barCellsDirection)
                                        {
                                            case _enumBarCellsDirection.MaxToMin:
                                                barObject.SetAnimationFrame(
                                                Convert.ToUInt32(
                                                MathHelper.Clamp(
                                                (float)Math.Round(
                                                _barImage.AnimationFramesList.Count - (playerInfo.Armor / _barCellsDelta)),
                                                0,
                                                _barImage.AnimationFramesList.Count - 1)));
                                                break;
                                            case _enumBarCellsDirection.MinToMax:
                                                barObject.SetAnimationFrame(
                                                Convert.ToUInt32(
                                                MathHelper.Clamp(
                                                (float)Math.Round(
                                                (playerInfo.Armor / _barCellsDelta) - 1),
                                                0,
                                                _barImage.AnimationFramesList.Count - 1)));
                                                break;
                                        }

                                    }
                                    barObject.UpdateAnimation(elapsed);
                                    _barLastValue = playerInfo.Armor;
                                    break;
                                case _enumBarTypes.Custom:
                                    // Looks up the player's Inventory_Manager on each refresh.
                                    // Every slot whose ItemName matches is applied in turn, so
                                    // with duplicate names the last match sets the frame and
                                    // _barLastValue. A missing item or manager logs an error on
                                    // each refresh.
                                    Inventory_Manager playerInventory = player.Components.FindComponent<Inventory_Manager>();
                                    if (playerInventory != null)
                                    {
                                        bool found = false;
                                        foreach (Inventory_Manager.InventorySlot itemStatus in playerInventory.Inventory)
                                        {
                                            if (itemStatus.ItemName == _barPropertyCustom)
                                            {
                                                found = true;
                                                // As at creation: units per cell divide, cells
                                                // per unit multiply.
                                                float itemCells = itemStatus.MaximumValue >= _barImage.AnimationFramesList.Count ? itemStatus.CurrentValue / _barCellsDelta : itemStatus.CurrentValue * _barCellsDelta;
                                                // Example with 5 frames and an item ranging 0 to 10
                                                // (delta 2): a current value of 6 gives 3 cells,
                                                // which is frame 2 for MinToMax and 5 - 3 - 1 =
                                                // frame 1 for MaxToMin.
                                                switch (_barCellsDirection)
                                                {
                                                    case _enumBarCellsDirection.MinToMax:
                                                        barObject.SetAnimationFrame(
                                                        Convert.ToUInt32(
                                                        MathHelper.Clamp(
                                                        itemCells - 1,
                                                        0,
                                                        _barImage.AnimationFramesList.Count - 1)));
                                                        break;
                                                    case _enumBarCellsDirection.MaxToMin:
                                                        barObject.SetAnimationFrame(
                                                        Convert.ToUInt32(
                                                        MathHelper.Clamp(
                                                        _barImage.AnimationFramesList.Count - itemCells - 1,
                                                        0,
                                                        _barImage.AnimationFramesList.Count - 1)));
                                                        break;
                                                }
                                                barObject.UpdateAnimation(elapsed);
                                                _barLastValue = itemStatus.CurrentValue;
                                            }
                                        }
                                        if (found == false)
                                            DevConsole.Error("'" + _barPropertyCustom + "' inventory item not found on Player, cannot update HUD_Bar");
                                    }
                                    else
                                        DevConsole.Error("No Inventory_Manager found on Player, cannot update HUD_Bar");
                                    break;
                            }
                        }
                        // Runs on every tick while a player exists, not only on refresh ticks.
                        // With no player, the HUD is reported inactive and the bar is left
                        // unchanged.
                        Game.Instance._hudLoader.HUDIsActive(true);
                    }
                    else
                        Game.Instance._hudLoader.HUDIsActive(false);
                }
            }
        }

        /// <summary>
        /// Needs a player. Without one, nothing is computed and IsCreated stays false, so
        /// ProcessTick stays idle until this public method is called again.
        /// </summary>
        public void CreateHUDBarGUI()
        {
            T2DSceneObject player = Game.Instance.GetPlayerActor(false);
            if (player != null)
            {
                Actor_PlayerComponent playerInfo = player.Components.FindComponent<Actor_PlayerComponent>();
                _barPosition = (this.Owner as T2DSceneObject).Position;
                switch (_barProperty)
                {
                    case _enumBarTypes.Health:
                        // Health is scaled by its maximum. For example, MaxHealth 100 over 20
                        // frames gives 5 health per cell (at least 1, so it never divides by zero).
                        _barCellsDelta = Math.Max(1, Convert.ToInt32(Math.Round(playerInfo.MaxHealth / _barImage.AnimationFramesList.Count)));
                        // The first tick shows the full frame, that is MaxHealth, so a lower
                        // health is drawn on the first refresh.
                        _barLastValue = playerInfo.MaxHealth;
                        break;
                    case _enumBarTypes.Lives:
                        // No lives at creation (e.g. carried over) count as one, so nothing is
                        // divided by zero.
                        if (playerInfo.Lives >= _barImage.AnimationFramesList.Count)
                            _barCellsDelta = Convert.ToInt32(Math.Round((float)playerInfo.Lives / (float)_barImage.AnimationFramesList.Count));
                        else
                            _barCellsDelta = Convert.ToInt32(Math.Round((float)_barImage.AnimationFramesList.Count / (float)Math.Max(1, playerInfo.Lives)));
                        // Stored as the reference count that ProcessTick compares with the frame
                        // count when choosing whether to divide or multiply.
                        _barLastValue = playerInfo.Lives;
                        break;
                    case _enumBarTypes.Armor:
                        // Armor is scaled by its value at creation time, so that amount maps to
                        // the full bar. At least 1 per cell, so no armor then does not divide by zero.
                        _barCellsDelta = Math.Max(1, Convert.ToInt32(Math.Round(playerInfo.Armor / _barImage.AnimationFramesList.Count)));
                        _barLastValue = playerInfo.Armor;
                        break;
                    case _enumBarTypes.Custom:
                        Inventory_Manager playerInventory = player.Components.FindComponent<Inventory_Manager>();
                        if (playerInventory != null)
                        {
                            bool found = false;
                            foreach (Inventory_Manager.InventorySlot itemStatus in playerInventory.Inventory)
                            {
                                if (itemStatus.ItemName == _barPropertyCustom)
                                {
                                    found = true;
                                    // Items whose maximum reaches the frame count divide by units
                                    // per cell; smaller items multiply by cells per unit. For
                                    // example, 0 to 10 over 5 frames gives 2 units per cell, and 0
                                    // to 4 over 8 frames gives 2 cells per unit. ProcessTick makes
                                    // the same choice from MaximumValue.
                                    if (itemStatus.MaximumValue >= _barImage.AnimationFramesList.Count)
                                        _barCellsDelta = Math.Max(1, Convert.ToInt32(Math.Round((itemStatus.MaximumValue - itemStatus.MinimumValue) / _barImage.AnimationFramesList.Count)));
                                    else
                                        _barCellsDelta = Convert.ToInt32(Math.Round(_barImage.AnimationFramesList.Count / (itemStatus.MaximumValue - itemStatus.MinimumValue)));
                                    _barLastValue = itemStatus.CurrentValue;
                                }
                            }
                            if (found == false)
                                DevConsole.Error("Could not find inventory item '" + _barPropertyCustom + "' in Player's Inventory_Manager");

                        }
                        else
                            DevConsole.Error("No Inventory_Manager found on Player, cannot display HUD_Bar");
                        break;
                }
                // Set even when the Custom item or Inventory_Manager was not found, so ticking
                // starts and keeps logging the error on each refresh.
                IsCreated = true;
            }
        }

        # endregion ProcessList Methods

        #region TorqueObject Methods
        /// <summary>
        /// Copies only the editor-set properties. The delta, last value and the created and inited
        /// flags are not copied; _OnRegister and ProcessTick rebuild them.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            HUD_Bar rObj = obj as HUD_Bar;
            rObj.Property = this.Property;
            rObj.CustomProperty = this.CustomProperty;
            rObj.CellsImage = this.CellsImage;
            rObj.CellsDirection = this.CellsDirection;
        }

        /// <summary>
        /// Order matters here. Base registration must succeed, and the tick callback is added
        /// before CreateHUDBarGUI, whose IsCreated flag gates every tick. _hudIsAlive is set even
        /// when no player was found.
        /// </summary>
        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;
            _elapsed = 0f;
            ProcessList.Instance.AddTickCallback(this.Owner, this);
            CreateHUDBarGUI();
            Game.Instance._hudIsAlive = true;
            return true;
        }

        #endregion TorqueObject Methods
    }
}
