/*
 * Runs the whole game as one object that every other part reaches through the static Instance. The
 * constructor builds the default level tables for three modes, and BeginRun loads settings, the
 * HUD, the start level and the sound banks. Each Update frame works through a fixed order: it
 * drives the storage-device selector over several frames, serves pending save and load requests,
 * runs the level-select menu when a menu flag is set, picks the controlling gamepad on the start
 * screen, and then updates the console, the running game or the pause screen. Player stats cross
 * level loads through PersistenceManager: SaveForLevelTransition writes them and
 * LoadForLevelTransition restores them into the next level's player. Save and GetSave store the
 * level tables as XML.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using GarageGames.Torque.Core;
using GarageGames.Torque.GUI;
using GarageGames.Torque.MathUtil;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.PlatformerFramework;
using GarageGames.Torque.Materials;
using PlatformerStarter.InertiaComponents;

namespace PlatformerStarter
{
    /// <summary>
    /// The constructor asserts that only one Game is ever built, and many static properties here
    /// hold state that every level and component reads through Game.Instance.
    /// </summary>
    public class Game : TorqueGame
    {
        /// <summary>
        /// Holds the total level time in seconds
        /// </summary>
        public static float TotalLevelTime { get; set; }

        /// <summary>
        /// Holds the time left for the current level or the
        /// time if there is no max level time
        /// </summary>
        public static float TimeLeft { get; set; }

        /// <summary>
        /// True if the game is being played in speed mode, false otherwise
        /// </summary>
        public static bool SpeedMode { get; set; }

        /// <summary>
        /// Set once by the constructor; Instance reads the game back through this field.
        /// </summary>
        private static TorqueGame _game = null;

        /// <summary>
        /// Returns the singleton instance of the game
        /// </summary>
        public static new Game Instance
        {
            get
            {
                // The "as" cast yields null until the constructor has stored the instance.
                return _game as Game;
            }
        }

        /// <summary>
        /// Has the level been initialized
        /// </summary>
        public static bool LevelReady
        {
            get;
            set;
        }

        /// <summary>
        /// The sprite batch, the panel texture and both fonts are created lazily in Draw the first
        /// time a menu or the loading banner needs them, so they are null until then; DrawMenus
        /// relies on Draw having filled them first.
        /// </summary>
        private SpriteBatch spriteBatch;
        private Texture2D panel;
        private SpriteFont font1;
        private SpriteFont font2;

        /// <summary>
        /// The live level tables the menus read and draw. GetSave replaces these references with
        /// the lists read from disk.
        /// </summary>
        public List<LevelData>
            normalData,
            speedData,
            reverseData;

        /// <summary>
        /// Built in the constructor and then assigned to the live fields, so until GetSave runs
        /// each default list and its live field are the same list object.
        /// </summary>
        private List<LevelData>
            normalDataDefault,
            speedDataDefault,
            reverseDataDefault;

        /// <summary>
        /// Holds the three live lists in the order normal, speed, reverse; Save writes this outer
        /// list, and GetSave reads back by index in the same order.
        /// </summary>
        private List<List<LevelData>>
            allData;

        /// <summary>
        /// Ranges from 0 to the list's Count. Values below Count select a level row, and a value
        /// equal to Count selects the "Back" entry.
        /// </summary>
        private int selectedMenuIndex = 0;

        /// <summary>
        /// Holds screen and coordinate helpers built around a safe-frame percentage.
        /// </summary>
        public PlatformDetails thisPlatform;
        /// <summary>
        /// Async handle from BeginShowStorageDeviceSelector, polled in later Update frames until it
        /// completes.
        /// </summary>
        private IAsyncResult result;
        /// <summary>
        /// While true, the sign-in prompt may still be shown; the first attempt clears it, and
        /// Update sets it back once LookForDevice ends.
        /// </summary>
        private bool firstTry = true;
        /// <summary>
        /// Save and GetSave open containers through this field, which Update fills from the
        /// selector result; the Device property below is a separate auto-property.
        /// </summary>
        private StorageDevice device;
        public StorageDevice Device
        {
            get;
            set;
        }
        /// <summary>
        /// Update serves this once LookForDevice is false and then clears it after one attempt,
        /// whether or not a save actually ran.
        /// </summary>
        public bool GameSaveRequested;

        /// <summary>
        /// Player actors kept across level loads, indexed by player number; the GetPlayer methods
        /// return null while it is empty.
        /// </summary>
        private List<T2DSceneObject> _savedPlayers = new List<T2DSceneObject>();
        private List<TorqueObject> _players = new List<TorqueObject>();
        /// <summary>
        /// Fetched by name at the start of every Update, so it follows whichever camera the current
        /// level registered.
        /// </summary>
        private T2DSceneCamera _camera;
        public HUDLoader _hudLoader = new HUDLoader();
        /// <summary>
        /// The gamepad that first pressed Start or A on the start screen.
        /// </summary>
        private PlayerIndex controllingPlayer;
        /// <summary>
        /// Latches true once a player is chosen, so start-screen detection runs only until then.
        /// </summary>
        private bool gotPlayer = false;
        /// <summary>
        /// Set once the storage selector has been started, which keeps the fallback branch in
        /// Update from cancelling the search.
        /// </summary>
        private bool approved = false;

        private Random _random;
        public EventManager EventManager
        {
            get { return _eventManager; }
        }
        public GameSettingsManager GameSettings
        {
            get { return _gameSettingsManager; }
        }
        public Random Random
        {
            get { return _random; }
        }

        /// <summary>
        /// Accumulated game time in milliseconds.
        /// </summary>
        private float totalTime = 0f;
        public float Time
        {
            get { return totalTime; }
        }

        /// <summary>
        /// The value of Time captured at the end of BeginRun.
        /// </summary>
        private float _gameStart;
        public float GameStart
        {
            get { return _gameStart; }
        }
        public List<TorqueObject> Players
        {
            get { return _players; }
        }
        public List<T2DSceneObject> SavedPlayers
        {
            get { return _savedPlayers; }
        }
        EventManager _eventManager = new EventManager();
        GameSettingsManager _gameSettingsManager = new GameSettingsManager();

        public bool _hudIsAlive = false;
        private DevConsole _devConsole;
        public DevConsole DevConsole
        {
            get { return _devConsole; }
        }
        /// <summary>
        /// The cue most recently started by PlayMusic, and the one StopMusic stops.
        /// </summary>
        private Cue _music;
        /// <summary>
        /// Assigned "Music" in BeginRun only when an audio device exists; otherwise it stays null.
        /// </summary>
        protected string _musicSoundGroup;
        /// <summary>
        /// Both categories are fetched in BeginRun only when an audio device exists.
        /// </summary>
        private AudioCategory _soundEffectsCategory;
        private AudioCategory _musicCategory;

        private GUIScreenMgr _guiScreenMgr;

        public GUIScreenMgr GUIScreenMgr
        {
            get { return _guiScreenMgr; }
            set { _guiScreenMgr = value; }
        }

        /// <summary>
        /// Alpha of the black overlay that ApplyFade draws each frame; 0 draws nothing, and
        /// GamePaused sets it to 150 or 0.
        /// </summary>
        private byte _fadeAlpha = 0;
        /// <summary>
        /// Toggled by GamePaused and read by Update and EndDraw to choose the pause behaviour and
        /// the pause image.
        /// </summary>
        private bool _bGamePaused = false;
        /// <summary>
        /// Previous keyboard and gamepad states that GamePaused uses for press and release edges;
        /// they are kept apart from the menu's own previous states further down.
        /// </summary>
        private KeyboardState _oldState;
        private GamePadState _previousGamePadState;
        public byte FadeAlpha
        {
            get { return _fadeAlpha; }
            set { _fadeAlpha = value; }
        }

        private RenderMaterial _pauseScreenMaterial;
        public RenderMaterial PauseScreenMaterial
        {
            get { return _pauseScreenMaterial; }
            set { _pauseScreenMaterial = value; }
        }

        private PersistenceManager _persistenceManager = new PersistenceManager();
        public PersistenceManager PersistenceManager
        {
            get { return _persistenceManager; }
        }
        public bool BuyGame
        {
            get;
            set;
        }

        public bool RecheckInventories = false;


        /// <summary>
        /// Builds the only Game object. The static instance must be set before anything reads
        /// Game.Instance, which the next lines do at once.
        /// </summary>
        public Game()
            : base()
        {
            // A second construction fails this assertion, because _game is already set.
            Assert.Fatal(_game == null, "doh");
            // Must come before the following lines, since PlatformDetails and the vsync setting
            // both go through Game.Instance.
            _game = this;
            _random = new Random();
            thisPlatform = new PlatformDetails(Game.Instance);
            Game.Instance.GraphicsDeviceManager.SynchronizeWithVerticalRetrace = true;
            // The gamer services component provides the Gamer.SignedInGamers and Guide calls that
            // Update uses.
            Components.Add(new GamerServicesComponent(this));

            // Normal mode gets nine levels with Ids 1 to 9, and only the first starts Available.
            // With Time -1 and DataBlocks 0, DrawMenus shows "N/A" for the time and "0" for the
            // blocks.
            normalData = new List<LevelData>();
            normalDataDefault = new List<LevelData>();
            // The first level of each mode starts unlocked, so the menu always has at least one
            // available row.
            normalDataDefault.Add(new LevelData
                {
                    Id = 1,
                    Available = true,
                    Time = -1,
                    DataBlocks = 0,
                    LevelName = "introScreen"
                });
            normalDataDefault.Add(new LevelData
            {
                Id = 2,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "Level2"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 3,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "Level3"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 4,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "bs_Level01"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 5,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "es_Level01"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 6,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "clmlevel01"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 7,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "bs_Level02"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 8,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rm_level02"
            });
            normalDataDefault.Add(new LevelData
            {
                Id = 9,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "es_Level02"
            });
            // After this the live field and the default field refer to the same list.
            normalData = normalDataDefault;

            // Speed mode also gets nine levels, but with DataBlocks -1, so DrawMenus shows "N/A"
            // for blocks as well as time.
            speedData = new List<LevelData>();
            speedDataDefault = new List<LevelData>();
            speedDataDefault.Add(new LevelData
            {
                Id = 1,
                Available = true,
                Time = -1,
                DataBlocks = -1,
                LevelName = "spIntroScreen"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 2,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp02Level2"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 3,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp03Level3"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 4,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp04bs_Level01"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 5,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp05es_Level01"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 6,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp06clmlevel01"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 7,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp07bs_Level02"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 8,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp08rm_level02"
            });
            speedDataDefault.Add(new LevelData
            {
                Id = 9,
                Available = false,
                Time = -1,
                DataBlocks = -1,
                LevelName = "sp09es_Level02"
            });
            speedData = speedDataDefault;

            // Reverse mode gets eight levels, Ids 1 to 8, so its menu puts "Back" one row higher
            // than the other two menus do.
            reverseData = new List<LevelData>();
            reverseDataDefault = new List<LevelData>();
            reverseDataDefault.Add(new LevelData
            {
                Id = 1,
                Available = true,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rvIntroScreen"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 2,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv02Level2"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 3,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv03Level3"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 4,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv04bs_Level01"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 5,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv05es_Level01"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 6,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv06clmlevel01"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 7,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv07bs_Level02"
            });
            reverseDataDefault.Add(new LevelData
            {
                Id = 8,
                Available = false,
                Time = -1,
                DataBlocks = 0,
                LevelName = "rv08rm_level02"
            });
            reverseData = reverseDataDefault;

            // The order normal, speed, reverse is the index order that GetSave reads back as
            // data[0], data[1] and data[2].
            allData = new List<List<LevelData>>();
            allData.Add(normalData);
            allData.Add(speedData);
            allData.Add(reverseData);
        }
        /// <summary>
        /// Called at the end of BeginRun. It stores the start time of the first carry-over HUD
        /// timer found in the current folder under "leveltime", then posts the "#beginLevel" event.
        /// </summary>
        public void BeginLevelEvent()
        {
            DevConsole.Log("Starting BeginLevelEvent");
            foreach (TorqueObject to in TorqueObjectDatabase.Instance.CurrentFolder)
            {
                HUD_Timer timer = to.Components.FindComponent<HUD_Timer>();
                if (timer != null && timer.TimerCarriesOver)
                {
                    PersistenceManager.SetStringValue("leveltime", timer.StartTime.ToString());
                    // Only the first timer that carries over is recorded.
                    break;
                }
            }
            EventManager.PostEvent("#beginLevel");
        }

        /// <summary>
        /// After the base setup, this adds the assembly that contains PlatformerData to the engine
        /// component's registered assemblies.
        /// </summary>
        protected override void SetupEngineComponent()
        {
            base.SetupEngineComponent();
            _engineComponent.RegisterAssembly(typeof(PlatformerData).Assembly);
        }

        /// <summary>
        /// Defaults to player 0 and to the live actor rather than the stored reference.
        /// </summary>
        public T2DSceneObject GetPlayerActor() { return GetPlayerActor(false); }

        public T2DSceneObject GetPlayerActor(bool savedPlayer) { return GetPlayerActor(0, savedPlayer); }

        /// <summary>
        /// With savedPlayer true it returns the stored reference. With false it looks the stored
        /// object's ObjectId up in the object database and casts the result, which gives null when
        /// that object is not a T2DSceneObject.
        /// </summary>
        public T2DSceneObject GetPlayerActor(int iPlayer, bool savedPlayer)
        {
            // Only an empty list or a negative index returns null here.
            if (SavedPlayers.Count == 0 || iPlayer < 0)
            {
                return null;
            }
            if (savedPlayer)
            {
                return SavedPlayers[iPlayer];
            }
            else
            {
                return TorqueObjectDatabase.Instance.FindObject(SavedPlayers[iPlayer].ObjectId) as T2DSceneObject;
            }
        }

        public Inventory_Manager GetPlayerInventory(bool savedPlayer) { return GetPlayerInventory(0, savedPlayer); }

        /// <summary>
        /// Finds the Inventory_Manager component on the chosen actor, using the same savedPlayer
        /// meaning as GetPlayerActor, and returns null when no players are stored or the index is
        /// negative.
        /// </summary>
        public Inventory_Manager GetPlayerInventory(int iPlayer, bool savedPlayer)
        {
            if (SavedPlayers.Count <= 0 || iPlayer < 0)
            {
                return null;
            }
            Inventory_Manager inven = GetPlayerActor(iPlayer, savedPlayer).Components.FindComponent<Inventory_Manager>();
            if (inven == null)
            {
                return null;
            }
            return inven;
        }

        /// <summary>
        /// A null player is ignored; otherwise the player goes into slot 0.
        /// </summary>
        public void SetPlayerActor(T2DSceneObject player)
        {
            if (player == null)
            {
                return;
            }
            SetPlayerActor(player, 0);
        }

        /// <summary>
        /// Stores the player in slot iPlayer, replacing it when that slot holds a non-null entry
        /// and appending otherwise; on an empty list the first call adds it at index 0. When a
        /// level transition is pending, it then restores the carried-over stats into this player.
        /// </summary>
        public void SetPlayerActor(T2DSceneObject player, int iPlayer)
        {
            if (player == null || iPlayer < 0)
            {
                return;
            }
            if (SavedPlayers.Count != 0)
            {
                if (SavedPlayers[iPlayer] != null)
                {
                    SavedPlayers[iPlayer] = player;
                }
                else
                {
                    SavedPlayers.Add(player);
                }
            }
            else
            {
                SavedPlayers.Add(player);
            }
            // _sceneLoaded is false only between SaveForLevelTransition and the next registration,
            // so the first player registered in a newly loaded level gets the saved stats.
            if (!_sceneLoaded)
            {
                LoadForLevelTransition();
            }
        }

        /// <summary>
        /// Run before leaving a level. It clears every event listener, then, if a live player
        /// exists, re-stores it in slot 0 and writes its health, armor, lives, the carry-over
        /// timer's current time and each inventory slot as strings. Finally it marks the scene as
        /// unloaded so the next SetPlayerActor restores these values.
        /// </summary>
        public void SaveForLevelTransition()
        {
            // Listeners are cleared even when no player exists.
            Game.Instance.EventManager.ClearAllListeners();

            if (GetPlayerActor(false) != null)
            {
                SetPlayerActor(GetPlayerActor(false));
                Actor_PlayerComponent player_ac = GetPlayerActor(false).Components.FindComponent<Actor_PlayerComponent>();

                if (player_ac == null)
                {
                    // Returning here leaves _sceneLoaded unchanged, so no restore is triggered
                    // later.
                    return;
                }

                PersistenceManager.SetStringValue("player-health", player_ac.Health.ToString());
                PersistenceManager.SetStringValue("player-armor", player_ac.Armor.ToString());
                PersistenceManager.SetStringValue("player-lives", player_ac.Lives.ToString());
                foreach (TorqueObject to in TorqueObjectDatabase.Instance.CurrentFolder)
                {
                    HUD_Timer timer = to.Components.FindComponent<HUD_Timer>();
                    if (timer != null && timer.TimerCarriesOver)
                    {
                        // This overwrites the start time that BeginLevelEvent stored under the
                        // same key with the timer's current time.
                        PersistenceManager.SetStringValue("leveltime", timer.CurrentTime.ToString());
                        break;
                    }
                }
                if (GetPlayerInventory(false) != null)
                {
                    Inventory_Manager inven = GetPlayerInventory(false);
                    foreach (Inventory_Manager.InventorySlot slot in inven.Inventory)
                    {
                        // The keys are the item names themselves, which share one key space with
                        // the "player-*" and "leveltime" entries.
                        PersistenceManager.SetStringValue(slot.ItemName, slot.CurrentValue.ToString());
                    }
                }
            }
            _sceneLoaded = false;
        }

        /// <summary>
        /// Runs only when a stored player exists and the persistence manager holds values. It reads
        /// health, armor, lives and each inventory slot back into the live actor, and always marks
        /// the scene as loaded afterwards.
        /// </summary>
        public void LoadForLevelTransition()
        {
            if (GetPlayerActor(true) != null && !this.PersistenceManager.IsManagerEmpty())
            {
                Actor_PlayerComponent player_ac = GetPlayerActor(false).Components.FindComponent<Actor_PlayerComponent>();

                // Health goes through SetHealth, while armor and lives are assigned directly.
                player_ac.SetHealth(PersistenceManager.GetFloatValue("player-health"));
                player_ac.Armor = PersistenceManager.GetFloatValue("player-armor");
                player_ac.Lives = PersistenceManager.GetIntValue("player-lives");
                Inventory_Manager savedInven = GetPlayerInventory(false);

                if (savedInven != null)
                {
                    foreach (Inventory_Manager.InventorySlot slot in savedInven.Inventory)
                    {
                        // Each slot of the new actor's inventory takes the value stored under its
                        // item name.
                        slot.CurrentValue = PersistenceManager.GetFloatValue(slot.ItemName);
                    }
                }
            }
            _sceneLoaded = true;
        }

        /// <summary>
        /// A single space stands for "no music"; StopMusic resets the name to it so that any real
        /// cue name counts as different.
        /// </summary>
        protected string _currentMusicCueName = " ";

        /// <summary>
        /// Restarts the music only for a different cue name; asking for the current cue leaves it
        /// playing.
        /// </summary>
        public void ChangeMusic(string _musicCueName)
        {
            if (_musicCueName != _currentMusicCueName)
            {
                this.StopMusic();
                this.PlayMusic(_musicCueName);
            }
        }

        /// <summary>
        /// Stops the current cue with its authored stop behaviour and logs any exception. The name
        /// is reset even if stopping fails, so a later PlayMusic of the same cue plays again.
        /// </summary>
        public void StopMusic()
        {
            try
            {
                if (_music != null)
                {
                    _music.Stop(AudioStopOptions.AsAuthored);
                }
            }
            catch (System.Exception e)
            {
                DevConsole.Error("Tried to stop current music: " + _currentMusicCueName + ". Check your Music_TriggerComponents for valid file names." + e.Message);
            }
            _currentMusicCueName = " ";
        }

        /// <summary>
        /// Ignores a request for the cue that is already current, and records the name before
        /// starting the cue in the music sound group.
        /// </summary>
        public void PlayMusic(string _musicCueName)
        {
            if (_currentMusicCueName == _musicCueName)
            {
                return;
            }
            _currentMusicCueName = _musicCueName;
            _music = SoundManager.Instance.PlaySound(_musicSoundGroup, _musicCueName);
        }
        /// <summary>
        /// Set to start the multi-frame storage-device search in Update, which clears it when the
        /// search ends.
        /// </summary>
        public bool LookForDevice
        {
            get;
            set;
        }
        /// <summary>
        /// True while a selector or sign-in attempt is in progress, which stops Update from
        /// starting a second one.
        /// </summary>
        public bool LookingForDevice
        {
            get;
            set;
        }
        /// <summary>
        /// Served by Update like GameSaveRequested: one attempt, and only after any device search
        /// has ended.
        /// </summary>
        public bool GameLoadRequested
        {
            get;
            set;
        }
        /// <summary>
        /// Set when a purchase flow starts, and cleared by Update once the game is no longer in
        /// trial mode.
        /// </summary>
        public bool BuyingGame
        {
            get;
            set;
        }

        /// <summary>
        /// Starts true, so registering a player in the first level does not trigger a restore.
        /// </summary>
        private bool _sceneLoaded = true;
        /// <summary>
        /// The order of steps matters. The device search and the save or load requests come first,
        /// the level-select menu can return early, and the game itself or the pause screen updates
        /// last. Input edges in the menu and pause code rely on this being called once per frame.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // The camera is looked up again every frame because loading a level brings in a new
            // camera object.
            _camera = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
            // This search is a state machine that spans frames and moves through sign-in, opening
            // the selector, and reading back the chosen device.
            if (LookForDevice)
            {

                // The search ends once a connected device exists and a gamer is signed in on the
                // current pad.
                if (device != null && device.IsConnected && Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex] != null)
                {
                    LookForDevice = false;
                }
                else if (!Guide.IsVisible && !LookingForDevice)
                {
                    // Marks the attempt as started so this branch does not run again while the
                    // Guide is opening.
                    LookingForDevice = true;
                    SignedInGamer player = Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex];
                    if (player != null)
                    {
                        // Opens the selector asynchronously; a later frame picks up the result
                        // when it completes.
                        result = Guide.BeginShowStorageDeviceSelector(GameStarter.CurrentPlayerIndex, null, null);
                        approved = true;
                    }
                    else
                    {
                        // The sign-in prompt asks for one pane without requiring an online
                        // profile, and appears only on the first attempt of a search.
                        if (firstTry)
                        {
                            firstTry = false;
                            Guide.ShowSignIn(1, false);
                        }

                    }
                }
                else if (result != null && result.IsCompleted &&
                    Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex] != null)
                {
                    // The selected device goes into the field that Save and GetSave use.
                    device = Guide.EndShowStorageDeviceSelector(result);
                    LookForDevice = false;
                    LookingForDevice = false;
                }
                else if (!Guide.IsVisible && !firstTry && LookForDevice && !approved)
                {
                    // Reached when the Guide has closed after the sign-in prompt and no selector
                    // was opened. If someone signed in, clearing LookingForDevice lets the next
                    // frame open the selector; otherwise the search is abandoned.
                    if (Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex] != null)
                    {
                        LookingForDevice = false;
                        LookForDevice = true;
                    }
                    else
                    {
                        LookingForDevice = false;
                        LookForDevice = false;
                    }
                }
            }
            else
            {
                // Between searches, the flags are reset so the next search can prompt for sign-in
                // again.
                if (!firstTry)
                {
                    firstTry = true;
                    approved = false;
                }
            }

            // Waits until any device search has finished; with no connected device or no signed-in
            // gamer the request is simply dropped.
            if (GameSaveRequested && !LookForDevice)
            {
                if (device != null && device.IsConnected)
                {
                    SignedInGamer player = Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex];
                    if (player != null)
                    {
                        Save();
                    }
                }
                GameSaveRequested = false;
            }

            if (GameLoadRequested && !LookForDevice)
            {
                if (device != null && device.IsConnected)
                {
                    SignedInGamer player = Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex];
                    if (player != null)
                    {
                        GetSave();
                    }
                }
                GameLoadRequested = false;
            }

            // Only one menu is updated, in the order normal, speed, reverse.
            if (NormalMenu || SpeedMenu || ReverseMenu)
            {
                if (NormalMenu)
                {
                    UpdateMenus(normalData);
                }
                else if (SpeedMenu)
                {
                    UpdateMenus(speedData);
                }
                else if (ReverseMenu)
                {
                    UpdateMenus(reverseData);
                }
                // While the Guide is closed, Update returns here, so nothing below runs, including
                // the engine update; time and the game stay frozen while a menu is open.
                if (!Guide.IsVisible)
                {
                    return;
                }
            }

            // After leaving the menu through "Back", the GUI input maps were popped; they are
            // pushed back only once A is released, so the press that chose "Back" does not also
            // act in the GUI.
            if (DisableMenuInput == true)
            {
                GamePadState playerPad = GamePad.GetState(GameStarter.CurrentPlayerIndex);
                if (playerPad.Buttons.A == ButtonState.Released)
                {
                    DisableMenuInput = false;
                    InputManager.Instance.PushInputMap(GUIScreenMgr.Instance.GuiScreenMgrInputMap);       // make the WASD and Arrow Keys work
                    InputManager.Instance.PushInputMap(GUIScreenMgr.Instance.GuiScreenBtnInputMap);
                }
            }


            // Keeps the camera's far distance at 200 or more.
            if (_camera != null && _camera.FarDistance < 200f)
            {
                _camera.FarDistance = 200f;
            }

            // BuyGame is a one-shot request. It opens the marketplace when the signed-in gamer may
            // purchase content, or the sign-in prompt when nobody is signed in; BuyingGame stays
            // set in either case.
            if (this.BuyGame)
            {
                this.BuyGame = false;
                this.BuyingGame = true;
                SignedInGamer player = Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex];
                if (player != null && player.Privileges.AllowPurchaseContent)
                {
                    Guide.ShowMarketplace(GameStarter.CurrentPlayerIndex);
                }
                else if (Gamer.SignedInGamers[GameStarter.CurrentPlayerIndex] == null)
                {
                    Guide.ShowSignIn(1, true);
                }
            }
            // Once the game leaves trial mode after a purchase flow, this starts a device search
            // and queues a save, which Update serves in later frames.
            if (BuyingGame && !Guide.IsTrialMode)
            {
                BuyingGame = false;
                Instance.LookForDevice = true;
                Instance.GameSaveRequested = true;
            }

            // Pads are polled from One to Four, and the first pressing Start or A becomes the
            // controlling player; for example, PlayerIndex.Three maps to "gamepad2".
            if (!gotPlayer && GameStarter.isStartScreen)
            {
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
                {
                    GamePadState state = GamePad.GetState(i);
                    if (state.Buttons.Start == ButtonState.Pressed ||
                        state.Buttons.A == ButtonState.Pressed)
                    {
                        controllingPlayer = i;
                        gotPlayer = true;
                        GameStarter.isStartScreen = false;

                        switch (controllingPlayer)
                        {
                            case PlayerIndex.One:
                                GameStarter.Gamepad = "gamepad0";
                                GameStarter.CurrentPlayerIndex = PlayerIndex.One;
                                break;
                            case PlayerIndex.Two:
                                GameStarter.Gamepad = "gamepad1";
                                GameStarter.CurrentPlayerIndex = PlayerIndex.Two;
                                break;
                            case PlayerIndex.Three:
                                GameStarter.Gamepad = "gamepad2";
                                GameStarter.CurrentPlayerIndex = PlayerIndex.Three;
                                break;
                            case PlayerIndex.Four:
                                GameStarter.Gamepad = "gamepad3";
                                GameStarter.CurrentPlayerIndex = PlayerIndex.Four;
                                break;
                        }

                        // Input maps are rebuilt so the GUI listens to the newly chosen pad.
                        GUIScreenMgr.Instance.RefreshInputMaps();
                        break;
                    }
                }
                // Space or Enter also leaves the start screen, but keeps the existing
                // CurrentPlayerIndex and Gamepad.
                if (Keyboard.GetState().IsKeyDown(Keys.Space) ||
                    Keyboard.GetState().IsKeyDown(Keys.Enter))
                {
                    gotPlayer = true;
                    GameStarter.isStartScreen = false;
                }
            }

            // While the console takes input, only the console updates and the game stays frozen.
            if (DevConsole.IsProcessingInput)
            {
                this.DevConsole.Update(false);
            }
            else if (!GamePaused())
            {
                // GamePaused runs only when the console is not taking input, and it both detects
                // the pause toggle and reports the state.
                base.Update(gameTime);
                this.DevConsole.Update(true);
                this.GUIScreenMgr.Update();
                // Counts in whole milliseconds, and only while not paused, so Time excludes paused
                // frames. The level time counts the same in seconds; with no maximum level time,
                // TimeLeft holds it.
                totalTime += gameTime.ElapsedGameTime.Milliseconds;
                TotalLevelTime += gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
                TimeLeft = TotalLevelTime;
            }
            else
            {
                // While paused, Back or Q returns to the "menu" scene, and R or X restarts the
                // current level. The grouping means X counts only in speed mode, while R works in
                // any mode.
                GamePadState gpState = GamePad.GetState(GameStarter.CurrentPlayerIndex);
                if (gpState.Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Q))
                {
                    _bGamePaused = false;
                    GUIScreenMgr.Instance.NextScene = "menu";
                    GUIScreenMgr.Instance.EndFade();
                }
                else if ((SpeedMode && GamePad.GetState(GameStarter.CurrentPlayerIndex).Buttons.X == ButtonState.Pressed) || Keyboard.GetState().IsKeyDown(Keys.R))
                {
                    _bGamePaused = false;
                    GUIScreenMgr.Instance.NextScene = GUIScreenMgr.Instance.CurrentLevel;
                    GUIScreenMgr.Instance.EndFade();
                }
            }
            // Fixed time step is switched back on in any frame where it was turned off.
            if (!IsFixedTimeStep)
            {
                IsFixedTimeStep = true;
            }
        }

        /// <summary>
        /// Screen-space helpers built on a safe frame that covers SafeFramePercent of the viewport,
        /// centred. The constructor ignores its argument, and every member reads through
        /// Game.Instance.thisPlatform.
        /// </summary>
        public class PlatformDetails
        {
            /// <summary>
            /// 0.8 leaves a 10% margin on each side.
            /// </summary>
            public float   SafeFramePercent = 0.8f;

            public PlatformDetails(Game game)
            {
            }

            /// <summary>
            /// For a 1280x720 viewport the offset is (1 - 0.8) / 2 = 0.1, giving X 128, Y 72, width
            /// 1024 and height 576; the viewport's own X and Y are replaced, not added.
            /// </summary>
            public Rectangle Screen
            {
                get
                {
                    // The graphics manager is re-read on every access.
                    this.graphics = Game.Instance.GraphicsDeviceManager;
                    Rectangle tmp = new Rectangle(graphics.GraphicsDevice.Viewport.X,
                                                  graphics.GraphicsDevice.Viewport.Y,
                                                  graphics.GraphicsDevice.Viewport.Width,
                                                  graphics.GraphicsDevice.Viewport.Height);
                    float safeFrameOffsetPercent = (1.0f - Game.Instance.thisPlatform.SafeFramePercent) / 2.0f;
                    tmp.X = (int)(safeFrameOffsetPercent * tmp.Width);
                    tmp.Y = (int)(safeFrameOffsetPercent * tmp.Height);
                    tmp.Width = (int)(Game.Instance.thisPlatform.SafeFramePercent * tmp.Width);
                    tmp.Height = (int)(Game.Instance.thisPlatform.SafeFramePercent * tmp.Height);
                    return tmp;
                }
            }

            /// <summary>
            /// Falls back to a freshly built default camera when no object named "Camera" exists.
            /// </summary>
            public float AspectRatio
            {
                get
                {
                    T2DSceneCamera cam = new T2DSceneCamera();
                    T2DSceneCamera camTest = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
                    if (camTest != null)
                    {
                        cam = camTest;
                    }
                    return cam.CameraAspectRatio;
                }
            }

            /// <summary>
            /// Returns the camera's Extent, with the same fallback as AspectRatio.
            /// </summary>
            public Vector2 CameraScreenSize
            {
                get
                {
                    T2DSceneCamera cam = new T2DSceneCamera();
                    T2DSceneCamera camTest = (T2DSceneCamera)TorqueObjectDatabase.Instance.FindObject("Camera");
                    if (camTest != null)
                    {
                        cam = camTest;
                    }
                    return cam.Extent;
                }
            }

            /// <summary>
            /// Dividing Screen.Width by 0.8 recovers the full viewport width, for example 1024 /
            /// 0.8 = 1280. X is half that plus the input scaled by pixels per camera unit: with an
            /// extent of 100 and an input of 10, 640 + 12.8 × 10 = 768. Y follows the same steps.
            /// </summary>
            public Vector2 ConvertScreenToWorldCoords(Vector2 _inputVec)
            {
                Vector2 _returnVec = new Vector2();
                _returnVec.X = (Game.Instance.thisPlatform.Screen.Width * (1 / Game.Instance.thisPlatform.SafeFramePercent) / 2) + (Game.Instance.thisPlatform.Screen.Width * (1 / Game.Instance.thisPlatform.SafeFramePercent) / Game.Instance.thisPlatform.CameraScreenSize.X * _inputVec.X);
                _returnVec.Y = (Game.Instance.thisPlatform.Screen.Height * (1 / Game.Instance.thisPlatform.SafeFramePercent) / 2) + (Game.Instance.thisPlatform.Screen.Height * (1 / Game.Instance.thisPlatform.SafeFramePercent) / Game.Instance.thisPlatform.CameraScreenSize.Y * _inputVec.Y);
                return _returnVec;
            }

            /// <summary>
            /// Divides the input by half the full viewport size and multiplies by the camera
            /// extent: with a width of 1280 and an extent of 100, an X of 640 gives 640 / 640 × 100
            /// = 100.
            /// </summary>
            public Vector2 ConvertWorldToScreenCoords(Vector2 _inputVec)
            {
                Vector2 _returnVec = new Vector2();
                _returnVec.X = (_inputVec.X / (Game.Instance.thisPlatform.Screen.Width * (1 / Game.Instance.thisPlatform.SafeFramePercent) / 2)) * Game.Instance.thisPlatform.CameraScreenSize.X;
                _returnVec.Y = (_inputVec.Y / (Game.Instance.thisPlatform.Screen.Height * (1 / Game.Instance.thisPlatform.SafeFramePercent) / 2)) * Game.Instance.thisPlatform.CameraScreenSize.Y;
                return _returnVec;
            }

            /// <summary>
            /// Scales both components by the safe-frame percentage without adding an offset, so
            /// (100, 50) becomes (80, 40).
            /// </summary>
            public Vector2 ConvertCoordsToSafeFrame(Vector2 _inputVec)
            {
                Vector2 _returnVec = new Vector2();
                _returnVec.X = (Game.Instance.thisPlatform.SafeFramePercent * _inputVec.X);
                _returnVec.Y = (Game.Instance.thisPlatform.SafeFramePercent * _inputVec.Y);
                return _returnVec;
            }

            /// <summary>
            /// Filled on each Screen read.
            /// </summary>
            private GraphicsDeviceManager graphics;

        }

        /// <summary>
        /// The fade is drawn before the pause image, so the image sits over the darkened scene, and
        /// both come before the base call finishes the frame.
        /// </summary>
        protected override void EndDraw()
        {
            ApplyFade();

            if (_bGamePaused)
            {
                DrawPauseScreen();
            }

            base.EndDraw();

        }

        /// <summary>
        /// Covers the full viewport in black at FadeAlpha; the pause value of 150 is about 59%
        /// opacity.
        /// </summary>
        private void ApplyFade()
        {
            if (this.FadeAlpha != 0)
            {
                Color fadeColor = new Color((byte)0, (byte)0, (byte)0, this.FadeAlpha);
                DrawUtil.RectFill(new Vector2(0, 0),
                                   new Vector2(
                                      this.GraphicsDeviceManager.GraphicsDevice.Viewport.Width,
                                      this.GraphicsDeviceManager.GraphicsDevice.Viewport.Height),
                                      fadeColor);
            }
        }

        /// <summary>
        /// Draws the pause material at the origin without flipping, or nothing when no material is
        /// assigned.
        /// </summary>
        private void DrawPauseScreen()
        {
            if (this.PauseScreenMaterial != null)
            {
                Vector2 destination = new Vector2(0, 0);
                DrawUtil.Bitmap(this.PauseScreenMaterial, destination, BitmapFlip.None);
            }
        }

        /// <summary>
        /// Brings the game up in order: engine setup, the console from settings, the HUD loaded and
        /// hidden, the GUI manager, the start level, the parallax camera, the play-screen canvas,
        /// the logging switches, the sound banks, and then the start of the first level.
        /// </summary>
        protected override void BeginRun()
        {
            base.BeginRun();
            Engine.Initialize();
            Engine.Settings.EnableAudio = true;

            // Only the exact string "true" enables echoing; the same exact match applies to the
            // disable flags below.
            _devConsole = new DevConsole(GameSettings.GetStringValue("LogFile"),
                GameSettings.GetStringValue("EchoLogToDebugger") == "true",
                GameSettings.GetStringValue("ExecFile"));
            string _startLevel = GameSettings.GetStringValue("StartLevel");

            this._hudLoader.LoadHUDScene(GameSettings.GetStringValue("HUDFilename"));
            Instance._hudLoader.HUDIsActive(false);

            this._guiScreenMgr = new GUIScreenMgr();
            this._guiScreenMgr.CurrentLevel = _startLevel;

            // The start level is loaded from a path built as inertiaData\levels\ plus the
            // StartLevel setting.
            this.SceneLoader.Load(@"inertiaData\levels\" + _startLevel);

            // The camera from the loaded scene becomes the parallax target, so the scene must be
            // loaded first.
            T2DSceneCamera cam = TorqueObjectDatabase.Instance.FindObject<T2DSceneCamera>("Camera");
            ParallaxManager.Instance.ParallaxTarget = cam;

            GUIStyle playStyle = new GUIStyle();
            GUISceneview guiScene = new GUISceneview();
            guiScene.Name = "PlayScreen";
            guiScene.Style = playStyle;
            GUICanvas.Instance.SetContentControl(guiScene);

            if (GameSettings.GetStringValue("DisableLog") == "true")
                {  _devConsole.IsLoggingEnabled = false;  }
            if(GameSettings.GetStringValue("DisableConsole") == "true")
                { _devConsole.IsConsoleEnabled = false; }

            DevConsole.Log("Initializing sounds");
            // Without an audio device no banks are registered and the music group stays null.
            if (Engine.SFXDevice != null)
            {
                SoundManager.Instance.RegisterSoundGroup("Music", @"inertiaData\sounds\music.xwb", @"inertiaData\sounds\music.xsb");
                SoundManager.Instance.RegisterSoundGroup("General", @"inertiaData\sounds\general.xwb", @"inertiaData\sounds\general.xsb");
                _soundEffectsCategory = Engine.SFXDevice.GetCategory("Default");
                _musicCategory = Engine.SFXDevice.GetCategory("Music");
                _musicSoundGroup = "Music";
            }
            else
            {
                DevConsole.Log("Warning: SFXDevice not initialized! Verify that torqueSettings.xml contains a valid reference to your AudioGlobalSettingsFile .xgs file");
            }

            // Update has added no time yet at this point, so GameStart is 0.
            _gameStart = Time;
            DevConsole.Log("BeginRun() finished. Starting game.");
            // Now that all the sceneobjects, etc are loaded, play the intro if there is one.
            this.BeginLevelEvent();
        }

        /// <summary>
        /// The three menu flags select which level list Update and Draw use, checked in the order
        /// normal, speed, reverse; UpdateMenus clears all three when a menu closes.
        /// </summary>
        public bool NormalMenu
        {
            get;
            set;
        }
        public bool SpeedMenu
        {
            get;
            set;
        }
        public bool ReverseMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Returns false without touching the pause state or the fade when no live player exists.
        /// Otherwise it toggles the pause on the release of Escape, or on a new press of Start when
        /// the current level name does not contain lowercase "screen", then sets the fade to match.
        /// </summary>
        private bool GamePaused()
        {
            if (Instance.GetPlayerActor(false) == null)
            {
                return false;
            }

            KeyboardState newState = Keyboard.GetState();
            GamePadState gpState = GamePad.GetState(GameStarter.CurrentPlayerIndex);

            // The gamepad is checked only while Escape is up. An unchanged PacketNumber means no
            // new input, so the previous gamepad state is updated only when the packet changes and
            // a press edge is still caught.
            if (newState.IsKeyDown(Keys.Escape) == false)
            {
                if (_oldState.IsKeyDown(Keys.Escape) == true)
                {
                    _bGamePaused = !_bGamePaused;
                }
                else if (gpState.IsConnected && gpState.PacketNumber != _previousGamePadState.PacketNumber)
                {
                    if ((gpState.Buttons.Start == ButtonState.Pressed) && (_previousGamePadState.Buttons.Start == ButtonState.Released))
                    {
                        if (!this.GUIScreenMgr.CurrentLevel.Contains("screen"))
                        {
                            _bGamePaused = !_bGamePaused;
                        }
                    }
                    _previousGamePadState = gpState;
                }
            }

            // Update saved state.
            _oldState = newState;
            // Pausing dims the scene to alpha 150 through ApplyFade, and unpausing clears it.
            if (_bGamePaused)
            {
                FadeAlpha = 150;
            }
            else
            {
                FadeAlpha = 0;
            }

            return _bGamePaused;
        }
        /// <summary>
        /// Writes all three level lists as UTF-8 XML to "inertia.sav" in the "Inertia" container,
        /// replacing any existing file. device must be set. An exception is logged and the save is skipped.
        /// </summary>
        public void Save()
        {
            try
            {
                using (StorageContainer container = device.OpenContainer("Inertia"))
                {
                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, "inertia.sav");

                    // Open the file, creating it if necessary.
                    using (FileStream stream = File.Create(filename))
                    {
                        // Convert the object to XML data and put it in the stream.
                        using (XmlTextWriter write = new XmlTextWriter(stream, Encoding.UTF8))
                        {
                            // XmlSerializer writes the public read/write fields and properties of
                            // each LevelData inside the nested list.
                            XmlSerializer serializer = new XmlSerializer(typeof(List<List<LevelData>>));
                            serializer.Serialize(write, this.allData);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DevConsole.Error("Saving failed: " + e.Message);
            }
        }

        /// <summary>
        /// Leaves the current lists untouched when the file does not exist or cannot be read. On
        /// success it replaces all three lists, which must come in normal, speed, reverse order.
        /// An exception is logged.
        /// </summary>
        public void GetSave()
        {
            try
            {
                // Open a storage container.
                using (StorageContainer container = device.OpenContainer("Inertia"))
                {
                    // Get the path of the save game.
                    string filename = Path.Combine(container.Path, "inertia.sav");
                    if (File.Exists(filename))
                    {
                        // Open the file.
                        using (FileStream stream = File.OpenRead(filename))
                        {
                            // Read the data from the file.

                            XmlSerializer serializer = new XmlSerializer(typeof(List<List<LevelData>>));
                            using (XmlTextReader reader = new XmlTextReader(stream))
                            {
                                // With no resolver, the reader does not fetch external resources
                                // such as DTDs referenced by the file.
                                reader.XmlResolver = null;
                                // The last list is read first, so a file with fewer lists throws
                                // before any list is replaced and allData keeps matching them.
                                List<List<LevelData>> data = serializer.Deserialize(reader) as List<List<LevelData>>;
                                // From here on, the live lists are the loaded ones and no longer
                                // share objects with the defaults.
                                reverseData = data[2];
                                speedData = data[1];
                                normalData = data[0];
                                // Save writes the lists that were just loaded.
                                allData = data;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DevConsole.Error("Loading the save failed: " + e.Message);
            }
        }

        /// <summary>
        /// The scene is drawn first, then the menu on top of it, then the loading banner, which
        /// clears the screen.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            // Non-short-circuit OR gives the same result here as ||.
            if (NormalMenu | SpeedMenu | ReverseMenu)
            {
                // Menu content is loaded on the first frame a menu is drawn.
                if (font1 == null)
                {
                    font1 = Instance.Content.Load<SpriteFont>(@"inertiaData\SpriteFont1");
                }
                if (font2 == null)
                {
                    font2 = Instance.Content.Load<SpriteFont>(@"inertiaData\SpriteFont2");
                }
                if (spriteBatch == null)
                {
                    spriteBatch = new SpriteBatch(Instance.GraphicsDevice);
                }
                if (panel == null)
                {
                    panel = Instance.Content.Load<Texture2D>(@"inertiaData\images\TileMidTerrainF");
                }

                if (NormalMenu)
                {
                    DrawMenus(normalData);
                }
                else if (SpeedMenu)
                {
                    DrawMenus(speedData);
                }
                else if (ReverseMenu)
                {
                    DrawMenus(reverseData);
                }

            }
            // Between scenes, "Loading..." is shown on black whenever the current or next scene
            // name contains "level" or "Level"; for example "bs_Level01" matches, while "menu" and
            // "introScreen" do not.
            if (GUIScreenMgr.Instance._bBetweenScenes && GUIScreenMgr.Instance.CurrentLevel != null)
            {
                if (GUIScreenMgr.Instance.CurrentLevel.Contains("level") || GUIScreenMgr.Instance.NextScene.Contains("level") ||
                    GUIScreenMgr.Instance.CurrentLevel.Contains("Level") || GUIScreenMgr.Instance.NextScene.Contains("Level"))
                {
                    if (spriteBatch == null)
                    {
                        spriteBatch = new SpriteBatch(GraphicsDevice);
                    }
                    if (font1 == null)
                    {
                        font1 = Content.Load<SpriteFont>(@"inertiaData\SpriteFont1");
                    }
                    GraphicsDevice.Clear(Color.Black);
                    spriteBatch.Begin();
                    spriteBatch.DrawString(font1, "Loading...", loadingPos, Color.White);
                    spriteBatch.End();
                }
            }
        }
        /// <summary>
        /// Pixel position of the loading text.
        /// </summary>
        private Vector2 loadingPos = new Vector2(128, 600);

        /// <summary>
        /// Draws a 180x500 panel at (400, 100) with one row per level, 40 pixels apart from y =
        /// 120. The selected row is yellow, available rows white and locked rows gray. "Back" sits
        /// one empty row below the last level, at 120 + 40 × 10 = 520 for nine levels, and a detail
        /// panel beside the selected row shows its time and data blocks.
        /// </summary>
        private void DrawMenus(List<LevelData> levelData)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(panel, new Rectangle(400, 100, 180, 500), Color.White);
            for (int i = 0; i < levelData.Count; i++)
            {
                if (selectedMenuIndex == i)
                {
                    spriteBatch.DrawString(font1, string.Format("Level {0}", i + 1),
                        new Vector2(420, 120 + 40 * i), Color.Yellow);
                }
                else
                {
                    LevelData data = levelData[i];
                    if (data.Available)
                    {
                        spriteBatch.DrawString(font1, string.Format("Level {0}", i + 1),
                            new Vector2(420, 120 + 40 * i), Color.White);
                    }
                    else
                    {
                        spriteBatch.DrawString(font1, string.Format("Level {0}", i + 1),
                            new Vector2(420, 120 + 40 * i), Color.Gray);
                    }
                }
            }
            if (selectedMenuIndex == levelData.Count)
            {
                spriteBatch.DrawString(font1, "Back", new Vector2(420, 120 + 40 * (levelData.Count + 1)), Color.Yellow);
            }
            else
            {
                spriteBatch.DrawString(font1, "Back", new Vector2(420, 120 + 40 * (levelData.Count + 1)), Color.White);
            }

            if (selectedMenuIndex < levelData.Count)
            {
                spriteBatch.Draw(panel, new Rectangle(600, 80 + 40 * selectedMenuIndex, 335, 120), Color.White);
                // A non-negative time is added as seconds to a default DateTime and shown as
                // minutes and seconds, so 75 shows "01:15"; hours are not shown, and a negative
                // time shows "N/A".
                spriteBatch.DrawString(font2, string.Format("Time:............{0}",
                    levelData[selectedMenuIndex].Time >= 0 ? new DateTime().AddSeconds(levelData[selectedMenuIndex].Time).ToString("mm:ss") : "N/A"),
                    new Vector2(620, 100 + 40 * selectedMenuIndex), Color.White);
                // A negative block count, such as the speed-mode default of -1, shows "N/A".
                spriteBatch.DrawString(font2, string.Format("Data Blocks:...{0}",
                    levelData[selectedMenuIndex].DataBlocks < 0 ? "N/A" : levelData[selectedMenuIndex].DataBlocks.ToString()),
                    new Vector2(620, 150 + 40 * selectedMenuIndex), Color.White);
            }
            spriteBatch.End();
        }
        /// <summary>
        /// Set when the menu is left through "Back"; Update clears it and restores the input maps
        /// once A is released.
        /// </summary>
        public bool DisableMenuInput
        {
            get;
            set;
        }

        /// <summary>
        /// The menu's own previous input states, updated only while a menu is open, so the first
        /// frame after a menu opens compares against the state from the last time a menu was open.
        /// </summary>
        private GamePadState previousGamePadState, currentGamePadState;
        private KeyboardState previousKeyboardState, currentKeyboardState;

        /// <summary>
        /// Moves the selection on press edges, skipping locked levels, and acts on confirm or
        /// cancel; the selection always ends between 0 and Count.
        /// </summary>
        private void UpdateMenus(List<LevelData> levelData)
        {
            currentGamePadState = GamePad.GetState(GameStarter.CurrentPlayerIndex);
            currentKeyboardState = Keyboard.GetState();

            // A move down is a D-pad press, the stick crossing -0.2 downward, or a new Down key;
            // && binds tighter than ||, so each pair is one edge test.
            if ((previousGamePadState.DPad.Down == ButtonState.Released &&
                currentGamePadState.DPad.Down == ButtonState.Pressed) ||
                previousGamePadState.ThumbSticks.Left.Y > -0.2f &&
                currentGamePadState.ThumbSticks.Left.Y <= -0.2f ||
                previousKeyboardState.IsKeyUp(Keys.Down) &&
                currentKeyboardState.IsKeyDown(Keys.Down))
            {
                // With nine levels and only the first unlocked, index 0 moves to 1, skips 1 to 8,
                // and stops at 9, the "Back" row; another press gives 10, which wraps to 0.
                selectedMenuIndex++;
                while (selectedMenuIndex < levelData.Count && 
                    levelData[selectedMenuIndex].Available == false)
                {
                    selectedMenuIndex++;
                }
                if (selectedMenuIndex > levelData.Count)
                {
                    selectedMenuIndex = 0;
                }
            }
            if ((previousGamePadState.DPad.Up == ButtonState.Released &&
                currentGamePadState.DPad.Up == ButtonState.Pressed) ||
                previousGamePadState.ThumbSticks.Left.Y < 0.2f &&
                currentGamePadState.ThumbSticks.Left.Y >= 0.2f ||
                previousKeyboardState.IsKeyUp(Keys.Up) &&
                currentKeyboardState.IsKeyDown(Keys.Up))
            {
                // From 0 the index drops to -1, the loop stops, and it wraps to "Back"; from
                // "Back" with nine levels it walks down past the locked rows to 0.
                selectedMenuIndex--;
                while (selectedMenuIndex >= 0 && 
                    selectedMenuIndex < levelData.Count && 
                    levelData[selectedMenuIndex].Available == false)
                {
                    selectedMenuIndex--;
                }
                if (selectedMenuIndex < 0)
                {
                    selectedMenuIndex = levelData.Count;
                }
            }
            // Confirm is a new press of A, Start, Enter or Space.
            if (previousGamePadState.Buttons.A == ButtonState.Released &&
                currentGamePadState.Buttons.A == ButtonState.Pressed ||
                previousGamePadState.Buttons.Start == ButtonState.Released &&
                currentGamePadState.Buttons.Start == ButtonState.Pressed ||
                previousKeyboardState.IsKeyUp(Keys.Enter) &&
                currentKeyboardState.IsKeyDown(Keys.Enter) ||
                previousKeyboardState.IsKeyUp(Keys.Space) &&
                currentKeyboardState.IsKeyDown(Keys.Space))
            {
                // Choosing a level starts the scene change; SpeedMode becomes true only when the
                // level was chosen from the speed menu, and every menu closes.
                if (selectedMenuIndex < levelData.Count)
                {
                    GUIScreenMgr.Instance.NextScene = levelData[selectedMenuIndex].LevelName;
                    GUIScreenMgr.Instance.EndFade();
                    SpeedMode = SpeedMenu;
                    NormalMenu = false;
                    SpeedMenu = false;
                    ReverseMenu = false;
                    selectedMenuIndex = 0;
                }
                else
                {
                    // Choosing "Back" closes the menus, disables menu input and pops both GUI
                    // input maps; Update pushes them back after A is released.
                    NormalMenu = false;
                    SpeedMenu = false;
                    ReverseMenu = false;
                    selectedMenuIndex = 0;
                    DisableMenuInput = true;
                    InputManager.Instance.PopInputMap(GUIScreenMgr.Instance.GuiScreenMgrInputMap);       // make the WASD and Arrow Keys work
                    InputManager.Instance.PopInputMap(GUIScreenMgr.Instance.GuiScreenBtnInputMap);
                }
            }
            // Cancel with B, Back or Escape closes the menus without popping input maps or
            // disabling menu input.
            if (previousGamePadState.Buttons.B == ButtonState.Released &&
                currentGamePadState.Buttons.B == ButtonState.Pressed ||
                previousGamePadState.Buttons.Back == ButtonState.Released &&
                currentGamePadState.Buttons.Back == ButtonState.Pressed ||
                previousKeyboardState.IsKeyUp(Keys.Escape) &&
                currentKeyboardState.IsKeyDown(Keys.Escape))
            {
                NormalMenu = false;
                SpeedMenu = false;
                ReverseMenu = false;
                selectedMenuIndex = 0;
            }
            previousGamePadState = currentGamePadState;
            previousKeyboardState = currentKeyboardState;
        }
    }
}
