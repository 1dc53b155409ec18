using System;
using System.Collections.Concurrent;
using System.Threading;
using JoystickControlApi;

namespace tests
{
    record JoystickEvent(bool Status, byte[] Buttons, int[] Axes);

    // Runs JostickControl on a background thread, as jstest does, and keeps a copy of each JoystickInfo event
    class JoystickEvents
    {
        /// <summary>
        /// Thread-safe queue. JoystickInfo is raised on the reading thread and read on the test
        /// thread.
        /// </summary>
        readonly BlockingCollection<JoystickEvent> events = new BlockingCollection<JoystickEvent>();

        public JoystickEvents(IJoystickControl joystick)
        {
            // Cloned so that each record keeps the values of its own event even if the sender
            // reuses the arrays.
            joystick.JoystickInfo += (sender, e, status) => events.Add(new JoystickEvent(status,
                (byte[])e.m_deviceInfo.m_aButtons.Clone(), (int[])e.m_deviceInfo.m_axis.Clone()));
            // The thread is never stopped. Being a background thread, it does not keep the test
            // host alive.
            new Thread(joystick.JostickControl) { IsBackground = true }.Start();
        }

        // The next event that matches, or null when none comes within timeoutMs
        public JoystickEvent WaitFor(Func<JoystickEvent, bool> match, int timeoutMs = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            // The remaining time is recomputed on each pass so that the total wait stays within
            // timeoutMs. Math.Max avoids a negative timeout, which TryTake rejects. Events that do
            // not match are taken and dropped.
            while (events.TryTake(out JoystickEvent e, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                if (match(e))
                    return e;
            }
            return null;
        }
    }
}
