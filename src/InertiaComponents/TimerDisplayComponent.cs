/*
 * Shows the total level time as mm:ss text in a GUI control placed over the owning scene object.
 * Registration puts the component on the tick list, builds the GUI when a player actor exists and
 * sets the game's HUD-alive flag. Unregistration marks the GUI window for deletion if it was built
 * and clears the flag. While the GUI exists, every 0.1 seconds a tick rewrites the text from
 * Game.TotalLevelTime.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GUI;
using System.Xml.Serialization;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerFramework;

namespace PlatformerStarter.InertiaComponents
{
    [TorqueXmlSchemaType]
    [TorqueXmlSchemaField("TriggerWhenALLEventsRaised", false)]
    [TorqueXmlSchemaField("OnTriggered", false)]    
    [TorqueXmlSchemaField("UnTriggered", false)]
    [TorqueXmlSchemaField("ReTriggered", false)]
    public class TimerDisplayComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Font choices; each member becomes a font name in CreateHUDNumbersGUI, and Custom selects
        /// a font asset path instead of an Arial size.
        /// </summary>
        public enum _textSize
        {
            Arial12,
            Arial14,
            Arial16,
            Arial18,
            Arial20,
            Arial22,
            Custom
        }

        /// <summary>
        /// Holds the object that Instance creates on first access; that object has no owner and is
        /// not the component registered on a scene object.
        /// </summary>
        private static TimerDisplayComponent _instance;
        protected _textSize _tSize = _textSize.Arial12;
        protected bool _isCreated;

        /// <summary>
        /// Time gathered since the last refresh. It is set to zero on registration and on each
        /// refresh, discarding whatever exceeded 0.1.
        /// </summary>
        protected float _elapsed;
        protected Vector2 _pos;
        protected Vector2 _size;

        protected GUIControl _GUIHUDNumbersWindow;
        protected GUIBitmapStyle _GUIHUDNumbersBitmapStyle;
        protected GUITextStyle _GUIHUDNumbersTextStyle;
        protected GUIText _GUIHUDNumbersText;

        protected bool _isActive;
        protected string _text;

        public static TimerDisplayComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimerDisplayComponent();
                }
                return _instance;
            }
        }

        public TimerDisplayComponent()
        {
            
        }

        public GUIControl GUI
        {
            get { return _GUIHUDNumbersWindow; }
        }

        [TorqueXmlSchemaType(DefaultValue = "Arial12")]
        public _textSize TextSize
        {
            get { return _tSize; }
            set
            {
            	 _tSize = value;
            }
        }

        [XmlIgnore()]
        public bool IsCreated
        {
            get { return _isCreated; }
            set { _isCreated = value; }
        }

        public void InterpolateTick(float k)
        {
            
        }

        public void ProcessTick(Move move, float elapsed)
        {
            if (IsCreated)
            {
                // The first tick after the GUI is built hangs the window on the GUI canvas if it
                // has no folder yet.
                if (GUI.Folder == null) GUI.Folder = GUICanvas.Instance;
                // At 60 ticks per second, about six or seven ticks pass between refreshes,
                // depending on float rounding.
                _elapsed += elapsed;
                if (_elapsed >= 0.1f)
                {
                    _elapsed = 0;
                    DateTime delta = new DateTime(); //Time of day is 12:00:00:00 am. (a point in time)
                    // TotalLevelTime seconds are added to DateTime's minimum value, so 125 becomes
                    // 00:02:05 and is shown as 02:05. Hours are dropped by the format, so 3661
                    // shows 01:01, and a negative value would make AddSeconds throw.
                    delta = delta.AddSeconds(Game.TotalLevelTime);
                    _text = delta.ToString("mm:ss"); //Format mins, secs
                    _GUIHUDNumbersText.Text = _text;
                }
            }
        }

        public void CreateHUDNumbersGUI()
        {
            // No player actor means no GUI and IsCreated stays false, leaving the tick handler
            // idle.
            T2DSceneObject player = Game.Instance.GetPlayerActor(false);
            if (player != null)
            {
                //Hanldes trigger object pos on safeframe coord system, because trigger objects are not handled by the level editor
                (Owner as T2DSceneObject).SetPosition(Game.Instance.thisPlatform.ConvertCoordsToSafeFrame((Owner as T2DSceneObject).Position), false);   

                GUIStyle windowStyle = new GUIStyle();
                windowStyle.IsOpaque = false;
                _GUIHUDNumbersBitmapStyle = new GUIBitmapStyle();
                _GUIHUDNumbersBitmapStyle.HasBorder = true;

                _GUIHUDNumbersWindow = new GUIControl();
                _GUIHUDNumbersWindow.Style = windowStyle;
                _GUIHUDNumbersWindow.Name = "TheHUD";
                _GUIHUDNumbersWindow.Position = new Vector2(0, 0);
                _GUIHUDNumbersWindow.Size = new Vector2(0, 0);

                _GUIHUDNumbersTextStyle = new GUITextStyle();
                // Only a starting value; the switch on _tSize sets the font actually used.
                _GUIHUDNumbersTextStyle.FontType = "arial12";
                _GUIHUDNumbersTextStyle.TextColor[CustomColor.MinUser] = Color.White;
                _GUIHUDNumbersTextStyle.SizeToText = true;

                _GUIHUDNumbersText = new GUIText();
                _GUIHUDNumbersText.Name = "HUDWindow1";
                _GUIHUDNumbersText.Style = _GUIHUDNumbersTextStyle;
                _GUIHUDNumbersText.Visible = true;
                _GUIHUDNumbersText.Folder = _GUIHUDNumbersWindow;

                switch (_tSize)
                {
                    case _textSize.Arial12:
                        _GUIHUDNumbersTextStyle.FontType = "arial12";
                        break;
                    case _textSize.Arial14:
                        _GUIHUDNumbersTextStyle.FontType = "arial14";
                        break;
                    case _textSize.Arial16:
                        _GUIHUDNumbersTextStyle.FontType = "arial16";
                        break;
                    case _textSize.Arial18:
                        _GUIHUDNumbersTextStyle.FontType = "arial18";
                        break;
                    case _textSize.Arial20:
                        _GUIHUDNumbersTextStyle.FontType = "arial20";
                        break;
                    case _textSize.Arial22:
                        _GUIHUDNumbersTextStyle.FontType = "arial22";
                        break;
                    case _textSize.Custom:
                        _GUIHUDNumbersTextStyle.FontType = @"inversionData\fonts\BPNumbers";
                        break;
                }

                // The check compares the exact type name, so subclasses such as a static or
                // animated sprite take the else branch, which reads them as T2DSceneObject.
                if (this.Owner.GetType().Name == "T2DSceneObject")
                {
                    _pos = new Vector2((Owner as T2DSceneObject).Position.X, (Owner as T2DSceneObject).Position.Y);
                    _size = new Vector2((Owner as T2DSceneObject).Size.X, (Owner as T2DSceneObject).Size.Y);
                }

                else
                {
                    T2DSceneObject thisSprite = Owner as T2DSceneObject;
                    _pos = new Vector2(thisSprite.Position.X, thisSprite.Position.Y);
                    _size = new Vector2(thisSprite.Size.X, thisSprite.Size.Y);
                }
                // The owner's position is its centre, so half the size is taken off each axis to
                // get the corner. For example, centre (200, 120) with size (60, 30) gives (170,
                // 105) before conversion.
                Vector2 pos = Game.Instance.thisPlatform.ConvertScreenToWorldCoords(new Vector2(_pos.X - _size.X / 2, _pos.Y - _size.Y / 2));

                _GUIHUDNumbersText.Position = new Vector2(pos.X, pos.Y);
                _GUIHUDNumbersText.Size = new Vector2(_size.X, _size.Y);
                // Left blank until the first refresh, about 0.1 s after the GUI is attached.
                _GUIHUDNumbersText.Text = "";
                IsCreated = true;
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            TimerDisplayComponent timerDisplay = obj as TimerDisplayComponent;
            timerDisplay.TextSize= TextSize;
            // The GUI objects and IsCreated are not copied: the clone builds its own GUI when it
            // registers with a player present.
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            _elapsed = 0f;
            ProcessList.Instance.AddTickCallback(Owner, this);
            // Runs while the owner registers, so the player actor has to be present by then for
            // the display to exist.
            CreateHUDNumbersGUI();
            // Raised on every successful registration and lowered on every unregistration,
            // independent of IsCreated.
            Game.Instance._hudIsAlive = true;

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
            // Only a built GUI has a window to delete.
            if (IsCreated)
                _GUIHUDNumbersWindow.MarkForDelete = true;
            Game.Instance._hudIsAlive = false;
        }
    }
}
