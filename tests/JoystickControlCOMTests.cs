using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JoystickControlApi;
using Xunit;

namespace tests
{
    // The serial (Pelco-D) joystick on a virtual serial line: socat links two ptys in a temporary folder,
    // the joystick opens one end and the test writes packets to the other
    public class JoystickControlCOMTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder, socat
        /// process and joystick.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;
        readonly Process socat;
        readonly IJoystickControl joystick = new JoystickControlCOM();

        string Port => Path.Combine(folder, "ttyJ0");
        string Other => Path.Combine(folder, "ttyJ1");

        public JoystickControlCOMTests()
        {
            // socat must be on PATH. It creates the pty links a little after starting.
            socat = Process.Start("socat", $"pty,raw,echo=0,link={Port} pty,raw,echo=0,link={Other}");
            // Waits at most 50 × 100 ms = 5 s for both links. If they never appear the tests go on
            // and fail when they open the port.
            for (int i = 0; i < 50 && !(File.Exists(Port) && File.Exists(Other)); i++)
                Thread.Sleep(100);
        }

        public void Dispose()
        {
            // Wait for socat to exit so its pty links are gone before the folder is removed.
            socat.Kill();
            socat.WaitForExit();
            Directory.Delete(folder, true);
        }

        // Writes packet to the other end until an event matches, as a keyboard repeats a held key
        JoystickEvent Send(JoystickEvents events, byte[] packet, Func<JoystickEvent, bool> match)
        {
            JoystickEvent e = null;
            // Up to 3 writes, 1 s each. A packet written before the reader is running can be lost,
            // so it is repeated.
            for (int i = 0; i < 3 && e == null; i++)
            {
                File.WriteAllBytes(Other, packet);
                e = events.WaitFor(match, 1000);
            }
            return e;
        }

        [Fact]
        public void Reports_buttons_and_axes_of_Pelco_D_packets_then_sets_them_back()
        {
            joystick.OpenInputPort(Port, 9600);
            JoystickEvents events = new JoystickEvents(joystick);

            // The last byte is the Pelco-D checksum of bytes 2–6: 0x01+0x01+0x80+0x00+0x00 = 0x82.
            Assert.NotNull(Send(events, new byte[] { 0xFF, 0x01, 0x01, 0x80, 0x00, 0x00, 0x82 }, e => e.Buttons[0] == 1));
            // After the packet the joystick reports neutral again: button 0 released and both axes
            // at the centre value 127.
            Assert.NotNull(events.WaitFor(e => e.Buttons[0] == 0 && e.Axes[0] == 127 && e.Axes[1] == 127));

            // pan left, speed 0x20
            JoystickEvent pan = Send(events, new byte[] { 0xFF, 0x01, 0x00, 0x04, 0x20, 0x00, 0x25 }, e => e.Axes[0] != 127);
            Assert.Equal(191, pan.Axes[0]);
            Assert.Equal(127, pan.Axes[1]);
            Assert.NotNull(events.WaitFor(e => e.Axes[0] == 127));

            joystick.CloseInputPort();
        }

        [Fact]
        public void Ignores_bytes_before_FF_and_goes_on_without_a_port()
        {
            joystick.OpenInputPort(Port, 9600);
            JoystickEvents events = new JoystickEvents(joystick);

            // a pan-left packet whose FF is lost, then a whole button packet
            JoystickEvent first = Send(events, new byte[] { 0x00, 0x01, 0x00, 0x04, 0x20, 0x00, 0x25, 0xFF, 0x01, 0x01, 0x80, 0x00, 0x00, 0x82 },
                                       e => e.Buttons[0] == 1 || e.Axes[0] == 191);
            Assert.Equal(1, first.Buttons[0]);
            // The packet without its FF must not be taken as a pan.
            Assert.NotEqual(191, first.Axes[0]);
            joystick.CloseInputPort();

            IJoystickControl missing = new JoystickControlCOM();
            // The port path does not exist. The joystick is still expected to report, with Status
            // true.
            missing.OpenInputPort(Path.Combine(folder, "none"), 9600);
            Assert.NotNull(new JoystickEvents(missing).WaitFor(e => e.Status));
            missing.CloseInputPort();
        }
    }
}
