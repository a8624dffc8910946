using System;
using xLocalization;

namespace synoVio.Utils
{
    internal static class eTimeUtils
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970-01-01 UTC, as the native library counts them, to a UTC time.
        /// </summary>
        internal static DateTime ConvertFromUnixTimestamp(ulong _timestamp)
        {
            return UnixEpoch.AddSeconds(_timestamp);
        }

        internal static ulong ConvertToUnixTimestamp(DateTime _time)
        {
            return (ulong)Math.Max(0, (_time.ToUniversalTime() - UnixEpoch).TotalSeconds);
        }

        /// <summary>
        /// Session countdown text, for example "Session will end in 2 min 5 sec"; the minutes are
        /// left out under one minute.
        /// </summary>
        internal static string ToLocalizeString(this int _seconds)
        {
            eLocalizationService localization = eLocalizationService.GetInstance();
            string text = localization.GetValueById(eUid.SESSION_WILL_END);
            if (_seconds >= 60)
            {
                text += " " + (_seconds / 60) + " " + localization.GetValueById(eUid.COMMON_MINUTES);
            }
            return text + " " + (_seconds % 60) + " " + localization.GetValueById(eUid.COMMON_SECONDS);
        }
    }
}
