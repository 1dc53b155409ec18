/*
 * Managed mirrors of winmm's joystick capability record, its capability flags and its error codes.
 * Sequential layout and the fixed-length ByValTStr fields keep the record at the size
 * joyGetDevCaps expects. The strings marshal with the default ANSI character set.
 */
using System.Runtime.InteropServices;

namespace JoystickControlApi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct JOYCAPS
    {
        public ushort Mid;
        public ushort ProductId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string ProductName;

        public int XMin;
        public int XMax;
        public int YMin;
        public int YMax;
        public int ZMin;
        public int ZMax;
        public int NumButtons;
        public int PeriodMin;
        public int PeriodMax;

        public int RMin;
        public int RMax;
        public int UMin;
        public int UMax;
        public int VMin;
        public int VMax;

        public JOYSTICK_CAPS_FLAGS Capabilities;
        public int MaxAxes;
        public int NumAxes;
        public int MaxButtons;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string RegKey;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string OemVxD;

        /// <summary>
        /// Computed once by the static constructor and passed as cbjc, so joyGetDevCaps knows the
        /// buffer size.
        /// </summary>
        public static readonly int SizeInBytes;
        static JOYCAPS()
        {
            SizeInBytes = Marshal.SizeOf<JOYCAPS>();
        }
    }

    public enum JOYSTICK_CAPS_FLAGS
    {
        HasZ = 0x0001,
        HasR = 0x0002,
        HasU = 0x0004,
        HasV = 0x0008,
        HasPov = 0x0016,
        HasPov4Dir = 0x0032,
        HasPovContinuous = 0x0064
    }

    /// <summary>
    /// Result codes joyGetDevCaps returns; 0 means the record was filled.
    /// </summary>
    public enum JOYSTICK_ERROR : uint
    {
        NoError = 0,
        InvalidParameters = 165,
        NoCanDo = 166,
        Unplugged = 167,
    }
}
