/*
 * Polls a Windows multimedia joystick through winmm and republishes its state as DeviceInfo.
 * JostickControl loops forever: every 40 ms it reads the device chosen by m_oJoyId with
 * joyGetPosEx and converts the button bits and six axes. It then raises JoystickInfo with true, or
 * with false and the previous snapshot when the read fails. getJoysticksCount probes device ids on
 * its own, and the serial-port methods do nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

namespace JoystickControlApi
{
    public class JoystickControlUSB : IJoystickControl
    {
        DeviceInfo m_oDeviceInfo;
        JOYINFO m_oJoyInfo;
        JOYINFOEX m_oJoyInfoEx;
        event DeviceEventHandler JoystickInfo;

        //Joystick Control DLL Imports
        [DllImport("Winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int joyGetPos(uint a_iJoyId, out JOYINFO a_oJoyInfo);
        [DllImport("Winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int joyGetPosEx(uint a_iJoyId, out JOYINFOEX a_oJoyInfoEx);
        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern uint joyGetNumDevs();  //0 based

        [DllImport("winmm.dll")]
        [SuppressUnmanagedCodeSecurity]
        public static extern JOYSTICK_ERROR joyGetDevCaps(uint uJoyID,
                                                          out JOYCAPS pjc,
                                                          int cbjc);
        /// <summary>
        /// Device id passed to joyGetPosEx; the constructor overwrites the initial 1 with its
        /// argument, which defaults to 0.
        /// </summary>
        public uint m_oJoyId = 1;

        public JoystickControlUSB(uint joyId = 0)
        {
            m_oDeviceInfo.m_aButtons = new byte[128];
            m_oDeviceInfo.m_axis = new int[6];
            m_oJoyId = joyId;
        }

        /// <summary>
        /// Counts the ids from 0 up to below joyGetNumDevs that answer joyGetPos with 0.
        /// joyGetDevCaps is called for each hit, but its result is discarded. The call also
        /// overwrites m_oJoyInfo.
        /// </summary>
        public int getJoysticksCount()
        {
            uint uiNumDevs;
            uiNumDevs = joyGetNumDevs();
            uint j = 0;
            int joystickCount = 0;
            while (j < uiNumDevs)
            {
                if (joyGetPos(j, out m_oJoyInfo) == 0)
                {
                    joystickCount++;
                    joyGetDevCaps(j, out _, JOYCAPS.SizeInBytes);
                }
                j++;
            }
            return joystickCount;
        }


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

        public void JostickControl()
        {
            JoystickControlEventArgs joystickInfo = new JoystickControlEventArgs(m_oDeviceInfo);
            // joyGetPosEx expects dwSize to hold the structure size, and dwFlags selects which
            // fields it fills.
            m_oJoyInfoEx.dwSize = (uint)Marshal.SizeOf(typeof(JOYINFOEX));
            m_oJoyInfoEx.dwFlags = 0x00FF;
            do
            {

                if (joyGetPosEx(m_oJoyId, out m_oJoyInfoEx) == 0)
                {
                    // Buttons 0 to 31 come from the matching bits of dwButtons: dwButtons = 0x5
                    // sets flags 0 and 2 and a count of 2.
                    joystickInfo.m_deviceInfo.m_iButtons = 0;
                    for (uint i = 0; i < 32; i++)
                    {
                        joystickInfo.m_deviceInfo.m_aButtons[i] = 0;
                        if ((m_oJoyInfoEx.dwButtons & (1 << (int)i)) != 0)
                        {
                            joystickInfo.m_deviceInfo.m_iButtons++;
                            joystickInfo.m_deviceInfo.m_aButtons[i] = 1;
                        }
                    }

                    // Movement (Value Range 0-2^16)
                    joystickInfo.m_deviceInfo.m_axis[0] = (int)m_oJoyInfoEx.dwXpos / 0x100;
                    // Dividing each axis by 0x100 scales 0 to 65535 onto 0 to 255, so a centred
                    // 32768 becomes 128.
                    joystickInfo.m_deviceInfo.m_axis[1] = (int)m_oJoyInfoEx.dwYpos / 0x100;
                    joystickInfo.m_deviceInfo.m_axis[2] = (int)m_oJoyInfoEx.dwZpos / 0x100;
                    joystickInfo.m_deviceInfo.m_axis[3] = (int)m_oJoyInfoEx.dwRpos / 0x100;
                    joystickInfo.m_deviceInfo.m_axis[4] = (int)m_oJoyInfoEx.dwUpos / 0x100;
                    joystickInfo.m_deviceInfo.m_axis[5] = (int)m_oJoyInfoEx.dwVpos / 0x100;
                    //Fire EventHandler
                    JoystickInfo(this, joystickInfo, true);

                }
                else
                    JoystickInfo(this, joystickInfo, false);

                // About 25 reads a second; the loop never exits, so run it on a dedicated thread
                // with a handler already subscribed.
                Thread.Sleep(40);

            } while (true);
        }

        public void OpenInputPort(string serialPort, int baudRate)
        {
        }

        public void CloseInputPort()
        {
        }

        #endregion IJoystickControl Members

    }
}
