/*
 * Drives a menu of sprite buttons that share static state: a list of registered buttons, the
 * selected menu position and a clicked flag. Each button joins the shared list on registration. On
 * its first tick it computes its menu position from where its sprite sits. On every tick it picks
 * its material by comparing that position with the selection. The static SelectNextButton,
 * SelectPrevButton and ButtonClicked move the selection and act on the button holding it: they
 * exit, flag a purchase or mode menu, or change scene. Buy buttons drop out of the menu outside
 * trial mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Materials;
using GarageGames.Torque.T2D;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;

namespace PlatformerStarter
{
    // ButtonList must be static so that it is shared by ALL buttons

    [TorqueXmlSchemaType()]
    internal class GUIScreenBtnComponent : TorqueComponent, ITickObject
    {
        /// <summary>
        /// Shared by every instance. SelectNextButton and SelectPrevButton use its Count for
        /// wrapping, and ButtonClicked scans it for the button whose order matches.
        /// </summary>
        private static List<GUIScreenBtnComponent> _buttonList;
        public List<stringList> NextScene
        {
            get { return _nextSceneList; }
            set { _nextSceneList = value; }
        }

        private bool _exitGame = false;
        public bool ExitGame
        {
            get { return _exitGame; }
            set { _exitGame = value; }
        }

        private bool _resetPlayer = false;
        public bool ResetPlayer
        {
            get { return _resetPlayer; }
            set { _resetPlayer = value; }
        }

        /// <summary>
        /// The selected menu position, compared against each button's _order and not used as a list
        /// index.
        /// </summary>
        private static int _currentButton = 0;
        /// <summary>
        /// Shared and set by any click, so from then on the selected button shows the click
        /// material.
        /// </summary>
        private static bool _bButtonClicked = false;

        protected GarageGames.Torque.Materials.RenderMaterial _defaultMat;
        protected GarageGames.Torque.Materials.RenderMaterial _selectedMat;
        protected GarageGames.Torque.Materials.RenderMaterial _onClickMat;

        public GarageGames.Torque.Materials.RenderMaterial OnSelect
        {
            get { return _selectedMat; }
            set { _selectedMat = value; }
        }

        public GarageGames.Torque.Materials.RenderMaterial OnClick
        {
            get { return _onClickMat; }
            set { _onClickMat = value; }
        }

        private T2DStaticSprite _sceneObject;
        private int _order;
        /// <summary>
        /// Stays true until DetermineButtonSelectionOrdering has run once for this button.
        /// </summary>
        bool _bDetermineButtonSelectionOrdering; // Whether we need to still determine this

        private List<stringList> _nextSceneList = new List<stringList>();

        private bool _buyButton;

        public bool BuyButton
        {
            get { return _buyButton; }
            set { _buyButton = value; }
        }

        /// <summary>
        /// Each construction replaces the shared button list and resets selection and click state,
        /// so a button constructed later starts a fresh list.
        /// </summary>
        public GUIScreenBtnComponent()
        {
            GUIScreenMgr.Instance.SetInputMap("BTN");
            _buttonList = new List<GUIScreenBtnComponent>();
            _currentButton = 0;
            _bButtonClicked = false;
            _bDetermineButtonSelectionOrdering = true;
        }

        public void ProcessTick(Move move, float elapsed)
        {
            // Outside trial mode a buy button removes itself, moves the exit button up one place
            // by decrementing its order, and deletes its owner. This covers a button that
            // registered while trial mode was still on, since _OnRegister turns such a button away
            // otherwise.
            if (_buyButton)
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    _buttonList.Remove(this);
                    GUIScreenBtnComponent tempButton = _buttonList.Find(x => x.ExitGame == true);
                    tempButton._order--;
                    this.Owner.MarkForDelete = true;
                }
            }

            // Ordering waits until this first tick, so buttons registered before it are in the
            // shared list when positions are sorted.
            DetermineButtonSelectionOrdering();
            // The selected button shows the click material after any click and the select material
            // otherwise. Every other button goes back to the material its sprite had at
            // registration.
            if (_order == _currentButton)
            {
                if (_bButtonClicked == true)
                {
                    _sceneObject.Material = _onClickMat;
                }
                else
                {
                    _sceneObject.Material = _selectedMat;
                }
            }
            else
            {
                _sceneObject.Material = _defaultMat;
            }
        }

        // this doesn't do anything
        public void InterpolateTick(float k)
        {
        }

        public static void SelectNextButton()
        {
            // Ignored while the screen manager reports a fade, so the selection stays put during
            // it.
            if (GUIScreenMgr.Instance.IsFading())
            {
                return;
            }
            _currentButton++;
            // Wraps past the end: with 3 buttons, position 2 goes to 3 and then back to 0.
            if (_currentButton > (_buttonList.Count - 1))
            {
                _currentButton = 0;
            }
        }

        public static void SelectPrevButton()
        {
            if (GUIScreenMgr.Instance.IsFading())
            {
                return;
            }
            _currentButton--;
            if (_currentButton < 0)
            {
                // Wraps from the first button to the last: with 3 buttons, 0 becomes 2.
                _currentButton = _buttonList.Count - 1;
            }
        }

        public static void ButtonClicked()
        {
            if (GUIScreenMgr.Instance.IsFading())
            {
                return;
            }
            if (_currentButton < 0) // -1 is the start default
            {
                return;
            }

            // Set before a match is searched for, so the flag is raised even if no button holds
            // the current order.
            _bButtonClicked = true;

            // For the matched button the branches are tried in this order: exit, buy, Normal,
            // Speed, Reverse, then scene change. Only the first that holds runs.
            for (int i = 0; i < _buttonList.Count; i++)
            {
                if (_currentButton == _buttonList[i]._order)
                {
                    if (_buttonList[i]._exitGame)
                    {
                        Game.Instance.Exit();
                    }
                    else if (_buttonList[i]._buyButton)
                    {
                        Game.Instance.BuyGame = true;
                    }
                    else if (_buttonList[i].Normal)
                    {
                        Game.Instance.NormalMenu = true;
                        // Outside trial mode, a mode menu choice also asks the game to look for a
                        // device and to load.
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                        {
                            Game.Instance.LookForDevice = true;
                            Game.Instance.GameLoadRequested = true;
                        }
                    }
                    else if (_buttonList[i].Speed)
                    {
                        Game.Instance.SpeedMenu = true;
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                        {
                            Game.Instance.LookForDevice = true;
                            Game.Instance.GameLoadRequested = true;
                        }
                    }
                    else if (_buttonList[i].Reverse)
                    {
                        Game.Instance.ReverseMenu = true;
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                        {
                            Game.Instance.LookForDevice = true;
                            Game.Instance.GameLoadRequested = true;
                        }
                    }
                    else if (_buttonList[i].NextScene[0].NextScene != null)
                    {
                        GUIScreenMgr.Instance.NextScene = _buttonList[i].NextScene[0].NextScene;
                        GUIScreenMgr.Instance.EndFade();
                    }
                    else
                    {
                        DevConsole.Warning("No scene associated with this GUIScreenBtnComponent!");
                    }
                    // Persisted values are cleared after whichever branch ran, including exit and
                    // buy.
                    if (_buttonList[i]._resetPlayer == true)
                    {
                        Game.Instance.PersistenceManager.ClearAllValues();
                    }
                    // Stops at the first button with this order, so later buttons holding the same
                    // order are skipped.
                    break;
                }
            }
        }

        public class stringList
        {
            /// <summary>
            /// Has no initializer, so an entry created with new stringList() holds null.
            /// </summary>
            protected string _nextScene;
            [TorqueXmlSchemaType(DefaultValue = "")]
            public string NextScene
            {
                get { return _nextScene; }
                set { _nextScene = value; }
            }
        }

        public bool Normal { get; set; }
        public bool Speed { get; set; }
        public bool Reverse { get; set; }

        protected override bool _OnRegister(TorqueObject owner)
        {
            // Outside trial mode a buy button never joins the menu. It removes itself, shifts the
            // exit button's order down by one, deletes its owner and refuses registration.
            if (_buyButton)
            {
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    _buttonList.Remove(this);
                    GUIScreenBtnComponent tempButton = _buttonList.Find(x => x.ExitGame == true);
                    tempButton._order--;
                    this.Owner.MarkForDelete = true;
                    return false;
                }
            }

            if (!base._OnRegister(owner))
                return false;

            // The owner must be a scene object. The material code below also treats it as a
            // T2DStaticSprite.
            if (!(Owner is T2DSceneObject)) // Valid owner check
                return false;


            if (_nextSceneList.Count == 0)
            {
                _nextSceneList.Add(new stringList());
            }

            ProcessList.Instance.AddTickCallback(Owner, this);

            _sceneObject = owner as T2DStaticSprite;
            // The sprite's material at registration becomes the unselected look. Missing select
            // and click materials fall back in a chain, so a button with neither never changes
            // appearance.
            _defaultMat = _sceneObject.Material;
            if (_selectedMat == null)
            {
                _selectedMat = _defaultMat;
            }
            if (_onClickMat == null)
            {
                _onClickMat = _selectedMat;
            }
            // Joins the shared list last, after all checks have passed.
            _buttonList.Add(this);

            return true;
        }

        // orders the buttons from top to bottom, then from left to right
        private void DetermineButtonSelectionOrdering()
        {
            // Check 1: has this already run?
            if (_bDetermineButtonSelectionOrdering == false) // has already run
            {
                return;
            }
            _bDetermineButtonSelectionOrdering = false;

            // Make a list of all float values in correct order
            List<float> _ascendingList = new List<float>();
            for (int i = 0; i < _buttonList.Count; i++)
            {
                T2DStaticSprite tempButton = _buttonList[i]._sceneObject;
                // The key puts rows first: 10000 times the edge at Position.Y minus half the
                // height, plus X. For example, Y=100, height 20 and X=50 give 10000*90+50 =
                // 900050. One unit of that Y outweighs X differences below 10000.
                float sortKey = 10000 * (tempButton.Position.Y - tempButton.Size.Y / 2) + tempButton.Position.X;
                _ascendingList.Add(sortKey);
            }
            _ascendingList.Sort(); // hooray for sorting!

            // Determine index on menu ordering
            for (int i = 0; i < _ascendingList.Count; i++)
            {
                float sortKey = 10000 * (_sceneObject.Position.Y - _sceneObject.Size.Y / 2) + _sceneObject.Position.X;
                // The button looks for its own key in the sorted list within 0.01 and takes that
                // index as _order. Two buttons with equal keys both get the first matching index.
                if(sortKey <= (_ascendingList[i] + 0.01f) && sortKey >= (_ascendingList[i] - 0.01f))
                {
                    _order = i;
                    return;
                }
            }
        }
    }
}
