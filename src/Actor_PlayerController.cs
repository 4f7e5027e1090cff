using System;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.PlatformerFramework;
using Microsoft.Xna.Framework.Input;

namespace PlatformerStarter
{
    /// <summary>
    /// The player's controller: it reads the controlling pad and the keyboard through its own
    /// input map and drives the actors it possesses. It registers itself when it is made, so
    /// the name "controller" set right after finds it, and it ticks with the move its map fills.
    ///
    /// Button slots of the move are the ones Actor_ControlConfigComponent.GetMoveMapInfo gives:
    /// 0 Jump, 1 Crouch, 2 Shoot, 3 Melee, 4 SwapPlayer, 5 Grab, 6 ReverseGravity, 7 Boost.
    /// Stick 0 moves (up is negative Y).
    ///
    /// Default keyboard controls: Left/A, Right/D move, Up/W, Down/S move up and down (climb;
    /// Down with Jump drops through a platform), Space jump, LeftControl crouch, J shoot,
    /// K melee, Tab swap actor, E grab/drop, G gravity, LeftShift boost.
    /// Default pad controls: left stick and DPad move, A jump, X shoot, B melee, Y swap actor,
    /// right shoulder grab/drop, left shoulder gravity, left trigger crouch, right trigger boost.
    /// A level's Actor_ControlConfigComponent adds its own mappings and may turn either set of
    /// defaults off.
    /// </summary>
    public class Actor_PlayerController : ActorController, ITickObject
    {
        #region Private, protected, internal fields

        // stick values closer to zero than this count as no input (pad sticks rest near zero)
        private const float _deadZone = 0.25f;

        private InputMap _inputMap = new InputMap();
        private MoveManager _moveManager = new MoveManager();
        private bool[] _wasPushed = new bool[Move.MaxButtons];

        private static readonly Keys[] _defaultKeys =
        {
            Keys.Left, Keys.A, Keys.Right, Keys.D, Keys.Up, Keys.W, Keys.Down, Keys.S,
            Keys.Space, Keys.LeftControl, Keys.J, Keys.K, Keys.Tab, Keys.E, Keys.G, Keys.LeftShift
        };

        private static readonly Actor_ControlConfigComponent.WindowsControlBehaviors[] _defaultKeyBehaviors =
        {
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveLeft,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveLeft,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveRight,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveRight,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveUp,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveUp,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveDown,
            Actor_ControlConfigComponent.WindowsControlBehaviors.MoveDown,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Jump,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Crouch,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Shoot,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Melee,
            Actor_ControlConfigComponent.WindowsControlBehaviors.SwapPlayer,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Grab,
            Actor_ControlConfigComponent.WindowsControlBehaviors.ReverseGravity,
            Actor_ControlConfigComponent.WindowsControlBehaviors.Boost
        };

        private static readonly Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons[] _defaultButtons =
        {
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.LeftThumb_Left,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.LeftThumb_Right,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.LeftThumb_Up,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.LeftThumb_Down,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.DPad_Left,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.DPad_Right,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.DPad_Up,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.DPad_Down,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Button_A,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Trigger_Left,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Button_X,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Button_B,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Button_Y,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Shoulder_Right,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Shoulder_Left,
            Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons.Trigger_Right
        };

        private static readonly Actor_ControlConfigComponent.XboxControlBehaviors[] _defaultButtonBehaviors =
        {
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveLeft,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveRight,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveUp,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveDown,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveLeft,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveRight,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveUp,
            Actor_ControlConfigComponent.XboxControlBehaviors.MoveDown,
            Actor_ControlConfigComponent.XboxControlBehaviors.Jump,
            Actor_ControlConfigComponent.XboxControlBehaviors.Crouch,
            Actor_ControlConfigComponent.XboxControlBehaviors.Shoot,
            Actor_ControlConfigComponent.XboxControlBehaviors.Melee,
            Actor_ControlConfigComponent.XboxControlBehaviors.SwapPlayer,
            Actor_ControlConfigComponent.XboxControlBehaviors.Grab,
            Actor_ControlConfigComponent.XboxControlBehaviors.ReverseGravity,
            Actor_ControlConfigComponent.XboxControlBehaviors.Boost
        };

        #endregion

        #region Constructors

