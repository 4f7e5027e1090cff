// Stand-in for the Torque X engine's simulation (GarageGames.Torque.Sim): the process list that
// ticks objects, moves, and input devices and maps read from MonoGame's keyboard and pads.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GarageGames.Torque.Core;

namespace GarageGames.Torque.Sim
{
    /// <summary>An object ticked by the process list.</summary>
    public interface ITickObject
    {
        void ProcessTick(Move move, float dt);
        void InterpolateTick(float k);
    }

    /// <summary>How a binding fills a move.</summary>
    public enum MoveMapTypes
    {
        MM_Button,
        MM_XAxis,
        MM_YAxis,
        MM_XAxisNeg,
        MM_XAxisPos,
        MM_YAxisNeg,
        MM_YAxisPos,
    }

    /// <summary>The input a tick receives: stick values and buttons.</summary>
    public class Move
    {
        public const int MaxSticks = 4;
        public const int MaxButtons = 16;

        public struct MoveStick
        {
            public float X;
            public float Y;
        }

        public struct MoveButton
        {
            public bool Pushed;
        }

        public MoveStick[] Sticks = new MoveStick[MaxSticks];
        public MoveButton[] Buttons = new MoveButton[MaxButtons];
    }

    /// <summary>Holds the move each bound input map fills, for the owner it is set for.</summary>
    public class MoveManager
    {
        private Move _move = new Move();

        public Move Move { get { return _move; } }
    }

    /// <summary>
    /// Ticks every callback once a frame: ProcessTick with the owner's move (or null), then
    /// InterpolateTick.
    /// </summary>
    public class ProcessList
    {
        private class Callback
        {
            public TorqueObject Owner;
            public ITickObject Tick;
        }

        private static ProcessList _instance = new ProcessList();
        private List<Callback> _callbacks = new List<Callback>();
        private Dictionary<TorqueObject, MoveManager> _moveManagers = new Dictionary<TorqueObject, MoveManager>();

        public static ProcessList Instance { get { return _instance; } }

        public void AddTickCallback(TorqueObject owner, ITickObject tickObject)
        {
            foreach (Callback c in _callbacks)
            {
                if (c.Owner == owner && c.Tick == tickObject)
                {
                    return;
                }
            }
            _callbacks.Add(new Callback { Owner = owner, Tick = tickObject });
        }

        public void RemoveObject(TorqueObject owner)
        {
            _callbacks.RemoveAll(c => c.Owner == owner);
            _moveManagers.Remove(owner);
        }

        public void SetMoveManager(TorqueObject owner, MoveManager moveManager)
        {
            _moveManagers[owner] = moveManager;
        }

