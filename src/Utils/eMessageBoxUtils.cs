/*
 * Shows localized message boxes: an error box after an application exception, and a warning when
 * the session was taken over. Both texts are looked up by uid in the current language.
 */
using System.Windows;
using xLocalization;

namespace synoVio.Utils
{
    internal static class eMessageBoxUtils
    {
        internal static void ShowAppExceptionMessageBox()
        {
            eLocalizationService localization = eLocalizationService.GetInstance();
            MessageBox.Show(localization.GetValueById(eUid.APP_EXCEPTION_SUMMARY),
                localization.GetValueById(eUid.APP_EXCEPTION_TITLE), MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Tells the officer that a session from _address took this one over.
        /// </summary>
        internal static void ShowSessionKickMessage(string _address)
        {
            eLocalizationService localization = eLocalizationService.GetInstance();
            // The address is appended after a space to the localized message.
            MessageBox.Show(localization.GetValueById(eUid.SESSION_KICK_MESSAGE) + " " + _address,
                localization.GetValueById(eUid.SESSION_KICK_TITLE), MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