        /// <summary>
        /// Registers the controller, ticks it with the move of its own input map and sets up the
        /// default controls.
        /// </summary>
        public Actor_PlayerController()
        {
            _inputMap.MoveManager = _moveManager;
            Components.AddComponent(new InputMapOwner(_inputMap));
            TorqueObjectDatabase.Instance.Register(this);
            ProcessList.Instance.AddTickCallback(this, this);
            ProcessList.Instance.SetMoveManager(this, _moveManager);
            SetupInputMap(null);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Binds the controls: the config's pad and keyboard mappings (none without a config),
        /// then the default ones unless the config turns them off. The map goes on the input
        /// manager's stack.
        /// </summary>
        public void SetupInputMap(Actor_ControlConfigComponent config)
        {
            int gamepad = InputManager.Instance.FindDevice(GameStarter.Gamepad);
            int keyboard = InputManager.Instance.FindDevice("keyboard");
            Actor_ControlConfigComponent info = config ?? new Actor_ControlConfigComponent();
            MoveMapTypes type;
            int index;

            _inputMap.UnbindAll();

            if (config != null)
            {
                foreach (Actor_ControlConfigComponent.XboxControlMapping mapping in config.XboxControls)
                {
                    info.GetMoveMapInfo(mapping.ControlBehavior, out type, out index);
                    if (index != -1)
                        _inputMap.BindMove(gamepad, (uint)mapping.GamePadObject, type, index);
                }

                foreach (Actor_ControlConfigComponent.WindowsControlMapping mapping in config.PCControls)
                {
                    info.GetMoveMapInfo(mapping.ControlEvent, out type, out index);
                    if (index != -1)
                        _inputMap.BindMove(keyboard, (uint)mapping.Key, type, index);
                }
            }

            if (config == null || !config.DisableDefaultXBoxControls)
            {
                for (int i = 0; i < _defaultButtons.Length; i++)
                {
                    info.GetMoveMapInfo(_defaultButtonBehaviors[i], out type, out index);
                    _inputMap.BindMove(gamepad, (uint)_defaultButtons[i], type, index);
                }
            }

            if (config == null || !config.DisableDefaultPCControls)
            {
                for (int i = 0; i < _defaultKeys.Length; i++)
                {
                    info.GetMoveMapInfo(_defaultKeyBehaviors[i], out type, out index);
                    _inputMap.BindMove(keyboard, (uint)_defaultKeys[i], type, index);
                }
            }

            InputManager.Instance.PopInputMap(_inputMap);
            InputManager.Instance.PushInputMap(_inputMap);
        }

        /// <summary>
        /// Turns the move into the possessed actors' actions: the stick moves them, buttons act
        /// on press, crouch and boost follow the button while it is held.
        /// </summary>
        public void ProcessTick(Move move, float dt)
        {
            if (move == null)
                return;

            float x = move.Sticks[0].X;
            float y = move.Sticks[0].Y;

            foreach (MoveComponent mover in _movers.ToArray())
            {
                if (x < -_deadZone)
                    mover.MoveLeft();
                else if (x > _deadZone)
                    mover.MoveRight();
                else
                    mover.HorizontalStop();

                if (y < -_deadZone)
                    mover.MoveUp();
                else if (y > _deadZone)
                    mover.MoveDown();
                else
                    mover.VerticalStop();

                ActorComponent actor = mover as ActorComponent;
                if (actor != null && _pressed(move, 0))
                {
                    if (y > _deadZone)
                        actor.JumpDown();
                    else
                        actor.Jump();
                }

                Actor_WorldComponent world = mover as Actor_WorldComponent;
                if (world == null)
                    continue;

                world.Crouch(move.Buttons[1].Pushed);

                if (_pressed(move, 2))
                    world.Shoot();

                if (_pressed(move, 3))
                    world.MeleeAttack();

                if (_pressed(move, 4))
                    world.SwapActors();

                // grab what the actor touches, else drop what it holds (as Ability_GrabComponent does)
                if (_pressed(move, 5))
                {
                    if (world.GrabCollide)
                        world.Grab();
                    else
                        world.Drop();
                    world.GrabCollide = false;
                }

                // each of these acts only when the actor has its ability
                if (_pressed(move, 6))
                {
                    world.ReverseGravity(false);
                    if (world.Inertia)
                        world.EngageGravity();
                    else
                        world.DisengageGravity();
                }

                world.ApplyBoost(move.Buttons[7].Pushed);
            }

            for (int i = 0; i < Move.MaxButtons; i++)
                _wasPushed[i] = move.Buttons[i].Pushed;
        }

        public void InterpolateTick(float k)
        {
        }

        #endregion

        #region Private, protected, internal methods

        private bool _pressed(Move move, int button)
        {
            return move.Buttons[button].Pushed && !_wasPushed[button];
        }

        #endregion

        #region Private classes

        /// <summary>
        /// Takes the controller's input map off the input manager's stack when the controller
        /// is unregistered.
        /// </summary>
        private class InputMapOwner : TorqueComponent
        {
            private InputMap _inputMap;

            public InputMapOwner(InputMap inputMap)
            {
                _inputMap = inputMap;
            }

            protected override void _OnUnregister()
            {
                InputManager.Instance.PopInputMap(_inputMap);
                base._OnUnregister();
            }
        }

        #endregion
    }
}
