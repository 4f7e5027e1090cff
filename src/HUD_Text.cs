/*
 * Builds a text label GUI control that sits at the owner scene object's top-left corner and later
 * attaches it to the GUI canvas. _OnRegister adds a tick callback, calls CreateHUDTextGUI and sets
 * Game's _hudIsAlive flag. CreateHUDTextGUI does nothing unless the player actor exists, and only
 * then sets IsCreated. If no player exists at registration, IsCreated stays false and ProcessTick
 * does nothing. After creation, every 0.1 seconds ProcessTick gives the window the canvas as its
 * folder if it has none. _OnUnregister marks a created window for deletion and clears the flag.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using GarageGames.Torque.Core;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.GUI;
using GarageGames.Torque.Materials;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.PlatformerFramework;

using System.Xml.Serialization;

namespace PlatformerStarter
{
    [TorqueXmlSchemaType]
    public class HUD_Text : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Assigned only by the Instance getter. That getter creates its own HUD_Text, which is
        /// separate from components that are registered on scene objects.
        /// </summary>
        private static HUD_Text _instance;
        protected String _hudtextString;
        /// <summary>
        /// Read only in CreateHUDTextGUI, so a change after creation does not change the font.
        /// </summary>
        protected _textSize _tSize;
        protected bool _isCreated;
        /// <summary>
        /// Tick time accumulated toward the 0.1-second check in ProcessTick.
        /// </summary>
        protected float _elapsed;
        /// <summary>
        /// The owner's position and size, captured once when the GUI is built.
        /// </summary>
        protected Vector2 _pos, _size;

        //GUI 
        protected GUIControl _GUIHUDTextWindow;
        protected GUIBitmapStyle _GUIHUDTextBitmapStyle;
        protected GUITextStyle _GUIHUDTextTextStyle;
        protected GUIText _GUIHUDTextText;

        public static HUD_Text Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HUD_Text();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Each Arial value maps to the lowercase font name of the same size, such as "arial14",
        /// and Custom maps to a font path; the mapping is in CreateHUDTextGUI.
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
        };

        public GUIControl GUI
        {
            get
            {
                return _GUIHUDTextWindow;
            }
        }

        /// <summary>
        /// Copied into the GUIText once, at creation. Setting it later does not update the text on
        /// screen.
        /// </summary>
        [TorqueXmlSchemaType(DefaultValue = "")]
        public String Text
        {
            get { return _hudtextString; }
            set
            {
                _hudtextString = value;
                
            }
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

        /// <summary>
        /// Excluded from XML serialization; it is set by CreateHUDTextGUI.
        /// </summary>
        [XmlIgnoreAttribute]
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
                _elapsed += elapsed;
                // With 0.03-second ticks, the fourth tick reaches 0.12 and passes. The counter is
                // then reset to 0 and the 0.02 excess is dropped.
                if (_elapsed >= 0.1f)
                {
                    _elapsed = 0;
                    T2DSceneObject player = Game.Instance.GetPlayerActor();
                    if (player != null)
                    {
                        // Because the folder is set only when it is null, the window is attached
                        // to the canvas just once.
                        if (GUI.Folder == null) //This is the only way to add it to the HUD Layer...
                        {
                            GUI.Folder = GUICanvas.Instance;
                        }

                    }
                }
            }
           
            
        }

        public void CreateHUDTextGUI()
        {


            T2DSceneObject player = Game.Instance.GetPlayerActor();

            // Without a player actor nothing is built and IsCreated stays false. When a player
            // exists, the owner is first moved into the platform's safe frame, so the position
            // read further down is the adjusted one.
            if (player != null)
            {

               (Owner as T2DSceneObject).SetPosition(Game.Instance.thisPlatform.ConvertCoordsToSafeFrame((Owner as T2DSceneObject).Position), false);

                //place objects relative to the attached game object




                GUIStyle windowStyle = new GUIStyle();

                windowStyle.IsOpaque = false;

                _GUIHUDTextBitmapStyle = new GUIBitmapStyle();
                _GUIHUDTextBitmapStyle.HasBorder = true;


                _GUIHUDTextWindow = new GUIControl();
                _GUIHUDTextWindow.Style = windowStyle;
                _GUIHUDTextWindow.Name = "TheHUD";



                // The window sits at the origin with zero size; the text control's own position
                // and size are what place the label.
                _GUIHUDTextWindow.Position = new Vector2(0, 0);

                _GUIHUDTextWindow.Size = new Vector2(0, 0); // sets the size of text box

                _GUIHUDTextTextStyle = new GUITextStyle();
                // This font is replaced by the TextSize switch below.
                _GUIHUDTextTextStyle.FontType = "arial12";
                _GUIHUDTextTextStyle.TextColor[CustomColor.ColorBase] = Color.White;
                _GUIHUDTextTextStyle.SizeToText = true;
                _GUIHUDTextTextStyle.Alignment = TextAlignment.JustifyLeft;




                _GUIHUDTextText = new GUIText();
                _GUIHUDTextText.Name = "HUDWindow1";
                _GUIHUDTextText.Style = _GUIHUDTextTextStyle;
                _GUIHUDTextText.Visible = true;


                // Parenting the text to the window means it is shown once ProcessTick puts the
                // window in the canvas.
                _GUIHUDTextText.Folder = _GUIHUDTextWindow;

                switch (_tSize)
                {
                    case _textSize.Arial12:
                        _GUIHUDTextTextStyle.FontType = "arial12";
                        break;
                    case _textSize.Arial14:
                        _GUIHUDTextTextStyle.FontType = "arial14";
                        break;
                    case _textSize.Arial16:
                        _GUIHUDTextTextStyle.FontType = "arial16";
                        break;
                    case _textSize.Arial18:
                        _GUIHUDTextTextStyle.FontType = "arial18";
                        break;
                    case _textSize.Arial20:
                        _GUIHUDTextTextStyle.FontType = "arial20";
                        break;
                    case _textSize.Arial22:
                        _GUIHUDTextTextStyle.FontType = "arial22";
                        break;
                    case _textSize.Custom:
                        _GUIHUDTextTextStyle.FontType = "inertiaData\\fonts\\counter";
                        break;
                }

                T2DSceneObject tempTSS;
                // This compares the exact type name, so subclasses of T2DSceneObject (static or
                // animated sprites) take the else branch and are read as T2DSceneObject.
                if (Owner.GetType().Name == "T2DSceneObject")
                {
                    _pos = new Vector2((Owner as T2DSceneObject).Position.X,(Owner as T2DSceneObject).Position.Y);
                     _size = new Vector2((Owner as T2DSceneObject).Size.X,(Owner as T2DSceneObject).Size.Y);

                }
                else
                {
                    tempTSS = (Owner as T2DSceneObject);
                    _pos = new Vector2(tempTSS.Position.X, tempTSS.Position.Y);
                     _size= new Vector2(tempTSS.Size.X, tempTSS.Size.Y);
                }


                // Converts the owner's top-left corner. Example: position (100, 50) and size (40,
                // 20) give (80, 40) before ConvertScreenToWorldCoords is applied.
                Vector2 modifiedVals = Game.Instance.thisPlatform.ConvertScreenToWorldCoords(new Vector2(_pos.X - _size.X/2, _pos.Y - _size.Y/2));

                _GUIHUDTextText.Position = new Vector2(modifiedVals.X, modifiedVals.Y);
                _GUIHUDTextText.Size = new Vector2(_size.X, _size.Y );

                _GUIHUDTextText.Text = Text;

                // Set only on this path, so ProcessTick and _OnUnregister act only after a
                // successful build.
                IsCreated = true;
            }
        }

        /// <summary>
        /// Only Text and TextSize are copied; the copy builds its own GUI when it registers.
        /// </summary>
        public override void CopyTo(TorqueComponent obj)
        {
            base.CopyTo(obj);
            HUD_Text c = obj as HUD_Text;
            c.Text = Text;
            c.TextSize = TextSize;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            if (!base._OnRegister(owner)) return false;

            _elapsed = 0;

            // The tick callback is added whatever the outcome of CreateHUDTextGUI.
            ProcessList.Instance.AddTickCallback(Owner, this);


            CreateHUDTextGUI();
            // The flag is set even when the GUI was not built because no player existed.
            Game.Instance._hudIsAlive = true;
            return true;
        }

        protected override void _OnUnregister()
        {
            base._OnUnregister();
            if (IsCreated)
            {
                // Only the window is marked; the text is its child.
                _GUIHUDTextWindow.MarkForDelete = true;
            }
            Game.Instance._hudIsAlive = false;
        }
    }
}
