using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using JoystickControlApi;
using Xunit;

namespace tests
{
    // The USB joystick and the Xbox gamepad on the stand-ins for winmm.dll and Xinput9_1_0.dll (stubs/),
    // which read the devices from the files that WINMM_STATE_FILE and XINPUT_STATE_FILE name
    public class StandInJoystickTests
    {
        // .NET's Environment.SetEnvironmentVariable does not reach the stand-ins' getenv
        [DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static StandInJoystickTests()
        {
            // joysticks 0 and 2 are plugged in, 1 is not
            string winmm = Path.Combine(AppContext.BaseDirectory, "winmm.txt");
            // Each line holds one joystick, and the empty line is joystick 1. Axes come out
            // divided by 256: 65535→255, 32768→128, 256→1, 512→2, 1024→4. 0x5 sets bits 0 and 2,
            // giving buttons 0 and 2.
            File.WriteAllText(winmm, "65535 32768 0 256 512 1024 0x5\n\n0 0 0 0 0 0 0\n");
            // An overwrite of 1 replaces any value already in the environment.
            setenv("WINMM_STATE_FILE", winmm, 1);
            // gamepad 0 is connected (D-pad up, Start, RB, A, B, X, Y), 1 is not
            string xinput = Path.Combine(AppContext.BaseDirectory, "xinput.txt");
            // Only one line, so gamepad 1 is not connected. Thumb values from -32768..32767 come
            // out as 0..255: 32767→255, -32768→0, 0→127, 16384→191. The triggers, 10 and 255, come
            // out unchanged.
            File.WriteAllText(xinput, "7 0xF211 10 255 32767 -32768 0 16384\n");
            setenv("XINPUT_STATE_FILE", xinput, 1);
        }

        static int[] Pressed(JoystickEvent e) => Enumerable.Range(0, e.Buttons.Length).Where(i => e.Buttons[i] == 1).ToArray();

        [Fact]
        public void USB_joystick_reports_buttons_and_axes_and_false_when_unplugged()
        {
            JoystickEvent plugged = new JoystickEvents(new JoystickControlUSB(0)).WaitFor(e => true);
            Assert.True(plugged.Status);
            Assert.Equal(new[] { 0, 2 }, Pressed(plugged));
            Assert.Equal(new[] { 255, 128, 0, 1, 2, 4 }, plugged.Axes);

            Assert.False(new JoystickEvents(new JoystickControlUSB(1)).WaitFor(e => true).Status);
        }

        [Fact]
        public void Counts_the_USB_joysticks_that_answer()
        {
            // Joysticks 0 and 2 answer. The empty line for 1 does not count.
            Assert.Equal(2, new JoystickControlUSB().getJoysticksCount());
        }

        [Fact]
        public void Xbox_gamepad_reports_buttons_sticks_and_triggers_and_false_when_not_connected()
        {
            JoystickEvent connected = new JoystickEvents(new JoystickControlX(0)).WaitFor(e => true);
            Assert.True(connected.Status);
            Assert.Equal(new[] { 0, 4, 9, 10, 11, 12, 13 }, Pressed(connected));
            Assert.Equal(new[] { 255, 0, 127, 191, 10, 255 }, connected.Axes);

            Assert.False(new JoystickEvents(new JoystickControlX(1)).WaitFor(e => true).Status);
        }
    }
}
