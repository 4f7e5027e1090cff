/*
 * Runs timed scene transitions through a singleton that each constructor makes current, polled
 * once per frame through Update. BeginScene stores the target and durations and starts a fade-in;
 * once the fade-in plus hold time passes, EndFade starts a fade-out. When the fade-out ends,
 * Update deletes actor objects and unloads the last scene. The loader's unload callback resets the
 * timers, pops the input maps and flags a load, so the next Update loads the stored scene and
 * installs a new scene view; the load callback then ends the between-scenes state. Durations are
 * multiplied by 1000 before being compared with Game.Instance.Time.
 */
using System;
using System.Linq;
using GarageGames.Torque.Core;
using GarageGames.Torque.Core.Xml;
using GarageGames.Torque.T2D;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.GUI;
using GarageGames.Torque.GameUtil;

namespace PlatformerStarter
{
    /// <summary>
    /// This class contains a lot of the logic for fading between scenes which allowed us to make much
    /// cooler transition fades.  This can be used for something like reloading a scene after death.
    /// </summary> 
    public class GUIScreenMgr
    {
        #region Protected Attributes
        /// <summary>
        /// Set by the most recent constructor; Instance returns null until one exists.
        /// </summary>
        private static GUIScreenMgr s_instance;
        /// <summary>
        /// Time at which Update calls EndFade; StartFade sets it to now plus the scaled fade-in and
        /// hold durations.
        /// </summary>
        protected float _durationEndTime;
        /// <summary>
        /// Zero means no fade-in is running; any other value marks one in progress.
        /// </summary>
        protected float _fadeInStartTime;
        /// <summary>
        /// Single.MaxValue means no unload is pending; Update unloads once Game.Instance.Time
        /// reaches it.
        /// </summary>
        protected float _fadeOutEndTime = Single.MaxValue;
        /// <summary>
        /// Zero means no fade-out is running.
        /// </summary>
        protected float _fadeOutStartTime;

        /// <summary>
        /// defines everything the screen needing to load the next scene
        /// </summary>
        private string _nextScene;
        private float _duration;
        private float _fadeInDuration;
        private float _fadeOutDuration;
        private bool _bLoadNewScene;
        /// <summary>
        /// While true, Update pins FadeAlpha at 255 after all fade steps; OnSceneUnloaded sets it
        /// and OnSceneLoaded clears it.
        /// </summary>
        public bool _bBetweenScenes;
        /// <summary>
        /// Set by BeginScene; when true, the pending load exits the game instead of loading a
        /// scene.
        /// </summary>
        private bool _exitGame;
        public string TimeFailScreen
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the string value of hte file we fade from
        /// </summary>
        public string CurrentLevel
        {
            get;
            set;
        }


        /// <summary>
        /// The Main menu input Mapping
        /// </summary>
        private InputMap _guiScreenMgrInputMap = new InputMap();

        /// <summary>
        /// The input map for the buttons on the gui
        /// </summary>
        private InputMap _guiScreenBtnInputMap = new InputMap();

        /// <summary>
        /// Gets the Gui Screen Manager input map
        /// </summary>
        public InputMap GuiScreenMgrInputMap { get { return _guiScreenMgrInputMap; } }

        /// <summary>
        /// Gets the GUI button input map
        /// </summary>
        public InputMap GuiScreenBtnInputMap { get { return _guiScreenBtnInputMap; } }
        #endregion

        #region Public Properties
        public static GUIScreenMgr Instance
        {
            get
            {
                return s_instance;
            }
        }

