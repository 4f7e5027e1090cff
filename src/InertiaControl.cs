using System;

namespace PlatformerStarter
{
    /// <summary>
    /// Pad buttons the GUI screens bind, by their pad object ids (the bits of
    /// Actor_ControlConfigComponent.XboxControlMapping._XBoxControllerButtons, Start 0x10).
    /// </summary>
    public enum InertiaControl : uint
    {
        Dpad_Up = 0x1,
        Dpad_Down = 0x2,
        Start = 0x10,
        A = 0x400,
        B = 0x800,
        X = 0x1000,
        Y = 0x2000,
        LeftTrigger = 0x4000000,
        RightTrigger = 0x8000000
    }
}
