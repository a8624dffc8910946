/*
 * Drives eOfficerAPIControl through ApiTestSession, on service data seeded from the Users text.
 * Each test logs in, usually through LoggedIn, and subscribes to an event of session.Api before it
 * sends a request. It checks the bool the request returns at once, because the outcome arrives
 * later through the event. It then asserts that session.Pump with a condition returns true before
 * it checks what the handler recorded. Expected values such as Anna's devices, the batch split and
 * the event count follow from the Users lines, and UserInfo reads a user back so a test can check
 * the stored effect as well as the result code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using synoVio.Enums;
using synoVio.OfficerAPI;
using synoVio.Utils;
using synoVio.ViewModel.Entities;
using synoVio.ViewModel.Pages.UserEventsPage;
using Xunit;

namespace officer_tool.Tests
{
    /// <summary>
    /// Each job that reaches the service, through eOfficerAPIControl on the officer_api stand-in.
    /// </summary>
    public class OfficerApiTests
    {
        /// <summary>
        /// These emails match the user lines of Users, so the results and read-backs below can be
        /// checked against the seeded data.
        /// </summary>
        private const string Anna = "anna@acme.test";
        private const string Bob = "bob@acme.test";
        /// <summary>
        /// The records are pipe-separated. The window 1699990000 to 1700010000 holds the first
        /// three events but not the one at 1800000000. The statistics test expects batches of two,
        /// matching batch_size. The test also reads back the third event's description whole as
        /// "third|with bar", so a pipe inside the last field does not split it.
        /// </summary>
        private const string Users = @"
batch_size|2
user|anna@acme.test|1|+15550001|3
user|bob@acme.test|0|+15550002|2
device|anna@acme.test|dev-a1|1|Anna laptop|Office
device|anna@acme.test|dev-a2|0|Anna phone|Personal
app|anna@acme.test|dev-a1|0|0|1700000000
app|anna@acme.test|dev-a2|3|1|1700000100
event|1700000000|2|anna@acme.test|dev-a1|Anna laptop|2|Windows 10|192.0.2.10|first
event|1700003600|3|anna@acme.test|dev-a1|Anna laptop|2|Windows 10|192.0.2.10|second
event|1700007200|10|bob@acme.test|dev-b1|Bob phone|1|Android|192.0.2.11|third|with bar
event|1800000000|2|bob@acme.test|dev-b1|Bob phone|1|Android|192.0.2.11|later";

        /// <summary>
        /// Ranges passed to GetUsersActivityInfo and dates read back, such as LastAuthDate and
        /// event Date, are compared as local times, so seeded Unix seconds go through the same
        /// conversion here.
        /// </summary>
        private static DateTime Local(ulong _timestamp) => eTimeUtils.ConvertFromUnixTimestamp(_timestamp).ToLocalTime();

        /// <summary>
        /// Builds a session on the given data and session length and logs in as officer, failing
        /// the test at once unless the result is SUCCESS. Callers own the session and dispose it
        /// through using.
        /// </summary>
        private static ApiTestSession LoggedIn(string _data = Users, int _sessionSeconds = 600)
        {
            var session = new ApiTestSession(_data, _sessionSeconds);
            Assert.Equal(eLoginResult.SUCCESS, session.LogIn(eAppUserType.OFFICER, ApiTestSession.OfficerPassword));
            return session;
        }

        private static eViewModelUser UserInfo(ApiTestSession _session, string _email)
        {
            eViewModelUser user = null;
            // A reply for another email leaves the captured value unchanged, so only the reply for
            // the requested user ends the wait.
            OnUserInfoGotHandler handler = (result, email, vm) => user = email == _email ? vm : user;
            _session.Api.OnUserInfoGot += handler;
            Assert.True(_session.Api.GetUserInfo(_email));
            Assert.True(_session.Pump(() => user != null));
            // The handler is removed once the reply is in, so repeated UserInfo calls in one test
            // do not pile up handlers that overwrite each other's captures.
            _session.Api.OnUserInfoGot -= handler;
            return user;
        }

        [Fact]
        public void LogInSucceedsThroughTheConnectionStates()
        {
            using (var session = new ApiTestSession())
            {
                var states = new List<eConnectionState>();
                // The handler is subscribed before LogIn so the first state, CONNECTING, is not
                // missed.
                session.Api.OnConnectionStateChanged += s => states.Add(s);

                Assert.Equal(eLoginResult.SUCCESS, session.LogIn(eAppUserType.OFFICER, ApiTestSession.OfficerPassword));
                // States can still arrive after LogIn returns, so the test waits for AUTHORIZED
                // before it compares the full sequence.
                Assert.True(session.Pump(() => states.Contains(eConnectionState.AUTHORIZED)));
                Assert.Equal(new[] { eConnectionState.CONNECTING, eConnectionState.CRYPTOCHANNEL_CREATING, eConnectionState.CRYPTOCHANNEL_ESTABLISHED,
                    eConnectionState.CONNECTED, eConnectionState.AUTHORIZATION, eConnectionState.AUTHORIZED }, states.ToArray());
            }
        }

        [Fact]
        public void LogInFailuresAreToldApartAndDisconnect()
        {
            using (var session = new ApiTestSession())
            {
                var states = new List<eConnectionState>();
                session.Api.OnConnectionStateChanged += s => states.Add(s);

                // The admin password is given for the officer role, so the service answers with a
                // wrong-password result instead of a missing-keys one.
                Assert.Equal(eLoginResult.FAIL_WRONG_PASSWORD, session.LogIn(eAppUserType.OFFICER, ApiTestSession.AdminPassword));
                // The keys folder given here is the session folder, which the expected result
                // shows holds no keys file.
                Assert.Equal(eLoginResult.FAIL_KEYS_FILE_NOT_FOUND, session.LogIn(eAppUserType.OFFICER, ApiTestSession.OfficerPassword, session.Folder));
                // "short" has five characters, and the login is refused as too short.
                Assert.Equal(eLoginResult.FAIL_PASSWORD_IS_TOO_SHORT, session.LogIn(eAppUserType.ADMIN, "short"));
                // The test expects each of the three refused logins to end in its own
                // DISCONNECTED, so it waits for exactly three.
                Assert.True(session.Pump(() => states.Count(s => s == eConnectionState.DISCONNECTED) == 3));
                Assert.DoesNotContain(eConnectionState.AUTHORIZED, states);
            }
        }

        [Fact]
        public void LogOutDisconnectsAndStopsRequests()
        {
            using (var session = LoggedIn())
            {
                bool disconnected = false;
                session.Api.OnConnectionStateChanged += s => disconnected |= s == eConnectionState.DISCONNECTED;

                session.Api.LogOut();

                Assert.True(session.Pump(() => disconnected));
                // After logging out, the request is refused on the client side with false instead
                // of being sent.
                Assert.False(session.Api.LoadUsers());
            }
        }

        [Fact]
        public void UiActivityMovesTheSessionEndAndTheSessionThenExpires()
        {
            // A two-second session makes expiry happen within the test's wait.
            using (var session = LoggedIn(Users, 2))
            {
                ulong? end = null;
                bool expired = false;
                session.Api.OnSessionTimeEndChanged += e => end = e;
                session.Api.OnSessionTimeExpired += () => expired = true;

                // The end is in whole seconds, so it is bounded in whole seconds from the time of the call.
                ulong called = eTimeUtils.ConvertToUnixTimestamp(DateTime.UtcNow);
                session.Api.OnUiActivity();

                Assert.True(session.Pump(() => end != null));
                // For example, with called = 1700000000 and a two-second session, the end must
                // fall in 1700000001 to 1700000003.
                Assert.InRange(end.Value, called + 1, called + 3);
                Assert.True(session.Pump(() => expired));
                // Once the session has expired, requests are refused the same way as after LogOut.
                Assert.False(session.Api.LoadUsers());
            }
        }

        [Fact]
        public void ASecondLoginWithTheSameRoleKicksTheFirst()
        {
            using (var session = LoggedIn())
            {
                string kickedBy = null;
                session.Api.OnSessionKick += a => kickedBy = a;
                var states = new List<eConnectionState>();
                OnConnectionHandler onConnection = s => states.Add(s);
                OnLogInHandler onLogIn = (t, r, e) => { };
                // A second native session is opened directly, with only the connection and login
                // callbacks, so it can log in beside the session under test.
                int other = eNativeMethods.SessionCreate(onConnection, onLogIn, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
                byte[] service = ApiTestSession.Ansi(ApiTestSession.Service), keys = ApiTestSession.Ansi(session.KeysFolder), password = ApiTestSession.Ansi(ApiTestSession.OfficerPassword);

                // The same role and keys folder are used as the first session, and that is what
                // makes the service kick the first one.
                Assert.True(eNativeMethods.OfficerLogin(other, service, (ulong)service.Length, keys, (ulong)keys.Length, eAppUserType.OFFICER, password, (ulong)password.Length));

                Assert.True(session.Pump(() => kickedBy != null));
                // The kick names the newcomer by "localhost/session-" followed by the id that
                // SessionCreate returned.
                Assert.Equal("localhost/session-" + other, kickedBy);
                Assert.False(session.Api.LoadUsers());
                // Native code holds pointers to these delegates, so they are kept reachable until
                // the end. Otherwise the garbage collector could reclaim them while callbacks may
                // still arrive.
                GC.KeepAlive(onConnection);
                GC.KeepAlive(onLogIn);
            }
        }

        [Fact]
        public void OfficerPasswordChangeIsNeededAtTheNextLogin()
        {
            using (var session = LoggedIn())
            {
                eOfficerPasswordChangeResult? result = null;
                session.Api.OnOfficerPasswordChange += r => result = r;

                Assert.True(session.Api.OfficerPasswordChange("new-pass22".ToAnsi()));
                Assert.True(session.Pump(() => result != null));
                Assert.Equal(eOfficerPasswordChangeResult.SUCCESS, result);

                // The old password is refused on a fresh login, which shows the change is stored
                // and not just accepted.
                Assert.Equal(eLoginResult.FAIL_WRONG_PASSWORD, session.LogIn(eAppUserType.OFFICER, ApiTestSession.OfficerPassword));
                Assert.Equal(eLoginResult.SUCCESS, session.LogIn(eAppUserType.OFFICER, "new-pass22"));
            }
        }

        [Fact]
        public void UserPasswordChangeFindsTheUser()
        {
            using (var session = LoggedIn())
            {
                var results = new List<eUserPasswordChangeResult>();
                session.Api.OnUserPasswordChanged += r => results.Add(r);

                Assert.True(session.Api.UserPasswordChange(Anna, "user-pass33"));
                Assert.True(session.Api.UserPasswordChange("nobody@acme.test", "user-pass33"));

                Assert.True(session.Pump(() => results.Count == 2));
                // Replies are compared in request order, and the unknown email gives
                // FAIL_USER_NOT_FOUND.
                Assert.Equal(new[] { eUserPasswordChangeResult.SUCCESS, eUserPasswordChangeResult.FAIL_USER_NOT_FOUND }, results.ToArray());
            }
        }

        [Fact]
        public void PhoneChangeTakesAPhoneNumberOfAnExternalUser()
        {
            using (var session = LoggedIn())
            {
                var results = new List<eExternalUserPhoneNumberChangeResult>();
                session.Api.OnExternalPhoneNumberChanged += r => results.Add(r);

                Assert.True(session.Api.UserPhoneNumberChange(Bob, "+15559876"));
                Assert.True(session.Api.UserPhoneNumberChange(Bob, "not a phone"));
                Assert.True(session.Api.UserPhoneNumberChange("nobody@acme.test", "+15559876"));

                // Replies are awaited in request order: success, then a bad number, then an
                // unknown user.
                Assert.True(session.Pump(() => results.Count == 3));
                Assert.Equal(new[] { eExternalUserPhoneNumberChangeResult.SUCCESS, eExternalUserPhoneNumberChangeResult.FAIL_INVALID_PHONE_NUMBER,
                    eExternalUserPhoneNumberChangeResult.FAIL_USER_NOT_FOUND }, results.ToArray());
                // Bob still reads back the first number, so the later rejected request did not
                // overwrite it.
                Assert.Equal("+15559876", UserInfo(session, Bob).PhoneNumber);
            }
        }

        [Fact]
        public void DeviceLimitsChangeForOneUserAndForAll()
        {
            using (var session = LoggedIn())
            {
                eMaxDevicesForUserChangeResult? userResult = null;
                eMaxDevicesForAllUsersChangeResult? allResult = null;
                session.Api.OnMaxDevicesPerUserChanged += r => userResult = r;
                session.Api.OnMaxDevicesForAllUsersChanged += r => allResult = r;

                Assert.True(session.Api.MaxDevicesForAllUsersChange(7));
                // Each request waits for its reply before the next is sent, so the global limit is
                // set before Anna's own limit.
                Assert.True(session.Pump(() => allResult != null));
                // unchecked((uint)-1) is uint.MaxValue, 4294967295.
                Assert.True(session.Api.MaxDevicesPerUserChange(Anna, unchecked((uint)-1)));
                Assert.True(session.Pump(() => userResult != null));

                Assert.Equal(eMaxDevicesForAllUsersChangeResult.SUCCESS, allResult);
                Assert.Equal(eMaxDevicesForUserChangeResult.SUCCESS, userResult);
                // Anna reads back uint.MaxValue, set after the global change, while Bob, given no
                // limit of his own in this test, reads back 7.
                Assert.Equal(uint.MaxValue, UserInfo(session, Anna).MaxDevicesCount);
                Assert.Equal(7u, UserInfo(session, Bob).MaxDevicesCount);
            }
        }

        [Fact]
        public void RegisteredUsersListsEveryEmail()
        {
            using (var session = LoggedIn())
            {
                string[] emails = null;
                session.Api.OnUsersRegisteredReceived += (r, e) => emails = e;

                Assert.True(session.Api.LoadUsers());

                Assert.True(session.Pump(() => emails != null));
                // Emails come back in the order of the user lines in Users.
                Assert.Equal(new[] { Anna, Bob }, emails);
            }
        }

        [Fact]
        public void UserInfoIsReadWithDevicesAppsAndBlockedState()
        {
            using (var session = LoggedIn())
            {
                eViewModelUser user = UserInfo(session, Anna);

                Assert.Equal(Anna, user.Email);
                Assert.Equal(eUserType.INTERNAL, user.UserType);
                Assert.Equal("+15550001", user.PhoneNumber);
                Assert.Equal(eRegistrationState.REGISTERED, user.RegistrationState);
                // Devices come back in the order of their device lines.
                Assert.Equal(new[] { "dev-a1", "dev-a2" }, user.DeviceList.Select(d => d.DeviceInfo));
                eViewModelUserDevice laptop = user.DeviceList[0], phone = user.DeviceList[1];
                Assert.Equal(("Anna laptop", "Office", false, eDeviceType.PC), (laptop.Name, laptop.Description, laptop.IsBlocked, laptop.DeviceType));
                // The phone, dev-a2, is blocked in the seeded data.
                Assert.Equal((true, eDeviceType.MOBILE), (phone.IsBlocked, phone.DeviceType));
                // LastAuthDate is the app line's timestamp, 1700000100, converted to local time.
                Assert.Equal((eOsType.ANDROID, eAppType.MOBILE_CLIENT, Local(1700000100)),
                    (phone.Apps.Single().OsType, phone.Apps.Single().AppType, phone.Apps.Single().LastAuthDate));
            }
        }

        [Fact]
        public void BlockUnblockAndDeleteHandBackTheirUserAndDevice()
        {
            using (var session = LoggedIn())
            {
                var results = new List<string>();
                session.Api.OnDeviceBlock += (e, d, r) => results.Add("block " + e + " " + d + " " + r);
                session.Api.OnDeviceUnBlock += (e, d, r) => results.Add("unblock " + e + " " + d + " " + r);
                // OnDeviceDelete passes the result first, unlike block and unblock, so this
                // handler reorders its arguments to produce the same text format.
                session.Api.OnDeviceDelete += (r, e, d) => results.Add("delete " + e + " " + d + " " + r);

                Assert.True(session.Api.BlockDevice(Anna, "dev-a1"));
                // dev-a2 is already blocked in the data, and unblocking it succeeds.
                Assert.True(session.Api.UnBlockDevice(Anna, "dev-a2"));
                // An unknown device id gives FAIL_USER_DEVICE_NOT_FOUND, not a user-level error.
                Assert.True(session.Api.UnBlockDevice(Anna, "dev-x"));
                Assert.True(session.Api.DeleteDevice(Anna, "dev-a2"));

                Assert.True(session.Pump(() => results.Count == 4));
                Assert.Equal(new[] { "block anna@acme.test dev-a1 SUCCESS", "unblock anna@acme.test dev-a2 SUCCESS",
                    "unblock anna@acme.test dev-x FAIL_USER_DEVICE_NOT_FOUND", "delete anna@acme.test dev-a2 SUCCESS" }, results);
                // After dev-a2 is deleted only the laptop remains, and it is still blocked by the
                // first call.
                eViewModelUserDevice laptop = UserInfo(session, Anna).DeviceList.Single();
                Assert.True(laptop.IsBlocked);
            }
        }

        [Fact]
        public void StatisticsArriveInBatchesWithinTheRange()
        {
            using (var session = LoggedIn())
            {
                var batches = new List<(List<eViewModelEvent> events, eUsersEventsLoadResult result, ulong total, bool isLast)>();
                session.Api.OnUsersActivityInfoGot += (e, r, t, l) => batches.Add((e, r, t, l));

                Assert.True(session.Api.GetUsersActivityInfo(Local(1699990000), Local(1700010000)));

                Assert.True(session.Pump(() => batches.Any(b => b.isLast)));
                // Three events fall in the range: 1700000000, 1700003600 and 1700007200. With
                // batches of two this gives a batch of two and then a batch of one. Both batches
                // report the total of 3, and only the last is flagged.
                Assert.Equal(new[] { (2, 3ul, false), (1, 3ul, true) }, batches.Select(b => (b.events.Count, b.total, b.isLast)));
                // batches[1].events[0] is the third event overall, Bob's, because the first batch
                // holds two.
                eViewModelEvent first = batches[0].events[0], third = batches[1].events[0];
                Assert.Equal((Local(1700000000), eOfficerAPI_EventId.LOGIN, Anna, "dev-a1", eDeviceType.PC, "Windows 10", "192.0.2.10", "first"),
                    (first.Date, first.EventType, first.User.Email, first.DeviceId, first.DeviceType, first.OS, first.IP, first.Description));
                Assert.Equal((eOfficerAPI_EventId.DEVICE_BLOCKED, eDeviceType.MOBILE, "third|with bar"), (third.EventType, third.DeviceType, third.Description));
            }
        }

        [Fact]
        public void StatisticsOfARangeThatEndsBeforeItStartsFail()
        {
            using (var session = LoggedIn())
            {
                eUsersEventsLoadResult? result = null;
                List<eViewModelEvent> events = null;
                session.Api.OnUsersActivityInfoGot += (e, r, t, l) => { result = r; events = e; };

                // The range is given end first, starting at 1700010000 and ending at 1699990000.
                Assert.True(session.Api.GetUsersActivityInfo(Local(1700010000), Local(1699990000)));

                Assert.True(session.Pump(() => result != null));
                Assert.Equal(eUsersEventsLoadResult.FAIL_BY_CLIENT_INVALID_DATETIME, result);
                // The failure still comes with an empty list, not null, so a handler can iterate
                // it without a null check.
                Assert.Empty(events);
            }
        }
    }
}