        public void Tick(float dt)
        {
            Callback[] callbacks = _callbacks.ToArray();
            foreach (Callback c in callbacks)
            {
                if (!_callbacks.Contains(c))
                {
                    continue;
                }
                MoveManager mm;
                Move move = c.Owner != null && _moveManagers.TryGetValue(c.Owner, out mm) ? mm.Move : null;
                c.Tick.ProcessTick(move, dt);
            }
            foreach (Callback c in callbacks)
            {
                if (_callbacks.Contains(c))
                {
                    c.Tick.InterpolateTick(1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Binds keys and pad buttons to delegates and moves. A key's object id is (int)Keys; a pad
    /// object id is one of the pad button bits.
    /// </summary>
    public class InputMap
    {
        public delegate void MakeDelegate();
        public delegate void BreakDelegate();

        private class Binding
        {
            public int Device;
            public uint ObjectId;
            public MakeDelegate Make;
            public BreakDelegate Break;
            public MoveMapTypes MoveType;
            public int MoveIndex = -1;
            public bool Down;
            public bool Held;
        }

        private List<Binding> _bindings = new List<Binding>();
        private MoveManager _moveManager;

        public MoveManager MoveManager { get { return _moveManager; } set { _moveManager = value; } }

        public void BindCommand(int device, uint objectId, MakeDelegate makeDelegate, BreakDelegate breakDelegate)
        {
            _bindings.Add(new Binding { Device = device, ObjectId = objectId, Make = makeDelegate, Break = breakDelegate });
        }

        public void BindMove(int device, uint objectId, MoveMapTypes type, int index)
        {
            _bindings.Add(new Binding { Device = device, ObjectId = objectId, MoveType = type, MoveIndex = index });
        }

        public void UnbindAll()
        {
            _bindings.Clear();
        }

        /// <summary>
        /// A key or button already down when the map is pushed is left alone until it is released:
        /// the map acts on presses made while it is on the stack.
        /// </summary>
        internal void _Hold(InputManager input)
        {
            foreach (Binding b in _bindings)
            {
                b.Held = input.GetValue(b.Device, b.ObjectId) != 0;
                b.Down = false;
            }
        }

        /// <summary>
        /// Acts on the keys and buttons no map above it took (taken), then adds its own to taken.
        /// </summary>
        internal void Process(InputManager input, HashSet<ulong> taken)
        {
            HashSet<ulong> mine = new HashSet<ulong>();
            Move move = _moveManager != null ? _moveManager.Move : null;
            if (move != null)
            {
                foreach (Binding b in _bindings)
                {
                    if (b.MoveIndex >= 0)
                    {
                        if (b.MoveType == MoveMapTypes.MM_Button)
                        {
                            move.Buttons[b.MoveIndex].Pushed = false;
                        }
                        else if (b.MoveType == MoveMapTypes.MM_XAxis || b.MoveType == MoveMapTypes.MM_XAxisNeg || b.MoveType == MoveMapTypes.MM_XAxisPos)
                        {
                            move.Sticks[b.MoveIndex].X = 0;
                        }
                        else
                        {
                            move.Sticks[b.MoveIndex].Y = 0;
                        }
                    }
                }
            }
            foreach (Binding b in _bindings.ToArray())
            {
                ulong key = ((ulong)(uint)b.Device << 32) | b.ObjectId;
                mine.Add(key);
                if (taken.Contains(key))
                {
                    continue;
                }
                float value = input.GetValue(b.Device, b.ObjectId);
                bool down = value != 0;
                if (b.Held)
                {
                    b.Held = down;
                    continue;
                }
                if (b.MoveIndex >= 0 && move != null)
                {
                    switch (b.MoveType)
                    {
                        case MoveMapTypes.MM_Button: move.Buttons[b.MoveIndex].Pushed |= down; break;
                        case MoveMapTypes.MM_XAxis: if (down) move.Sticks[b.MoveIndex].X = input.GetAxis(b.Device, b.ObjectId, true); break;
                        case MoveMapTypes.MM_YAxis: if (down) move.Sticks[b.MoveIndex].Y = input.GetAxis(b.Device, b.ObjectId, false); break;
                        case MoveMapTypes.MM_XAxisNeg: if (down) move.Sticks[b.MoveIndex].X = -Math.Abs(value); break;
                        case MoveMapTypes.MM_XAxisPos: if (down) move.Sticks[b.MoveIndex].X = Math.Abs(value); break;
                        case MoveMapTypes.MM_YAxisNeg: if (down) move.Sticks[b.MoveIndex].Y = -Math.Abs(value); break;
                        case MoveMapTypes.MM_YAxisPos: if (down) move.Sticks[b.MoveIndex].Y = Math.Abs(value); break;
                    }
                }
                if (down && !b.Down && b.Make != null)
                {
                    b.Make();
                }
                else if (!down && b.Down && b.Break != null)
                {
                    b.Break();
                }
                b.Down = down;
            }
            taken.UnionWith(mine);
        }
    }

    /// <summary>
    /// Devices "keyboard" ("keyboard0") and "gamepad0".."gamepad3", read from MonoGame each frame;
    /// only the input maps on the stack act, and a key goes to the topmost map that binds it.
    /// </summary>
    public class InputManager
    {
        private static InputManager _instance = new InputManager();
        private List<InputMap> _stack = new List<InputMap>();
        private KeyboardState _keyboard;
        private GamePadState[] _pads = new GamePadState[4];

        public static InputManager Instance { get { return _instance; } }

        /// <summary>The device number of that name, or -1.</summary>
        public int FindDevice(string name)
        {
            switch (name)
            {
                case "keyboard":
                case "keyboard0": return 0;
                case "gamepad0": return 1;
                case "gamepad1": return 2;
                case "gamepad2": return 3;
                case "gamepad3": return 4;
            }
            return -1;
        }

        public void PushInputMap(InputMap map)
        {
            _stack.Add(map);
            _Read();
            map._Hold(this);
        }

        public void PopInputMap(InputMap map)
        {
            _stack.Remove(map);
        }

        public void Pump()
        {
            _Read();
            // A key or button goes to the topmost map that binds it; the maps below do not see it.
            InputMap[] stack = _stack.ToArray();
            HashSet<ulong> taken = new HashSet<ulong>();
            for (int i = stack.Length - 1; i >= 0; i--)
            {
                stack[i].Process(this, taken);
            }
        }

        private void _Read()
        {
            _keyboard = Keyboard.GetState();
            for (int i = 0; i < 4; i++)
            {
                _pads[i] = GamePad.GetState((PlayerIndex)i);
            }
        }

        /// <summary>
        /// 1 for a key or button that is down, else 0; a stick direction gives how far the stick
        /// leans that way. Pad ids: DPad 0x1-0x8, Start 0x10, Back 0x20, stick clicks 0x40/0x80,
        /// shoulders 0x100/0x200, A B X Y 0x400-0x2000, left stick up/down/left/right
        /// 0x10000-0x80000, right stick 0x400000-0x2000000, triggers 0x4000000/0x8000000.
        /// </summary>
        internal float GetValue(int device, uint objectId)
        {
            if (device == 0)
            {
                return _keyboard.IsKeyDown((Keys)objectId) ? 1 : 0;
            }
            if (device < 1 || device > 4)
            {
                return 0;
            }
            GamePadState pad = _pads[device - 1];
            Vector2 left = pad.ThumbSticks.Left;
            Vector2 right = pad.ThumbSticks.Right;
            switch (objectId)
            {
                case 0x1: return pad.DPad.Up == ButtonState.Pressed ? 1 : 0;
                case 0x2: return pad.DPad.Down == ButtonState.Pressed ? 1 : 0;
                case 0x4: return pad.DPad.Left == ButtonState.Pressed ? 1 : 0;
                case 0x8: return pad.DPad.Right == ButtonState.Pressed ? 1 : 0;
                case 0x10: return pad.Buttons.Start == ButtonState.Pressed ? 1 : 0;
                case 0x20: return pad.Buttons.Back == ButtonState.Pressed ? 1 : 0;
                case 0x40: return pad.Buttons.LeftStick == ButtonState.Pressed ? 1 : 0;
                case 0x80: return pad.Buttons.RightStick == ButtonState.Pressed ? 1 : 0;
                case 0x100: return pad.Buttons.LeftShoulder == ButtonState.Pressed ? 1 : 0;
                case 0x200: return pad.Buttons.RightShoulder == ButtonState.Pressed ? 1 : 0;
                case 0x400: return pad.Buttons.A == ButtonState.Pressed ? 1 : 0;
                case 0x800: return pad.Buttons.B == ButtonState.Pressed ? 1 : 0;
                case 0x1000: return pad.Buttons.X == ButtonState.Pressed ? 1 : 0;
                case 0x2000: return pad.Buttons.Y == ButtonState.Pressed ? 1 : 0;
                case 0x10000: return Math.Max(0, left.Y);
                case 0x20000: return Math.Max(0, -left.Y);
                case 0x40000: return Math.Max(0, -left.X);
                case 0x80000: return Math.Max(0, left.X);
                case 0x400000: return Math.Max(0, right.Y);
                case 0x800000: return Math.Max(0, -right.Y);
                case 0x1000000: return Math.Max(0, -right.X);
                case 0x2000000: return Math.Max(0, right.X);
                case 0x4000000: return pad.Triggers.Left;
                case 0x8000000: return pad.Triggers.Right;
            }
            return 0;
        }

        /// <summary>The signed axis of the stick a stick id belongs to; up is negative Y.</summary>
        internal float GetAxis(int device, uint objectId, bool xAxis)
        {
            if (device < 1 || device > 4)
            {
                return 0;
            }
            Vector2 stick = objectId >= 0x400000 ? _pads[device - 1].ThumbSticks.Right : _pads[device - 1].ThumbSticks.Left;
            return xAxis ? stick.X : -stick.Y;
        }
    }
}
