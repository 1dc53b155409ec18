/*
 * Reads a device type, port and baud rate from the command line, builds the matching
 * IJoystickControl and prints each JoystickInfo event it raises until Enter is pressed. The
 * handler is attached before the port opens, and JostickControl then runs on its own thread while
 * Main waits on the console. CloseInputPort is called after Enter.
 */
using System;
using System.Linq;
using System.Threading;
using JoystickControlApi;

namespace jstest
{
    //Calling application of IJoystickControl
    //Usage: jstest USB_JOYSTICK | XBOX_GAMEPAD | COM_JOYSTICK [port] [baudrate]
    class Program
    {
        static void Main(string[] args)
        {
            // Enum.Parse throws on a name that is not an INPUT_TYPE member, and a missing argument
            // means USB_JOYSTICK.
            INPUT_TYPE inputType = args.Length > 0 ? Enum.Parse<INPUT_TYPE>(args[0]) : INPUT_TYPE.USB_JOYSTICK;
            string serialPort = args.Length > 1 ? args[1] : "COM1";
            int baudRate = args.Length > 2 ? int.Parse(args[2]) : 9600;

            IJoystickControl joystick;
            switch (inputType)
            {
                case INPUT_TYPE.COM_JOYSTICK:
                    joystick = new JoystickControlCOM();
                    break;
                case INPUT_TYPE.XBOX_GAMEPAD:
                    joystick = new JoystickControlX();
                    break;
                default:
                    joystick = new JoystickControlUSB();
                    break;
            }

            joystick.JoystickInfo += joystick_JoystickInfo;
            joystick.OpenInputPort(serialPort, baudRate);

            // As a background thread, it does not keep the process alive once Main returns.
            Thread joystickThread = new Thread(joystick.JostickControl) { IsBackground = true };
            joystickThread.Start();

            Console.WriteLine($"{inputType}: press Enter to quit");
            Console.ReadLine();
            joystick.CloseInputPort();
        }

        static void joystick_JoystickInfo(object sender, JoystickControlEventArgs e, bool a_bStatus)
        {
            DeviceInfo dInfo = e.m_deviceInfo;
            // Indices of the nonzero buttons; for example, buttons {0,1,0,1} print as "1,3".
            var pressed = Enumerable.Range(0, dInfo.m_aButtons.Length).Where(i => dInfo.m_aButtons[i] != 0);
            Console.WriteLine($"status={a_bStatus} buttons=[{string.Join(",", pressed)}] axes=[{string.Join(",", dInfo.m_axis)}]");
        }
    }
}
