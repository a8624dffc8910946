/*
 * Produces the status-bar text for a session countdown. OnSessionStart creates a timer service
 * that calls InvalidateStatus on each tick, and OnSessionStop stops that timer. Each status
 * refresh computes the seconds left until UtcTimeSessionEnd, so a caller sets that time for the
 * session. In the final three minutes the bar shows the remaining seconds together with a
 * session-end flag. At other times while the timer runs, it shows the localized session-start
 * text.
 */
using System;

using xLocalization;

using synoVio.ViewModel;

using synoVio.OfficerAPI;
using synoVio.Services;
using synoVio.Utils;

namespace synoVio.ViewModel
{
    class eViewModelStatusBar
        : eViewModelBase
    {
        private readonly eOfficerAPIControl apiControl = eOfficerAPIControl.GetInstance();

        internal DateTime UtcTimeSessionEnd { get; set; }

        #region Binding

        public string StatusText
        {
            get => statusText;
            set
            {
                if (value != statusText)
                {
                    statusText = value;
                    OnPropertyChanged(nameof(StatusText));
                }
            }
        }
        public bool ShowSessionEndMessage
        {
            get => showSessionEndMessage;
            set
            {
                if (value != showSessionEndMessage)
                {
                    showSessionEndMessage = value;
                    OnPropertyChanged(nameof(ShowSessionEndMessage));
                }
            }
        }

        #endregion

        #region Internal

        internal void OnSessionStart()
        {
            timerService = new eTimerService(InvalidateStatus);
            timerService.Start();
            InvalidateStatus();
        }
        internal void OnSessionStop()
        {
            timerService?.Stop();
            InvalidateStatus();
        }
        internal void InvalidateStatus()
        {
            // The bar is blanked when no timer has been created or when the timer reports that it
            // is not enabled.
            if (timerService is null || !timerService.IsEnabled)
            {
                StatusText = String.Empty;
                ShowSessionEndMessage = false;
                return;
            }

            // The cast truncates toward zero. For example, 179.9 seconds left becomes 179, and 0.4
            // seconds left becomes 0.
            int secondsLeft = (int)UtcTimeSessionEnd.Subtract(DateTime.UtcNow).TotalSeconds;

            // The countdown shows only between 1 and 179 seconds. At 180 seconds, or at 0 or below
            // after the end time has passed, the bar falls back to the session-start text.
            if (secondsLeft < 60 * 3 && secondsLeft >= 1)
            {
                StatusText = secondsLeft.ToLocalizeString();
                ShowSessionEndMessage = true;
            }
            else
            {
                StatusText = eLocalizationService.GetInstance().GetValueById(eUid.STATUS_BAR_SESSION_START);
                ShowSessionEndMessage = false;
            }
        }

        #endregion

        private eTimerService timerService;
        private string statusText;
        private bool showSessionEndMessage;
    }
}
