/*
 * Shows the remaining level time as mm:ss text in a GUI control placed where the owning scene
 * object sits. Registering adds the component to the tick list, builds the GUI if a player actor
 * exists and marks the game HUD as alive. Unregistering deletes the GUI window if one was built
 * and clears that flag. Every 0.1 seconds a tick writes Game.TimeLeft into the text while
 * Game.SpeedMode is on, and empties it otherwise.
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
    public class TimeRemainComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Font choices for the text; CreateHUDNumbersGUI maps each member to a font name, with
        /// Custom pointing to a font asset path.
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
        /// Backs the lazily created Instance, which is a separate object from any component
        /// attached to a scene object.
        /// </summary>
        private static TimeRemainComponent _instance;
        protected _textSize _tSize = _textSize.Arial12;
        protected bool _isCreated;

        /// <summary>
        /// Seconds since the last text refresh; reset to zero on registration and at every refresh,
        /// so any time past 0.1 is dropped.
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

        /// <summary>
        /// Creates the component without an owner on first use; only registration puts a component
        /// on the tick list.
        /// </summary>
        public static TimeRemainComponent Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TimeRemainComponent();
                }
                return _instance;
            }
        }

        public TimeRemainComponent()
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
                // The window is attached to the GUI canvas on the first tick after creation rather
                // than when it is built.
                if (GUI.Folder == null) GUI.Folder = GUICanvas.Instance;
                // With 0.05 s ticks, _elapsed reaches 0.1 on the second tick, or on the third if
                // float rounding leaves it just short.
                _elapsed += elapsed;
                if (_elapsed >= 0.1f && Game.SpeedMode)
                {
                    _elapsed = 0;
                    DateTime delta = new DateTime(); //Time of day is 12:00:00:00 am. (a point in time)
                    // Adding TimeLeft seconds to DateTime's minimum value turns a count into a
                    // clock time. For example, 75.4 gives 00:01:15.4, which is shown as 01:15.
                    // Only minutes and seconds are formatted, so 3725 shows 02:05. TimeLeft must
                    // not be negative, or AddSeconds throws.
                    delta = delta.AddSeconds(Game.TimeLeft);
                    _text = delta.ToString("mm:ss"); //Format mins, secs
                    _GUIHUDNumbersText.Text = _text;
                }
                else if (_elapsed >= 0.1f && !Game.SpeedMode)
                {
                    _elapsed = 0;
                    // Out of speed mode the text is cleared, on screen as well.
                    _text = String.Empty;
                    _GUIHUDNumbersText.Text = _text;
                }
            }
        }

        public void CreateHUDNumbersGUI()
        {
            // Without a player actor nothing is built and IsCreated stays false, so ProcessTick
            // does nothing.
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
                // Replaced by the switch below whenever _tSize is one of the enum's members.
                _GUIHUDNumbersTextStyle.FontType = "arial12";
                _GUIHUDNumbersTextStyle.TextColor[CustomColor.MinUser] = Color.White;
                _GUIHUDNumbersTextStyle.SizeToText = true;

                _GUIHUDNumbersText = new GUIText();
                _GUIHUDNumbersText.Name = "HUDWindow1";
                _GUIHUDNumbersText.Style = _GUIHUDNumbersTextStyle;
                _GUIHUDNumbersText.Visible = true;
                // The text is a child of the window, and the window is what ProcessTick attaches
                // to the canvas.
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

                // An exact type-name match is required. Any other owner (a static or animated
                // sprite) is read through the second branch.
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
                // The owner's position is taken as its centre, and half the size is subtracted to
                // get the top-left corner before conversion. For example, centre (100, 50) and
                // size (40, 20) give (80, 40).
                Vector2 pos = Game.Instance.thisPlatform.ConvertScreenToWorldCoords(new Vector2(_pos.X - _size.X / 2, _pos.Y - _size.Y / 2));

                _GUIHUDNumbersText.Position = new Vector2(pos.X, pos.Y);
                _GUIHUDNumbersText.Size = new Vector2(_size.X, _size.Y);
                // Starts empty; the first refresh after 0.1 s fills or clears it depending on
                // SpeedMode.
                _GUIHUDNumbersText.Text = "";
                IsCreated = true;
            }
        }

        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);

            TimeRemainComponent timerDisplay = obj as TimeRemainComponent;
            timerDisplay.TextSize= TextSize;
            // The GUI objects and IsCreated are not copied: the clone builds its own GUI when it
            // registers with a player present.
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            _elapsed = 0f;
            ProcessList.Instance.AddTickCallback(Owner, this);
            // Built during registration, so a player actor must already exist when the owner
            // registers, or no GUI appears.
            CreateHUDNumbersGUI();
            // Set on every successful registration and cleared on every unregistration, whether or
            // not a GUI was built.
            Game.Instance._hudIsAlive = true;

            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
            // The window exists only once IsCreated is true, so the check keeps a never-built GUI
            // from being touched.
            if (IsCreated)
                _GUIHUDNumbersWindow.MarkForDelete = true;
            Game.Instance._hudIsAlive = false;
        }
    }
}
