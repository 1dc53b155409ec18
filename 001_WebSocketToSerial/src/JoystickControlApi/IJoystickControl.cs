namespace JoystickControlApi
{
    //To Decouple from calling applications
    //Public Interface for calling applications jstest.cs
    public enum INPUT_TYPE : int
    {
        USB_JOYSTICK = 1,
        COM_JOYSTICK = 2,
        XBOX_GAMEPAD = 3
    }
    /// <summary>
    /// Implemented by the USB, serial and XInput sources. JostickControl never returns, so callers
    /// run it on its own thread.
    /// </summary>
    public interface IJoystickControl
    {

        event DeviceEventHandler JoystickInfo;

        void OpenInputPort(string serialPort = "COM1", int baudRate = 9600);
        void CloseInputPort();
        void JostickControl();

    }
}