        public string NextScene
        {
            get
            {
                return _nextScene;
            }
            set
            {
                _nextScene = value;
            }
        }
        public float Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                _duration = value;
            }
        }
        public float FadeInDuration
        {
            get
            {
                return _fadeInDuration;
            }
            set
            {
                _fadeInDuration = value;
            }
        }
        public float FadeOutDuration
        {
            get
            {
                return _fadeOutDuration;
            }
            set
            {
                _fadeOutDuration = value;
            }
        }
        
        #endregion

        #region Ctors

        /// <summary>
        /// Becomes the current instance and assigns its own handlers to the scene loader's load and
        /// unload callbacks, replacing any set before.
        /// </summary>
        public GUIScreenMgr()
        {
            s_instance = this;

            // hook up scene loading callbacks
            Game.Instance.SceneLoader.OnSceneUnloaded = new SceneLoader.OnSceneUnloadedDelegate(OnSceneUnloaded);
            Game.Instance.SceneLoader.OnSceneLoaded = new SceneLoader.OnSceneLoadedDelegate(OnSceneLoaded);

            // input maps
            CreateInputMaps();
        }


        #endregion

        #region Public Methods

        public void Update()
        {
            if (_bLoadNewScene)
            {
                // The flag is cleared before loading, so a failed load is logged once rather than
                // retried every frame.
                _bLoadNewScene = false;

                // Exit requests are acted on only here, after the previous scene has been
                // unloaded.
                if (_exitGame)
                {
                    Game.Instance.Exit();
                    return;
                }

                try
                {
                    // Removes the extension without regard to case, since the path below adds
                    // .txscene back; for example Level1.TXSCENE becomes Level1, and 8 is the
                    // length of ".txscene".
                    if (_nextScene.ToUpper().EndsWith(".TXSCENE"))
                    {
                        _nextScene = _nextScene.Substring(0, _nextScene.Length - 8);
                    }
                    DevConsole.Log("Loading new scene inertiaData\\levels\\" + _nextScene + ".txscene");

                    // Loading the PressStart scene sets the start screen flag; other scenes leave
                    // it as it is.
                    if (_nextScene.Equals("PressStart"))
                    {
                        GameStarter.isStartScreen = true;
                    }

                    Game.Instance.SceneLoader.Load("inertiaData\\levels\\" + _nextScene + ".txscene");

                    GUICanvas.Instance.OnPreRender();

                    GUIStyle style = new GUIStyle();
                   
                    // Each load installs a new scene view named PlayScreen, with a default style,
                    // as the canvas content.
                    GUISceneview scene = new GUISceneview();
                    scene.Name = "PlayScreen";
                    scene.Style = style;

                    GUICanvas.Instance.SetContentControl(scene);
                    
                }
                catch (Exception ex)
                {
                    // A load failure is only logged; the timers stay as the unload callback reset
                    // them.
                    DevConsole.Error(ex.ToString());
                }
            }
            // _fadeOutEndTime returns to Single.MaxValue only in OnSceneUnloaded, so this block
            // repeats each frame until that callback runs.
            if (_fadeOutEndTime <= Game.Instance.Time)
            {
                DevConsole.Log("Unloading scene");
                Game.Instance.SaveForLevelTransition();

                //Delete actors and spawned objects
                foreach (TorqueObject tObj in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    // Only actor objects are marked, and DeleteMarkedObjects removes them before
                    // the scene itself is unloaded.
                    if (tObj.TestObjectType(PlatformerData.ActorObjectType))
                    {
                        tObj.MarkForDelete = true;
                    }
                }

                TorqueObjectDatabase.Instance.DeleteMarkedObjects();

                Game.Instance.SceneLoader.UnloadLastScene();
            }
            // While a fade-out runs, each frame steps the alpha and stops the player horizontally.
            if (_fadeOutStartTime != 0)
            {
                FadeOutScreen();
                T2DSceneObject player = Game.Instance.GetPlayerActor();
                if (player != null)
                {
                    player.Components.FindComponent<Actor_PlayerComponent>().HorizontalStop();
                }
            }
            if (_fadeInStartTime != 0)
            {
                FadeInScreen();
            }
            // Fires once per BeginScene, because _duration is zeroed afterwards, and it waits
            // while Time is 0; for example, at Time 10000 with fade-in 1 and duration 3, the end
            // time is 14000.
            if (_durationEndTime < Game.Instance.Time && _duration != 0 && Game.Instance.Time != 0)
            {
                EndFade();
                _duration = 0;
            }
            if (_bBetweenScenes == true)
            {
                // Overrides any alpha set by the fade steps above.
                Game.Instance.FadeAlpha = 255;
            }
        }

        /// <summary>
        /// load the level, attempts to fade
        /// </summary>
        /// <param name="nextScene">the name of the file we are fading to</param>
        public void BeginScene(string nextScene, float duration, float fadeInDuration, float fadeOutDuration, bool exitGame)
        {
            _nextScene = nextScene;
            _duration = duration;
            _fadeInDuration = fadeInDuration;
            _fadeOutDuration = fadeOutDuration;
            _exitGame = exitGame;
            // The fade-in and its timing start before the level event is raised.
            Instance.StartFade();      
            Game.Instance.BeginLevelEvent();
        }

        public void EndFade()
        {
            // LevelReady is cleared even when the call returns early because a fade is still
            // running.
            Game.LevelReady = false;
            if (IsFading())
            {
                return;
            }
            CurrentLevel = NextScene;
            // For example, a fade-out duration of 2 at Time 20000 sets the unload time to 22000.
            _fadeOutEndTime = Game.Instance.Time + _fadeOutDuration * 1000.0F;
            _fadeOutStartTime = Game.Instance.Time;
            FadeOutScreen();
        }

        /// <summary>
        /// prepare the end time when then calls fade in
        /// </summary>
        public void StartFade()
        {
            // Adding 1 keeps the start time nonzero even when Time is 0, since Update and IsFading
            // read zero as no fade-in.
            _fadeInStartTime = Game.Instance.Time + 1.0F;
            _durationEndTime = Game.Instance.Time + (_fadeInDuration + _duration) * 1000.0F;
            FadeInScreen();
        }

        public bool IsFading()
        {
            // True while either a fade-in or a fade-out start time is set.
            return _fadeOutStartTime != 0f || _fadeInStartTime != 0f;
        }

        public void SetInputMap(string inputMapType)
        {
            // The chosen map is popped and pushed again; any string other than MGR or BTN does
            // nothing.
            if (inputMapType == "MGR")
            {
                InputManager.Instance.PopInputMap(_guiScreenMgrInputMap);
                InputManager.Instance.PushInputMap(_guiScreenMgrInputMap);
            }
            else if(inputMapType == "BTN")
            {
                    InputManager.Instance.PopInputMap(_guiScreenBtnInputMap);
                    InputManager.Instance.PushInputMap(_guiScreenBtnInputMap);
            }
        }

        private void OnSceneLoaded(string sceneFile, TorqueSceneData scene)
        {
            _bBetweenScenes = false;
            // Each level's time counts from its load.
            Game.TotalLevelTime = 0;
            // The HUD is mounted to the camera only when a player exists, HUD objects are present
            // and the HUD is not already alive.
            if (Game.Instance.GetPlayerActor() != null &&
                Game.Instance._hudLoader.HUDObject.Count > 0
                && !Game.Instance._hudIsAlive)
            {
                Game.Instance._hudLoader.MountHUDToCamera();
            }
        }

        private void OnSceneUnloaded(string sceneFile, TorqueSceneData scene)
        {
            // Every timer returns to its idle value, so the fade-out block and the duration check
            // in Update stop.
            _duration = 0;
            _fadeOutDuration = 0;
            _fadeInDuration = 0;
            _fadeOutStartTime = 0;
            _fadeOutEndTime = Single.MaxValue;
            _fadeInStartTime = 0;

            // deactivate keys
            InputManager.Instance.PopInputMap(_guiScreenBtnInputMap);
            InputManager.Instance.PopInputMap(_guiScreenMgrInputMap);

            // Flags the next Update to load _nextScene; StartFade then runs with the durations
            // just zeroed, so the duration-end check in Update stays off.
            _bLoadNewScene = true;
            Game.Instance._hudIsAlive = false;
            this.StartFade();
            // Keeps the screen at full alpha until OnSceneLoaded clears the flag.
            _bBetweenScenes = true;
        }

        public void RefreshInputMaps()
        {
            // Binds the commands again on the existing map objects.
            CreateInputMaps();
        }

        private void CreateInputMaps()
        {
            // The gamepad device name comes from GameStarter.Gamepad, which Main sets from the
            // command line.
            int gamepadIn = InputManager.Instance.FindDevice(GameStarter.Gamepad);
            int keyIn = InputManager.Instance.FindDevice("keyboard");

            #region GUIScreenManager Input
            // gui screen manager gamepad cmds
            _guiScreenMgrInputMap.BindCommand(gamepadIn, (uint)InertiaControl.A, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            // Together with A above, pressing X, Start or Y on the gamepad, or Escape, Enter or
            // Space on the keyboard, calls StartLoadingNewScene.
            _guiScreenMgrInputMap.BindCommand(gamepadIn, (uint)InertiaControl.X, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            _guiScreenMgrInputMap.BindCommand(gamepadIn, (uint)InertiaControl.Start, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            _guiScreenMgrInputMap.BindCommand(gamepadIn, (uint)InertiaControl.Y, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            // gui screen manager keyboard cmds 
            _guiScreenMgrInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Escape, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            _guiScreenMgrInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Enter, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            _guiScreenMgrInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Space, null,
                                              GUIScreenMgrComponent.StartLoadingNewScene);
            #endregion


            #region GUIScreenButtonManager Input
            // gui button manager gamepad cmds
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.Dpad_Down, null,
                                              GUIScreenBtnComponent.SelectNextButton);
            // Dpad down, right trigger, Down, Right and Tab select the next button; Dpad up, left
            // trigger, Up and Left select the previous one; A, B, Enter and Space click.
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.RightTrigger, null,
                                              GUIScreenBtnComponent.SelectNextButton);
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.Dpad_Up, null,
                                              GUIScreenBtnComponent.SelectPrevButton);
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.LeftTrigger, null,
                                              GUIScreenBtnComponent.SelectPrevButton);
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.B, null,
                                              GUIScreenBtnComponent.ButtonClicked);
            _guiScreenBtnInputMap.BindCommand(gamepadIn, (uint)InertiaControl.A, null,
                                              GUIScreenBtnComponent.ButtonClicked);
            // gui button manager keyboard cmds 
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Down, null,
                                              GUIScreenBtnComponent.SelectNextButton);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Right, null,
                                              GUIScreenBtnComponent.SelectNextButton);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Tab, null,
                                              GUIScreenBtnComponent.SelectNextButton);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Up, null,
                                              GUIScreenBtnComponent.SelectPrevButton);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Left, null,
                                              GUIScreenBtnComponent.SelectPrevButton);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Enter, null,
                                              GUIScreenBtnComponent.ButtonClicked);
            _guiScreenBtnInputMap.BindCommand(keyIn, (uint)Microsoft.Xna.Framework.Input.Keys.Space, null,
                                              GUIScreenBtnComponent.ButtonClicked);
            #endregion
        }

      
        /// <summary>
        /// Make the background lighter until we can see
        /// </summary>
        private void FadeInScreen()
        {
            // LevelReady is set on every step, and t is the fraction of the fade-in elapsed: 500
            // into a fade-in of duration 2 (scaled to 2000) gives t 0.25, and alpha 191.25
            // truncates to 191.
            Game.LevelReady = true;
            float time = Game.Instance.Time;
            float t = (time - _fadeInStartTime) / (1000.0f * _fadeInDuration);

            // Past the end, the overlay alpha is set to 0 and the start time zeroed, which ends
            // the fade-in for Update and IsFading.
            if (t > 1.0f)
            {
                Game.Instance.FadeAlpha = 0;
                _fadeInStartTime = 0f;
                return;
            }

            Game.Instance.FadeAlpha = (byte)(255.0f - t * 255.0f);
        }

        /// <summary>
        /// Make the background darker over time
        /// </summary>
        private void FadeOutScreen()
        {
            float time = Game.Instance.Time;
            // Alpha rises with elapsed time; 600 into a fade-out of duration 1 gives t 0.6 and
            // alpha 153.
            float t = (time - _fadeOutStartTime) / (1000.0f * _fadeOutDuration);

            // On completion, alpha returns to 0 and the start time is cleared; the unload waits on
            // _fadeOutEndTime instead.
            if (t > 1.0f)
            {
                Game.Instance.FadeAlpha = 0;
                _fadeOutStartTime = 0;
                return;
            }

            Game.Instance.FadeAlpha = (byte)(t * 255.0f);
        }

        #endregion
    }
}
