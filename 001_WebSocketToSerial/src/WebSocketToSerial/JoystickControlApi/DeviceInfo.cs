/*
 * Snapshot of one controller: pressed-button count, per-button flags, axis values.
 */
namespace JoystickControlApi
{
    public struct DeviceInfo
    {
        public byte m_iButtons;
        public byte[] m_aButtons;
        public int[] m_axis;
    }
}
