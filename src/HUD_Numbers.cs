/*
 * Shows a player value (health, lives, armor or a named inventory item's current value) as text in
 * a GUI control placed over the owning scene object. _OnRegister adds the component to the tick
 * list and calls CreateHUDNumbersGUI. That method needs a player; it builds a window with a styled
 * text child, places and sizes the text from the owner, and sets IsCreated. ProcessTick attaches
 * the window to the GUI canvas if it has no folder, then refreshes the text at most every 0.1
 * seconds. _OnUnregister marks the window for deletion only if it was created.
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
    // PlatformerStarter - HUD_Numbers.cs
    // Displays various player properties as text in a scene
    [TorqueXmlSchemaType]
    public class HUD_Numbers : TorqueComponent, ITickObject
    {
        private static HUD_Numbers _instance = null;
        /// <summary>
        /// Builds its own instance on first access. Nothing else here assigns _instance, so it is
        /// not the component that _OnRegister sets up.
        /// </summary>
        public static HUD_Numbers Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new HUD_Numbers();
                return _instance;
            }
        }

        public HUD_Numbers()
        { }

        /// <summary>
        /// Null until CreateHUDNumbersGUI has run with a player present. ProcessTick and
        /// _OnUnregister use it only after IsCreated is set.
        /// </summary>
        public GUIControl GUI
        {
            get { return _GUIHUDNumbersWindow; }
        }

        public enum _enumNumbersTypes
        {
            Health = 1,
            Lives = 2,
            Armor = 3,
            Custom = 4
        } protected _enumNumbersTypes _numbersProperty;
        protected string _numbersPropertyCustom;

        /// <summary>
        /// CreateHUDNumbersGUI maps each value to a font name; Custom selects a font loaded from a
        /// data path instead of an Arial size.
        /// </summary>
        public enum _textSize
        {
            Arial12 = 0,
            Arial14 = 1,
            Arial16 = 2,
            Arial18 = 3,
            Arial20 = 4,
            Arial22 = 5,
            Custom = 6
        } protected _textSize _tSize;

        protected bool _isCreated;
        protected float _elapsed;
        /// <summary>
        /// _pos and _size hold the owner's position and size, read at creation to place and size
        /// the text control.
        /// </summary>
        protected Vector2 _pos, _size;

        protected GUIControl _GUIHUDNumbersWindow;
        protected GUIBitmapStyle _GUIHUDNumbersBitmapStyle;
        protected GUITextStyle _GUIHUDNumbersTextStyle;
        protected GUIText _GUIHUDNumbersText;

        /// <summary>
        /// Which property type
        /// </summary>
        public _enumNumbersTypes Property
        {
            get { return _numbersProperty; }
            set { _numbersProperty = value; }
        }

        /// <summary>
        /// Custom Property to Display
        /// </summary>
        public string CustomProperty
        {
            get { return _numbersPropertyCustom; }
            set { _numbersPropertyCustom = value; }
        }

        /// <summary>
        /// Text size being displayed by the GUI for HUD Numbers
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "Arial12")]
        public _textSize TextSize
        {
            get { return _tSize; }
            set { _tSize = value; }
        }

        [XmlIgnore]
        public bool IsCreated
        {
            get { return _isCreated; }
            set { _isCreated = value; }
        }

        #region ProcessList Methods
        public void InterpolateTick(float k)
        { }

        public void ProcessTick(Move move, float elapsed)
        {
            if (IsCreated)
            {
                T2DSceneObject player = Game.Instance.GetPlayerActor(false);
                if (player != null)
                {
                    // The window is built without a folder, so it shows only after this line
                    // attaches it to the canvas on a tick with a player present.
                    if (GUI.Folder == null)
                        GUI.Folder = GUICanvas.Instance;
                    _elapsed += elapsed;
                    if (_elapsed >= 0.1f)
                    {
                        _elapsed = 0f;
                        Actor_PlayerComponent playerInfo = player.Components.FindComponent<Actor_PlayerComponent>();
                        // Stays empty when a Custom item or the manager is missing, and the length
                        // check below then keeps the previous text instead of blanking it.
                        string displayText = "";
                        switch (_numbersProperty)
                        {
                            case _enumNumbersTypes.Health:
                                displayText = playerInfo.Health.ToString();
                                break;
                            case _enumNumbersTypes.Lives:
                                displayText = playerInfo.Lives.ToString();
                                break;
                            case _enumNumbersTypes.Armor:
                                displayText = playerInfo.Armor.ToString();
                                break;
                            case _enumNumbersTypes.Custom:
                                // Reads the inventory through Game.Instance.GetPlayerInventory
                                // rather than through the player's components. With duplicate item
                                // names, the last match wins.
                                Inventory_Manager playerInventory = Game.Instance.GetPlayerInventory(false);
                                if (playerInventory != null)
                                {
                                    bool found = false;
                                    foreach (Inventory_Manager.InventorySlot itemStatus in playerInventory.Inventory)
                                    {
                                        if (itemStatus.ItemName == _numbersPropertyCustom)
                                        {
                                            found = true;
                                            displayText = itemStatus.CurrentValue.ToString();
                                        }
                                    }
                                    if (found == false)
                                        DevConsole.Error("Could not find inventory item '" + _numbersPropertyCustom + "' in Player's Inventory_Manager");

                                }
                                else
                                    DevConsole.Error("No Inventory_Manager found on Player, cannot display HUD_Numbers");
                                break;
                        }
                        if (displayText.Length > 0)
                            _GUIHUDNumbersText.Text = displayText;
                    }
                }
            }
        }

        public void CreateHUDNumbersGUI()
        {
            T2DSceneObject player = Game.Instance.GetPlayerActor(false);
            if (player != null)
            {
                (this.Owner as T2DSceneObject).SetPosition(Game.Instance.thisPlatform.ConvertCoordsToSafeFrame((this.Owner as T2DSceneObject).Position), false);

                GUIStyle transparentWindowStyle = new GUIStyle();
                transparentWindowStyle.IsOpaque = false;

                _GUIHUDNumbersBitmapStyle = new GUIBitmapStyle();
                _GUIHUDNumbersBitmapStyle.HasBorder = true;

                _GUIHUDNumbersWindow = new GUIControl();
                _GUIHUDNumbersWindow.Style = transparentWindowStyle;
                _GUIHUDNumbersWindow.Name = "TheHUD";
                _GUIHUDNumbersWindow.Position = new Vector2(0f, 0f);
                _GUIHUDNumbersWindow.Size = new Vector2(0f, 0f);

                _GUIHUDNumbersTextStyle = new GUITextStyle();
                // arial12 is the fallback; the switch below replaces it for each TextSize value.
                _GUIHUDNumbersTextStyle.FontType = "arial12";
                _GUIHUDNumbersTextStyle.TextColor[CustomColor.ColorBase] = Color.White;
                _GUIHUDNumbersTextStyle.SizeToText = true;

                _GUIHUDNumbersText = new GUIText();
                _GUIHUDNumbersText.Name = "HUDWindow1";
                _GUIHUDNumbersText.Style = _GUIHUDNumbersTextStyle;
                _GUIHUDNumbersText.Visible = true;
                _GUIHUDNumbersText.Folder = _GUIHUDNumbersWindow;
                switch (_tSize)
                {
                    case _textSize.Arial12: _GUIHUDNumbersTextStyle.FontType = "arial12"; break;
                    case _textSize.Arial14: _GUIHUDNumbersTextStyle.FontType = "arial14"; break;
                    case _textSize.Arial16: _GUIHUDNumbersTextStyle.FontType = "arial16"; break;
                    case _textSize.Arial18: _GUIHUDNumbersTextStyle.FontType = "arial18"; break;
                    case _textSize.Arial20: _GUIHUDNumbersTextStyle.FontType = "arial20"; break;
                    case _textSize.Arial22: _GUIHUDNumbersTextStyle.FontType = "arial22"; break;
                    case _textSize.Custom: _GUIHUDNumbersTextStyle.FontType = @"inertiaData\fonts\BPNumbers"; break;
                }
                // This compares the exact type name. Any subclass of T2DSceneObject (a static or
                // animated sprite) takes the second branch, which reads it as a T2DSceneObject.
                if (this.Owner.GetType().Name == "T2DSceneObject")
                {
                    _pos = new Vector2((this.Owner as T2DSceneObject).Position.X, (this.Owner as T2DSceneObject).Position.Y);
                    _size = new Vector2((this.Owner as T2DSceneObject).Size.X, (this.Owner as T2DSceneObject).Size.Y);
                }
                else
                {
                    T2DSceneObject stat = this.Owner as T2DSceneObject;
                    _pos = new Vector2(stat.Position.X, stat.Position.Y);
                    _size = new Vector2(stat.Size.X, stat.Size.Y);
                }
                // Treats Position as the center, so half the size is subtracted to get the
                // top-left corner. For example, a center of (100, 50) and a size of (40, 20) give
                // (80, 40) before conversion.
                Vector2 translatedPos = Game.Instance.thisPlatform.ConvertScreenToWorldCoords(new Vector2(_pos.X - (_size.X / 2), _pos.Y - (_size.Y / 2)));
                _GUIHUDNumbersText.Position = new Vector2(translatedPos.X, translatedPos.Y);
                _GUIHUDNumbersText.Size = new Vector2(_size.X, _size.Y);
                // The text starts blank, and the first refresh after 0.1 seconds of ticks fills
                // it.
                _GUIHUDNumbersText.Text = "";
                IsCreated = true;
            }
        }
        #endregion ProcessList Methods

        #region TorqueObject Methods
        /// <summary>
        /// Copies only the editor-set properties; the GUI controls and IsCreated are not copied.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            HUD_Numbers rObj = obj as HUD_Numbers;
            rObj.Property = this.Property;
            rObj.CustomProperty = this.CustomProperty;
            rObj.TextSize = this.TextSize;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {   // Called after the Component is attached to a TorqueObject
            if (!base._OnRegister(owner)) return false;
            _elapsed = 0f;
            // The tick callback is added before the GUI is built, and ProcessTick does nothing
            // until IsCreated is set.
            ProcessList.Instance.AddTickCallback(this.Owner, this);
            CreateHUDNumbersGUI();
            Game.Instance._hudIsAlive = true;
            return true;
        }

        protected override void _OnUnregister()
        { // Called before the Component is detached from a TorqueObject
            base._OnUnregister();
            // Without a player at creation, the window was never built and GUI is null, which is
            // why IsCreated is checked. _hudIsAlive is cleared either way.
            if (IsCreated)
                GUI.MarkForDelete = true;
            Game.Instance._hudIsAlive = false;
        }
        #endregion TorqueObject Methods
    }
}
