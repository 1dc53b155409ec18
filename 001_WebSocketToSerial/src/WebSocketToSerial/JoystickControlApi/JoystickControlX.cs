/*
 * Polls an XInput game controller and republishes its state in the same DeviceInfo shape as the
 * other sources. JostickControl loops forever, every 40 ms. XInputGetState fills an XINPUT_STATE
 * for user index m_oJoyId, and the button word is cast to XButtons. Buttons, both thumbsticks and
 * both triggers are copied into the event args before JoystickInfo is raised with true. A failed
 * read raises it with false and the last snapshot.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Linq;

namespace JoystickControlApi
{
    public class JoystickControlX: IJoystickControl
    {

        DeviceInfo m_oDeviceInfo;
        event DeviceEventHandler JoystickInfo;

        private const string Dll_XInput910 = "Xinput9_1_0.dll";
        /// <summary>
        /// The values match XINPUT_GAMEPAD_wButtons bit for bit, so ConvertToXButtons is a plain
        /// cast, and [Flags] makes ToString list the set names.
        /// </summary>
        [Flags]
        public enum XButtons : int
        {
            None = 0,
            DPadUp = 0x0001,
            DPadDown = 0x0002,
            DPadLeft = 0x0004,
            DPadRight = 0x0008,
            Start = 0x0010,
            Back = 0x0020,
            LS = 0x0040,
            RS = 0x0080,
            LB = 0x0100,
            RB = 0x0200,
            A = 0x1000,
            B = 0x2000,
            X = 0x4000,
            Y = 0x8000
        }

        internal enum XINPUT_GAMEPAD_wButtons : ushort
        {
            XINPUT_GAMEPAD_DPAD_UP = 0x0001,
            XINPUT_GAMEPAD_DPAD_DOWN = 0x0002,
            XINPUT_GAMEPAD_DPAD_LEFT = 0x0004,
            XINPUT_GAMEPAD_DPAD_RIGHT = 0x0008,
            XINPUT_GAMEPAD_START = 0x0010,
            XINPUT_GAMEPAD_BACK = 0x0020,
            XINPUT_GAMEPAD_LEFT_THUMB = 0x0040,
            XINPUT_GAMEPAD_RIGHT_THUMB = 0x0080,
            XINPUT_GAMEPAD_LEFT_SHOULDER = 0x0100,
            XINPUT_GAMEPAD_RIGHT_SHOULDER = 0x0200,
            XINPUT_GAMEPAD_A = 0x1000,
            XINPUT_GAMEPAD_B = 0x2000,
            XINPUT_GAMEPAD_X = 0x4000,
            XINPUT_GAMEPAD_Y = 0x8000
        }


        /// <summary>
        /// Field order and sizes follow the native gamepad record: a 16-bit button word, two
        /// trigger bytes, then four signed 16-bit stick values.
        /// </summary>
        internal struct XINPUT_GAMEPAD
        {
            [MarshalAs(UnmanagedType.U2)]
            public XINPUT_GAMEPAD_wButtons wButtons;
            public byte bLeftTrigger;
            public byte bRightTrigger;
            public Int16 sThumbLX;
            public Int16 sThumbLY;
            public Int16 sThumbRX;
            public Int16 sThumbRY;
        }


        internal struct XINPUT_STATE
        {
            public uint dwPacketNumber;
            public XINPUT_GAMEPAD Gamepad;
        }
        internal struct XINPUT_VIBRATION
        {
            public ushort wLeftMotorSpeed;
            public ushort wRightMotorSpeed;
        }

        /// <summary>
        /// Returns 0 when the controller at dwUserIndex answered; the loop treats any other value
        /// as a failed read.
        /// </summary>
        [DllImport(Dll_XInput910)]
        internal static extern uint XInputGetState(
             uint dwUserIndex,  // Index of the gamer associated with the device
            ref XINPUT_STATE pState);  // Receives the current state

        [DllImport(Dll_XInput910)]
        internal static extern uint XInputSetState(
            uint dwUserIndex,  // Index of the gamer associated with the device
            ref XINPUT_VIBRATION pVibration);  // Pointer to vibration state


        #region IJoystickControl Members

        event DeviceEventHandler IJoystickControl.JoystickInfo
        {
            add
            {
                JoystickInfo += value;
            }
            remove
            {
                JoystickInfo -= value;
            }
        }


        /// <summary>
        /// XInput user index; the constructor replaces the initial 1 with its argument, which
        /// defaults to 0.
        /// </summary>
        public uint m_oJoyId = 1;

        public JoystickControlX(uint joyId = 0)
        {
            m_oDeviceInfo.m_aButtons = new byte[128];
            m_oDeviceInfo.m_axis = new int[6];
            m_oJoyId = joyId;
        }

        static XButtons ConvertToXButtons(in XINPUT_GAMEPAD_wButtons buttons) => (XButtons)buttons;

        /// <summary>
        /// Linear rescale with integer division. For the sticks, -32768 maps to 0, 32767 to 255,
        /// and 0 to 8355840 / 65535 = 127.
        /// </summary>
        static int map(int x, int in_min, int in_max, int out_min, int out_max)
        {
            return (x - in_min) * (out_max - out_min) / (in_max - in_min) + out_min;
        }

        public void JostickControl()
        {
            var joystickInfo = new JoystickControlEventArgs(m_oDeviceInfo);
            XINPUT_STATE oXInput_dx = default;

            while (true)
            {

                if (XInputGetState(m_oJoyId, ref oXInput_dx) == 0)
                {
                    var buttons = ConvertToXButtons(oXInput_dx.Gamepad.wButtons);
                    // For a Flags enum, ToString yields names such as "A, LB". Removing spaces and
                    // splitting leaves exact names, so Contains("B") does not match "LB". With no
                    // buttons pressed the result is "None".
                    var buttonNames = buttons.ToString().Replace(" ", "").Split(',');

                    joystickInfo.m_deviceInfo.m_iButtons = 0;
                    // Bits 0 to 9, DPadUp through RB, land in flags 0 to 9; only these count
                    // toward m_iButtons.
                    for (uint i = 0; i < 10; i++)
                    {
                        joystickInfo.m_deviceInfo.m_aButtons[i] = 0;
                        if ((buttons & (XButtons)(1 << (int)i)) != 0)
                        {
                            joystickInfo.m_deviceInfo.m_iButtons++;
                            joystickInfo.m_deviceInfo.m_aButtons[i] = 1;
                        }
                    }

                    // A B X Y
                    joystickInfo.m_deviceInfo.m_aButtons[10] = buttonNames.Contains("A") ? (byte)1 : (byte)0;
                    joystickInfo.m_deviceInfo.m_aButtons[11] = buttonNames.Contains("B") ? (byte)1 : (byte)0;
                    joystickInfo.m_deviceInfo.m_aButtons[12] = buttonNames.Contains("X") ? (byte)1 : (byte)0;
                    joystickInfo.m_deviceInfo.m_aButtons[13] = buttonNames.Contains("Y") ? (byte)1 : (byte)0;

                    joystickInfo.m_deviceInfo.m_axis[0] = map(oXInput_dx.Gamepad.sThumbLX, short.MinValue, short.MaxValue, 0, 255);
                    joystickInfo.m_deviceInfo.m_axis[1] = map(oXInput_dx.Gamepad.sThumbLY, short.MinValue, short.MaxValue, 0, 255);
                    joystickInfo.m_deviceInfo.m_axis[2] = map(oXInput_dx.Gamepad.sThumbRX, short.MinValue, short.MaxValue, 0, 255);
                    joystickInfo.m_deviceInfo.m_axis[3] = map(oXInput_dx.Gamepad.sThumbRY, short.MinValue, short.MaxValue, 0, 255);
                    // Trigger bytes 0 to 255 are copied unscaled into axes 4 and 5.
                    joystickInfo.m_deviceInfo.m_axis[4] = oXInput_dx.Gamepad.bLeftTrigger;
                    joystickInfo.m_deviceInfo.m_axis[5] = oXInput_dx.Gamepad.bRightTrigger;
                    
                    JoystickInfo(this, joystickInfo, true);

                }
                else
                    JoystickInfo(this, joystickInfo, false);

                // About 25 polls a second. The loop never returns, so it needs its own thread and
                // a handler subscribed first, because the event is invoked directly.
                Thread.Sleep(40);

            } 
        }

        public void CloseInputPort()
        {}

        public void OpenInputPort(string serialPort, int baudRate)
        {}

        #endregion IJoystickControl Members

    }
}
