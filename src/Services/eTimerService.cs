/*
 * Wraps a Windows Forms timer that runs a caller-supplied action about once per second, on the UI
 * message loop, while it is started. Start and Stop check IsEnabled first, so repeated calls leave
 * the state unchanged.
 */
using System;
using System.Windows.Forms;

namespace synoVio.Services
{
    internal class eTimerService
    {
        private Timer timer;
        private readonly Action callback;

        internal eTimerService(Action _callBack)
        {
            // Interval is in milliseconds, so 1000 gives one tick per second.
            timer = new Timer
            {
                Interval = 1000
            };
            timer.Tick += Timer_Tick;
            callback = _callBack;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            callback?.Invoke();
        }

        internal void Stop()
        {
            if (IsEnabled)
            {
                timer.Stop();
            }
        }

        internal void Start()
        {
            if (!IsEnabled)
            {
                timer.Start();
            }
        }

        internal bool IsEnabled
        {
            get
            {
                return timer.Enabled;
            }
        }
    }
}
