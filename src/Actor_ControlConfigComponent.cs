/*
 * Holds the input configuration for an actor. Two lists pair gamepad buttons or keyboard keys with
 * a behavior, and the GetMoveMapInfo overloads turn a behavior into the move-map slot it drives,
 * either an axis type or a button index. When the component registers, it looks up the object
 * named "controller" and passes itself to that player controller's SetupInputMap. The lists and
 * the two opt-out flags are exposed to the XML schema. CopyTo hands the same list instances on to
 * a clone.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GarageGames.Torque.GameUtil;
using GarageGames.Torque.Core;
using GarageGames.Torque.Sim;
using GarageGames.Torque.T2D;
using PlatformerStarter;

namespace PlatformerStarter
{
    /// <summary>
    /// A component that provides data to the player controller that determines how controls
    /// on the gamepad and/or keyboard should be interpreted.
    /// 
    /// The state machine need not watch for key or button events - it'll receive the moves as usual.
    /// </summary>
    [TorqueXmlSchemaType]
    public class Actor_ControlConfigComponent : TorqueComponent
    {
        /// <summary>
        /// This enum lists the available events for which controls can be defined.
        /// </summary>
        public enum XboxControlBehaviors
        {
            /// <summary>
            /// This enum has MoveHorizontal and MoveVertical, which WindowsControlBehaviors lacks,
            /// so the same name has a different number in the two enums (MoveLeft is 3 here and 1
            /// there). Convert between them by name, never by casting.
            /// </summary>
            None = 0,
            MoveHorizontal,
            MoveVertical,
            MoveLeft,
            MoveRight,
            MoveUp,
            MoveDown,
            Jump,
            Crouch,
            Grab,
            Shoot,
            Melee,
            SwapPlayer,
            ReverseGravity,
            Boost
        }

        /// <summary>
        /// This enum lists the available events for which controls can be defined.
        /// </summary>
        public enum WindowsControlBehaviors
        {
            /// <summary>
            /// Only the one-way directions are offered, because a key is either down or up and
            /// cannot supply a whole axis.
            /// </summary>
            None = 0,
            MoveLeft,
            MoveRight,
            MoveUp,
            MoveDown,
            Jump,
            Crouch,
            Grab,
            Shoot,
            Melee,
            SwapPlayer,
            ReverseGravity,
            Boost
        }

        /// <summary>
        /// This class  is used to define relationships between game pad events and behaviors.
        /// </summary>
        public class XboxControlMapping
        {
            /// <summary>
            /// Every nonzero member has exactly one bit set, and no two members share a bit.
            /// Several buttons can therefore be joined in one value with bitwise OR and tested with
            /// AND. None (0) matches no button, and without a [Flags] attribute ToString prints a
            /// joined value as a number.
            /// </summary>
            public enum _XBoxControllerButtons
            {
                None            =  0,
                Button_A        = 0x400,    // 0000 0000 0000 0000 0000 0100 0000 0000      1024
                Button_B        = 0x800,    // 0000 0000 0000 0000 0000 1000 0000 0000      2048
                Button_X        = 0x1000,   // 0000 0000 0000 0000 0001 0000 0000 0000      4096
                Button_Y        = 0x2000,   // 0000 0000 0000 0000 0010 0000 0000 0000      8192
                DPad_Left       = 0x4,      // 0000 0000 0000 0000 0000 0000 0000 0100         4
                DPad_Right      = 0x8,      // 0000 0000 0000 0000 0000 0000 0000 1000         8
                DPad_Up         = 0x1,      // 0000 0000 0000 0000 0000 0000 0000 0001         1
                DPad_Down       = 0x2,      // 0000 0000 0000 0000 0000 0000 0000 0010         2
                Trigger_Left    = 0x4000000,// 0000 0100 0000 0000 0000 0000 0000 0000  67108864
                Trigger_Right   = 0x8000000,// 0000 1000 0000 0000 0000 0000 0000 0000 134217728
                Shoulder_Left   = 0x100,    // 0000 0000 0000 0000 0000 0001 0000 0000       256
                Shoulder_Right  = 0x200,    // 0000 0000 0000 0000 0000 0010 0000 0000       512
                LeftThumb_Left  = 0x40000,  // 0000 0000 0000 0100 0000 0000 0000 0000    262144
                LeftThumb_Right = 0x80000,  // 0000 0000 0000 1000 0000 0000 0000 0000    524288
                LeftThumb_Up    = 0x10000,  // 0000 0000 0000 0001 0000 0000 0000 0000     65536
                LeftThumb_Down  = 0x20000,  // 0000 0000 0000 0010 0000 0000 0000 0000    131072
                LeftThumb_Click = 0x40,     // 0000 0000 0000 0000 0000 0000 0100 0000        64
                RightThumb_Left = 0x1000000,// 0000 0001 0000 0000 0000 0000 0000 0000  16777216
                RightThumb_Right= 0x2000000,// 0000 0010 0000 0000 0000 0000 0000 0000  33554432
                RightThumb_Up   = 0x400000, // 0000 0000 0100 0000 0000 0000 0000 0000   4194304
                RightThumb_Down = 0x800000, // 0000 0000 1000 0000 0000 0000 0000 0000   8388608
                RightThumb_Click= 0x80      // 0000 0000 0000 0000 0000 0000 1000 0000       128
            }

            private _XBoxControllerButtons gamePadObject;
            public _XBoxControllerButtons GamePadObject
            {
                get { return gamePadObject; }
                set { gamePadObject = value; }
            }
            
            /// <summary>
            /// This behavior is the one the input triggers; GetMoveMapInfo turns it into a move-map
            /// type and index.
            /// </summary>
            private XboxControlBehaviors controlBehavior;
            public XboxControlBehaviors ControlBehavior
            {
                get { return controlBehavior; }
                set { controlBehavior = value; }
            }

            /// <summary>
            /// CallEvent carries a name string with the mapping. GetMoveMapInfo works from the
            /// behavior alone, not from this string.
            /// </summary>
            private string _controlEventToCall;
            public string CallEvent
            {
                get { return _controlEventToCall; }
                set { _controlEventToCall = value; }
            }

        }

        /// <summary>
        /// This class  is used to define relationships between windows input events and behaviors.
        /// </summary>
        public class WindowsControlMapping
        {
            private Keys key;
            public Keys Key
            {
                get { return key; }
                set { key = value; }
            }

            private WindowsControlBehaviors controlBehavior;
            /// <summary>
            /// The public name here is ControlEvent, not ControlBehavior as on XboxControlMapping.
            /// Code or XML that sets the behavior must use the name that belongs to each class.
            /// </summary>
            public WindowsControlBehaviors ControlEvent
            {
                get { return controlBehavior; }
                set { controlBehavior = value; }
            }

            private string _controlEventToCall;
            public string CallEvent
            {
                get { return _controlEventToCall; }
                set { _controlEventToCall = value; }
            }

        }


        /// <summary>
        /// Both fields start false, which matches the DefaultValue declared on their schema
        /// properties.
        /// </summary>
        protected bool _disableXBoxDefaults = false;
        protected bool _disablePCDefaults = false;

        [TorqueXmlSchemaType(DefaultValue = "false")]
        public bool DisableDefaultXBoxControls
        {
            get { return _disableXBoxDefaults; }
            set { _disableXBoxDefaults = value; }
        }

        [TorqueXmlSchemaType(DefaultValue = "false")]
        public bool DisableDefaultPCControls
        {
            get { return _disablePCDefaults; }
            set { _disablePCDefaults = value; }
        }

        /// <summary>
        /// Both lists start empty rather than null, so a component with no mappings still returns a
        /// usable empty list until a setter replaces it.
        /// </summary>
        private System.Collections.Generic.List<XboxControlMapping> _mapControlsXbox = new System.Collections.Generic.List<XboxControlMapping>();
        private System.Collections.Generic.List<WindowsControlMapping> _mapControlsWin = new System.Collections.Generic.List<WindowsControlMapping>();


        /// <summary>
        /// Maps a gamepad behavior to where its input lands in the move. Directional behaviors pick
        /// an MM_ axis type, and action behaviors become MM_Button with a button number.
        /// </summary>
        public void GetMoveMapInfo(XboxControlBehaviors controlEvent, out MoveMapTypes type, out int index)
        {
            // Any value the switch does not list keeps these defaults. An out-of-range behavior
            // therefore reads as button 0, the same slot as Jump, and the axis cases leave index
            // at 0.
            type = MoveMapTypes.MM_Button;
            index = 0;

            switch (controlEvent)
            {
                case XboxControlBehaviors.None:
                    type = MoveMapTypes.MM_Button;
                    // The -1 marks None as having no button at all, so callers can tell it apart
                    // from Jump, which is button 0.
                    index = -1;
                    break;
                case XboxControlBehaviors.MoveHorizontal:
                    type = MoveMapTypes.MM_XAxis;
                    break;
                case XboxControlBehaviors.MoveVertical:
                    type = MoveMapTypes.MM_YAxis;
                    break;
                case XboxControlBehaviors.MoveLeft:
                    type = MoveMapTypes.MM_XAxisNeg;
                    break;
                case XboxControlBehaviors.MoveRight:
                    type = MoveMapTypes.MM_XAxisPos;
                    break;
                case XboxControlBehaviors.MoveUp:
                    type = MoveMapTypes.MM_YAxisNeg;
                    break;
                case XboxControlBehaviors.MoveDown:
                    type = MoveMapTypes.MM_YAxisPos;
                    break;
                // Button numbers follow a fixed order that is not the enum order: Jump 0, Crouch
                // 1, Shoot 2, Melee 3, SwapPlayer 4, Grab 5, ReverseGravity 6, Boost 7. In the
                // enum, Grab comes before Shoot, yet Grab gives MM_Button with index 5. The
                // keyboard overload uses the same numbers, so a key and a button for one action
                // fill the same slot.
                case XboxControlBehaviors.Jump:
                    type = MoveMapTypes.MM_Button;
                    index = 0;
                    break;
                case XboxControlBehaviors.Crouch:
                    type = MoveMapTypes.MM_Button;
                    index = 1;
                    break;
                case XboxControlBehaviors.Shoot:
                    type = MoveMapTypes.MM_Button;
                    index = 2;
                    break;
                case XboxControlBehaviors.Melee:
                    type = MoveMapTypes.MM_Button;
                    index = 3;
                    break;
                case XboxControlBehaviors.SwapPlayer:
                    type = MoveMapTypes.MM_Button;
                    index = 4;
                    break;
                case XboxControlBehaviors.Grab:
                    type = MoveMapTypes.MM_Button;
                    index = 5;
                    break;
                case XboxControlBehaviors.ReverseGravity:
                    type = MoveMapTypes.MM_Button;
                    index = 6;
                    break;
                case XboxControlBehaviors.Boost:
                    type = MoveMapTypes.MM_Button;
                    index = 7;
                    break;
            }
        }

        /// <summary>
        /// Keyboard counterpart of the gamepad overload, giving the same type and index for each
        /// shared behavior name. It has no whole-axis cases because the Windows enum has none.
        /// </summary>
        public void GetMoveMapInfo(WindowsControlBehaviors controlEvent, out MoveMapTypes type, out int index)
        {
            // As in the gamepad version, an unlisted value falls through to button 0.
            type = MoveMapTypes.MM_Button;
            index = 0;

            switch (controlEvent)
            {
                case WindowsControlBehaviors.None:
                    type = MoveMapTypes.MM_Button;
                    index = -1;
                    break;
                case WindowsControlBehaviors.MoveLeft:
                    type = MoveMapTypes.MM_XAxisNeg;
                    break;
                case WindowsControlBehaviors.MoveRight:
                    type = MoveMapTypes.MM_XAxisPos;
                    break;
                case WindowsControlBehaviors.MoveUp:
                    type = MoveMapTypes.MM_YAxisNeg;
                    break;
                case WindowsControlBehaviors.MoveDown:
                    type = MoveMapTypes.MM_YAxisPos;
                    break;
                case WindowsControlBehaviors.Jump:
                    type = MoveMapTypes.MM_Button;
                    index = 0;
                    break;
                case WindowsControlBehaviors.Crouch:
                    type = MoveMapTypes.MM_Button;
                    index = 1;
                    break;
                case WindowsControlBehaviors.Shoot:
                    type = MoveMapTypes.MM_Button;
                    index = 2;
                    break;
                case WindowsControlBehaviors.Melee:
                    type = MoveMapTypes.MM_Button;
                    index = 3;
                    break;
                case WindowsControlBehaviors.SwapPlayer:
                    type = MoveMapTypes.MM_Button;
                    index = 4;
                    break;
                case WindowsControlBehaviors.Grab:
                    type = MoveMapTypes.MM_Button;
                    index = 5;
                    break;
                case WindowsControlBehaviors.ReverseGravity:
                    type = MoveMapTypes.MM_Button;
                    index = 6;
                    break;
                case WindowsControlBehaviors.Boost:
                    type = MoveMapTypes.MM_Button;
                    index = 7;
                    break;
            }
        }

        /// <summary>
        /// Both list properties store the list they are given, not a copy, so later changes made
        /// through any other reference to that list show up here too.
        /// </summary>
        public List<XboxControlMapping> XboxControls
        {
            set { _mapControlsXbox = value; }
            get { return _mapControlsXbox; }
        }

        public List<WindowsControlMapping> PCControls
        {
            set { _mapControlsWin = value; }
            get { return _mapControlsWin; }
        }

        /// <summary>
        /// Copy one component to another.  Override but call the base implementation.
        /// </summary>
        /// <param name="obj">The component to copy to</param>
        public override void CopyTo(TorqueComponent obj)
        {
            // The base copy runs first, so inherited component state is copied before the mapping
            // lists.
            base.CopyTo(obj);

            // obj must be an Actor_ControlConfigComponent. With any other type the cast yields
            // null and the next assignment throws.
            Actor_ControlConfigComponent actorControlConfig = obj as Actor_ControlConfigComponent;

            // Only the list references pass to the clone, so the clone and this component share
            // one list of each kind. Adding a mapping through either one affects both.
            actorControlConfig.XboxControls = XboxControls;
            actorControlConfig.PCControls = PCControls;
        }

        protected override bool _OnRegister(TorqueObject owner)
        {
            base._OnRegister(owner);

            // after we've been registered, see if a player controller exists (it will be registered before us)
            // if so, ask it to setup the input map
            Actor_PlayerController pc = 
                TorqueObjectDatabase.Instance.FindObject<Actor_PlayerController>("controller");
            // If no object by that name exists, registration still returns true and no input map
            // is set up from here.
            if (pc != null)
                pc.SetupInputMap(this);

            return true;
        }

    }
}
