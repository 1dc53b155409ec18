/*
 * Reads a serial controller whose seven-byte frames start with 0xFF and turns them into a
 * DeviceInfo snapshot. OpenInputPort opens the port and attaches serialPort_DataReceiver, which
 * assembles frames and passes each complete one to parsePacket. parsePacket only raises flags and
 * sets axes in m_oDeviceInfo. JostickControl loops forever, publishing that state through
 * JoystickInfo every 100 ms and then resetting it. The receiver runs on the serial port's event
 * thread while JostickControl runs on its caller's thread, and both use m_oDeviceInfo.
 */
using System;
using System.Threading;
using System.IO.Ports;

namespace JoystickControlApi
{
    public class JoystickControlCOM : IJoystickControl
    {
        DeviceInfo m_oDeviceInfo;
        event DeviceEventHandler JoystickInfo;

        SerialPort port;
        String serialPort;
        int baudRate;
        bool packetStarted = false;
        byte[] packet;
        byte packet_ptr = 0;
        private readonly byte STX = 0xFF;
        private readonly byte PELCO_D_LEN = 7;

        public JoystickControlCOM()
        {
            m_oDeviceInfo.m_aButtons = new byte[128];
            m_oDeviceInfo.m_axis = new int[6];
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

        public void OpenInputPort(String serialPort, int baudRate)
        {
            this.serialPort = serialPort;
            this.baudRate = baudRate;
            // The port is only created here, so CloseInputPort needs this call to have run first.
            port = new SerialPort(this.serialPort, this.baudRate, Parity.None, 8, StopBits.One);

            try
            {
                // If Open throws, the method returns without allocating packet or attaching the
                // receiver, so no frames are ever parsed.
                port.Open();
            }
            catch { return; }

            packet = new byte[PELCO_D_LEN];
            port.DataReceived += new SerialDataReceivedEventHandler(serialPort_DataReceiver);
        }

        public void CloseInputPort()
        {
            if (port.IsOpen)
                port.Close();

            try
            {
                // A new delegate removes the earlier one because delegates for the same method and
                // instance compare equal.
                port.DataReceived -= new SerialDataReceivedEventHandler(serialPort_DataReceiver);
            }
            catch { return; }
        }

        #endregion IJoystickControl Members

        /// <summary>
        /// For the bytes FF a b c d e f: FF resets packet_ptr and fills index 0, and a to e fill
        /// indices 1 to 5. f arrives with packet_ptr at 6, fills index 6 and triggers parsePacket.
        /// A 0xFF in mid-frame restarts the frame.
        /// </summary>
        private void serialPort_DataReceiver(object s, SerialDataReceivedEventArgs e)
        {
            byte[] buffer = new byte[port.BytesToRead];
            port.Read(buffer, 0, buffer.Length);

            foreach (byte b in buffer)
            {

                if (b == STX)
                {
                    packetStarted = true;
                    packet_ptr = 0;
                    packet[packet_ptr++] = b;
                    continue;

                }
                if (packetStarted && packet_ptr >= 6)
                {
                    packet[packet_ptr] = b;
                    packet_ptr = 0;
                    packetStarted = false;
                    parsePacket(packet);
                    continue;
                }

                if (packet_ptr < PELCO_D_LEN)
                    packet[packet_ptr++] = b;

            }

        }

        /// <summary>
        /// Returns the masked bit, not 0 or 1: bit 1 of 0x02 gives 2.
        /// </summary>
        private byte getbitNum(byte b, int bitNumber)
        {

            // method returns value of bit at bitNumber
            return (byte)(b & (1 << bitNumber));

        }

        /// <summary>
        /// Only bytes 2 to 5 are checked. Each exact match sets one flag and bumps m_iButtons.
        /// Flags stay set until JostickControl clears them, so repeats within one 100 ms window
        /// raise the count again.
        /// </summary>
        private void parsePacket(byte[] buffer)
        {
            byte Byte2 = buffer[2];
            byte Byte3 = buffer[3];
            byte Byte4 = buffer[4];
            byte Byte5 = buffer[5];



            if ((Byte2 == 1) && (Byte3 == 128) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[0] = 1;
            }

            if ((Byte2 == 1) && (Byte3 == 0) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[1] = 1;
            }

            if ((Byte2 == 2) && (Byte3 == 0) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[2] = 1;
            }

            if ((Byte2 == 4) && (Byte3 == 0) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[3] = 1;
            }

            if ((Byte2 == 0) && (Byte3 == 7) && (Byte4 == 0) && (Byte5 == 201))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[4] = 1;
            }

            if ((Byte2 == 0) && (Byte3 == 3) && (Byte4 == 0) && (Byte5 == 1))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[5] = 1;
            }

            if ((Byte2 == 0) && (Byte3 == 3) && (Byte4 == 0) && (Byte5 == 2))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[6] = 1;
            }

            if ((Byte2 == 0) && (Byte3 == 3) && (Byte4 == 0) && (Byte5 == 3))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[7] = 1;
            }
            // Axis frames need Byte2 zero, an even Byte3 and a nonzero Byte4 or Byte5. Example
            // Byte3 = 0x14: cmd2 = 0x0A, whose bits give sign 0 + 2 = 2, so axis 0 = 127 +
            // Byte4*2. cmd1 = 2, so axis 1 = 127 + Byte5*2. Byte3 = 0x08 gives sign 0 and cmd1 1,
            // so both axes go below 127.
            if ((Byte2 == 0) && (Byte3 % 2 == 0))
            {
                if ((Byte4 > 0) || (Byte5 > 0))
                {

                    Byte cmd2 = (byte)(Byte3 >> 1);
                    Byte cmd1 = (byte)(cmd2 >> 2);
                    Byte sign = (byte)(getbitNum(cmd2, 0) + getbitNum(cmd2, 1));
                    m_oDeviceInfo.m_axis[0] = sign == 2 ? 0x7F + Byte4 * 2 : 0x7F - Byte4 * 2;
                    m_oDeviceInfo.m_axis[1] = cmd1 == 2 ? 0x7F + Byte5 * 2 : 0x7F - Byte5 * 2;

                }
            }
            if ((Byte2 == 0) && (Byte3 == 64) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[8] = 1;
            }

            if ((Byte2 == 0) && (Byte3 == 32) && (Byte4 == 0) && (Byte5 == 0))
            {
                m_oDeviceInfo.m_iButtons++;
                m_oDeviceInfo.m_aButtons[9] = 1;
            }



        }

        /// <summary>
        /// Never returns, so it needs its own thread and a subscribed handler. The struct copy into
        /// the args shares its arrays with m_oDeviceInfo, so handlers see arrays that are cleared
        /// right after they return. Only buttons 0 to 31 are reset, and axes 0 and 1 go back to the
        /// centre value 127.
        /// </summary>
        public void JostickControl()
        {
            JoystickControlEventArgs joystickInfo = new JoystickControlEventArgs(m_oDeviceInfo);
            while (true)
            {
                //Fire EventHandler
                joystickInfo.m_deviceInfo = m_oDeviceInfo;
                JoystickInfo(this, joystickInfo, true);
                m_oDeviceInfo.m_iButtons = 0;
                for (uint i = 0; i < 32; i++)
                {
                    m_oDeviceInfo.m_aButtons[i] = 0;
                }
                m_oDeviceInfo.m_axis[0] = 127;
                m_oDeviceInfo.m_axis[1] = 127;
                Thread.Sleep(100);
            }
        }
    }
}
