/*
 * Delegate for joystick updates; the bool carries each source's read-status flag.
 */
namespace JoystickControlApi
{
    public delegate void DeviceEventHandler(object sender, JoystickControlEventArgs e, bool a_bStatus);
}
