/*
 * Checks the rules the pages rely on without logging in. These are the form field checks in
 * StringUtils, the mapping of device results in eMarshaller, and the status bar text that follows
 * the session end time and the chosen language. The status bar tests start localization through
 * LocalizationFixture on a copy of app.conf, so a language chosen here leaves the build's own file
 * unchanged. They still open an ApiTestSession, but only to use Pump.
 */
using System;
using System.Globalization;
using synoVio.Enums;
using synoVio.Utils;
using synoVio.ViewModel;
using xLocalization;
using Xunit;

namespace officer_tool.Tests
{
    /// <summary>
    /// The rules the pages rest on: field checks, result mapping and the session countdown.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void LengthAndEmailChecksOfTheForms()
        {
            Assert.False(StringUtils.IsStringAssertLength(null, 6));
            Assert.False("abcde".IsStringAssertLength(6));
            // Six characters pass a minimum of six, so the bound is inclusive.
            Assert.True("abcdef".IsStringAssertLength(6));
            Assert.True("anna@acme.test".IsEmailAdress());
            Assert.False(StringUtils.IsEmailAdress("anna.acme.test"));
            // An address with no dot after the @ is rejected.
            Assert.False(StringUtils.IsEmailAdress("anna@acme"));
            Assert.False(StringUtils.IsEmailAdress(null));
        }

        [Fact]
        public void PasswordNeedsEightCharactersALetterAndADigit()
        {
            Assert.True(StringUtils.IsPassword("secret12"));
            // "secre12" has a letter and a digit but only seven characters.
            Assert.False(StringUtils.IsPassword("secre12"));
            Assert.False(StringUtils.IsPassword("secretpw"));
            Assert.False(StringUtils.IsPassword("12345678"));
            // Nine characters with letters and digits still fail because of the space.
            Assert.False(StringUtils.IsPassword("secret 12"));
            Assert.False(StringUtils.IsPassword(null));
        }

        [Fact]
        public void DeviceResultsMapByMeaningNotByValue()
        {
            // Each result type maps to the interaction reason of the same name.
            Assert.Equal(eUserDeviceInteractionReason.FAIL_USER_DEVICE_NOT_FOUND,
                eMarshaller.ToUserDeviceInteractionReason(eUserDeviceLoginPermissionSetResult.FAIL_USER_DEVICE_NOT_FOUND));
            Assert.Equal(eUserDeviceInteractionReason.FAIL_OFFICER_SESSION_TIMED_OUT,
                eMarshaller.ToUserDeviceInteractionReason(eUserDeviceDeleteResult.FAIL_OFFICER_SESSION_TIMED_OUT));
            Assert.Equal(eUserDeviceInteractionReason.FAIL_SERVICE_TEMPORARY_NOT_VALID,
                eMarshaller.ToUserDeviceInteractionReason(eUserDeviceDeleteResult.FAIL_SERVICE_TEMPORARY_NOT_VALID));
            Assert.Equal(eUserDeviceInteractionReason.SUCCESS, eMarshaller.ToUserDeviceInteractionReason(eUserDeviceDeleteResult.SUCCESS));
        }

        [Fact]
        public void StatusBarCountsDownTheLastThreeMinutesOnTheTimer()
        {
            LocalizationFixture.Start();
            using (var session = new ApiTestSession())
            {
                // The extra half second keeps the remaining time between 125 and 126 seconds while
                // the asserts run, so it reads as 2 min 5 sec.
                var bar = new eViewModelStatusBar { UtcTimeSessionEnd = DateTime.UtcNow.AddSeconds(125.5) };

                bar.OnSessionStart();
                Assert.Equal("Session will end in 2 min 5 sec", bar.StatusText);
                Assert.True(bar.ShowSessionEndMessage);
                // Reaching "4 sec" without any InvalidateStatus call shows that a timer refreshes
                // the text.
                Assert.True(session.Pump(() => bar.StatusText == "Session will end in 2 min 4 sec", 3000));

                bar.UtcTimeSessionEnd = DateTime.UtcNow.AddSeconds(45.5);
                bar.InvalidateStatus();
                // Under one minute the minutes part is dropped.
                Assert.Equal("Session will end in 45 sec", bar.StatusText);

                bar.UtcTimeSessionEnd = DateTime.UtcNow.AddMinutes(10);
                bar.InvalidateStatus();
                // With ten minutes left the countdown is replaced by "Session is active" and the
                // end message is hidden.
                Assert.Equal("Session is active", bar.StatusText);
                Assert.False(bar.ShowSessionEndMessage);

                bar.OnSessionStop();
                Assert.Equal(string.Empty, bar.StatusText);
            }
        }

        [Fact]
        public void ChoosingALanguageRewritesTheTextsAndIsKept()
        {
            eLocalizationService localization = LocalizationFixture.Start();
            int russian = CultureInfo.GetCultureInfo("ru-RU").LCID;
            bool updated = false;
            Action onUpdate = () => updated = true;
            localization.OnLanguageUpdate += onUpdate;
            using (var session = new ApiTestSession())
            {
                var bar = new eViewModelStatusBar { UtcTimeSessionEnd = DateTime.UtcNow.AddMinutes(10) };
                bar.OnSessionStart();

                // Setting the static LCID alone, before any other call, fires OnLanguageUpdate and
                // switches the current culture.
                eLocalizationService.LanguageLCIDStatic = russian;
                bar.InvalidateStatus();

                Assert.True(updated);
                Assert.Equal("Сессия активна", bar.StatusText);
                Assert.Equal("ru-RU", localization.CurrentCulture.Name);
                // Start is called again on the same instance, and the Russian choice is still in
                // place afterwards.
                localization.Start();
                Assert.Equal(russian, eLocalizationService.LanguageLCIDStatic);
                bar.OnSessionStop();
            }
            // GetInstance hands out one shared service, so the handler is removed to keep it from
            // firing in later tests.
            localization.OnLanguageUpdate -= onUpdate;
        }
    }
}
