using System.Runtime.InteropServices;

namespace JoystickControlApi
{
    /// <summary>
    /// Filled by joyGetPos. Only that call's return code is used here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct JOYINFO
    {
        public uint wXpos;    // X position
        public uint wYpos;    // Y position
        public uint wZpos;    // Z position
        public uint wButtons; // Button states
    }
}
