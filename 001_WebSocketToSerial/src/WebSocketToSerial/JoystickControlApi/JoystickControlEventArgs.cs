using System;

namespace JoystickControlApi
{
    //Event Argument for Joystick Control Class

    public class JoystickControlEventArgs : EventArgs
    {
        public DeviceInfo m_deviceInfo;

        public JoystickControlEventArgs(DeviceInfo dInfo)
        {
            this.m_deviceInfo = dInfo;
        }
    }
}
