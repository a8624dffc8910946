/*
 * Keeps a single native officer_api session, sends requests into it, and turns the session's
 * callbacks into events posted to the synchronization context captured at construction. A request
 * whose native call returns a positive id is remembered under that id with the e-mail and device
 * it concerns. When the result for that id arrives, the handler can tell listeners which user or
 * device it belongs to, and TakeRequest removes the entry. Data behind native pointers is read
 * inside the callback itself, before posting. GetInstance creates the control lazily; Dispose
 * destroys the session, shuts the library down and clears the instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using synoVio.Enums;
using synoVio.Utils;
using synoVio.ViewModel.Entities;
using synoVio.ViewModel.Pages.UserEventsPage;

namespace synoVio.OfficerAPI
{
    /// <summary>
    /// The program's one link to officer_api: one native session for the program's life, its
    /// requests, and its callbacks raised as events on the thread that created this control.
    /// </summary>
    internal class eOfficerAPIControl : IDisposable
    {
        /// <summary>
        /// What a request was about, kept under its request id until the result arrives.
        /// </summary>
        private class eRequest
        {
            /// <summary>
            /// The e-mail the request was made for. It is handed back to listeners with the result,
            /// and for user info it becomes the loaded user's e-mail.
            /// </summary>
            internal string Email;
            /// <summary>
            /// The device string sent with block, unblock and delete requests; null for all other
            /// requests.
            /// </summary>
            internal string DeviceInfo;
            /// <summary>
            /// Set from the negated login permission in SetLoginPermission, so true means a block
            /// request; onLoginPermissionSet uses it to choose between OnDeviceBlock and
            /// OnDeviceUnBlock.
            /// </summary>
            internal bool IsBlock;
        }

        /// <summary>
        /// Set by the first GetInstance and cleared by Dispose.
        /// </summary>
        private static eOfficerAPIControl instance;
        /// <summary>
        /// If the control is created on the UI thread, this is the dispatcher's context and every
        /// event is raised there. If there is no current context, the plain SynchronizationContext
        /// posts work to the thread pool instead.
        /// </summary>
        private readonly SynchronizationContext context;
        /// <summary>
        /// Returned by SessionCreate and passed to every native call this class makes.
        /// </summary>
        private readonly int sessionId;
        /// <summary>
        /// Pending requests by id: Keep adds an entry, TakeRequest removes it, and OnDisconnected
        /// empties the whole table.
        /// </summary>
        private readonly Dictionary<int, eRequest> requests = new Dictionary<int, eRequest>();
        /// <summary>
        /// Changed only by a successful login. Before any login it holds the enum's zero value,
        /// OFFICER.
        /// </summary>
        private eAppUserType loggedInUserType;

        // Native code keeps these for the session's life, so they are held here.
        private readonly OnConnectionHandler onConnection;
        private readonly OnLogInHandler onLogIn;
        private readonly OnSessionTimeExpiredHandler onSessionTimeExpired;
        private readonly OnSessionTimeEndChangedHandler onSessionTimeEndChanged;
        private readonly OnSessionKickHandler onSessionKick;
        private readonly OnOfficerPasswordChangeHandler onOfficerPasswordChange;
        private readonly OnAdminPasswordChangeHandler onAdminPasswordChange;
        private readonly OnAPIUserPasswordChangeHandler onUserPasswordChange;
        private readonly OnAPIExternalUserPhoneNumberChangedHandler onPhoneNumberChanged;
        private readonly OnMaxDevicesForAllUsersChangedHandler onMaxDevicesForAllUsersChanged;
        private readonly OnAPIMaxDevicesPerUserChangedHandler onMaxDevicesPerUserChanged;
        private readonly OnAPIUserInfoGotHandler onUserInfoGot;
        private readonly OnUserDeviceLoginPermissionSetHandler onLoginPermissionSet;
        private readonly OnAPIDeviceDeleteResultHandler onDeviceDelete;
        private readonly OnAPIUsersStatisticsGotHandler onStatisticsGot;
        private readonly OnAPIUsersRegisteredReceivedHandler onUsersRegistered;

        /// <summary>
        /// Listeners are called from the posted actions below, on the captured context's thread.
        /// </summary>
        internal event OnConnectionHandler OnConnectionStateChanged;
        internal event OnLogInHandler OnLogIn;
        internal event OnSessionTimeExpiredHandler OnSessionTimeExpired;
        internal event OnSessionTimeEndChangedHandler OnSessionTimeEndChanged;
        internal event OnSessionKickHandler OnSessionKick;
        internal event OnOfficerPasswordChangeHandler OnOfficerPasswordChange;
        internal event OnUserPasswordChangeHandler OnUserPasswordChanged;
        internal event OnExternalUserPhoneNumberChangedHandler OnExternalPhoneNumberChanged;
        internal event OnMaxDevicesForAllUsersChangedHandler OnMaxDevicesForAllUsersChanged;
        internal event OnMaxDevicesPerUserChangedHandler OnMaxDevicesPerUserChanged;
        internal event OnUserInfoGotHandler OnUserInfoGot;
        internal event OnUsersRegisteredReceivedHandler OnUsersRegisteredReceived;
        internal event OnDeviceBlockHandler OnDeviceBlock;
        internal event OnDeviceUnBlockHandler OnDeviceUnBlock;
        internal event OnDeviceDeleteResultHandler OnDeviceDelete;
        internal event OnUsersActivityInfoGotHandler OnUsersActivityInfoGot;

        /// <summary>
        /// The first call also initializes the library and opens the session. If Init fails, the
        /// constructor throws, nothing is stored, and a later call tries again.
        /// </summary>
        internal static eOfficerAPIControl GetInstance()
        {
            return instance ?? (instance = new eOfficerAPIControl());
        }

        private eOfficerAPIControl()
        {
            context = SynchronizationContext.Current ?? new SynchronizationContext();

            // Every handler hands its work to Post, so listeners run on the context's thread
            // whichever thread the library calls from.
            onConnection = _state => Post(() => OnConnectionStateChanged?.Invoke(_state));
            onLogIn = (_userType, _result, _end) => Post(() =>
            {
                // A failed login keeps the role of the previous successful one.
                if (_result == eLoginResult.SUCCESS)
                {
                    loggedInUserType = _userType;
                }
                OnLogIn?.Invoke(_userType, _result, _end);
            });
            onSessionTimeExpired = () => Post(() => OnSessionTimeExpired?.Invoke());
            onSessionTimeEndChanged = _end => Post(() => OnSessionTimeEndChanged?.Invoke(_end));
            onSessionKick = _address => Post(() => OnSessionKick?.Invoke(_address));
            // The admin handler that follows converts its result by name with Enum.Parse. Each
            // eAdminPasswordChangeResult name must therefore also exist in
            // eOfficerPasswordChangeResult, or the parse throws inside the posted action.
            onOfficerPasswordChange = _result => Post(() => OnOfficerPasswordChange?.Invoke(_result));
            // The officer password page serves both roles; an administrator's change is reported
            // the same way.
            onAdminPasswordChange = _result => Post(() => OnOfficerPasswordChange?.Invoke(
                (eOfficerPasswordChangeResult)Enum.Parse(typeof(eOfficerPasswordChangeResult), _result.ToString())));
            onUserPasswordChange = (_result, _requestId) => Post(() =>
            {
                // The result carries no e-mail, so the kept entry is only dropped.
                TakeRequest(_requestId);
                OnUserPasswordChanged?.Invoke(_result);
            });
            onPhoneNumberChanged = (_result, _requestId) => Post(() =>
            {
                TakeRequest(_requestId);
                OnExternalPhoneNumberChanged?.Invoke(_result);
            });
            onMaxDevicesForAllUsersChanged = _result => Post(() => OnMaxDevicesForAllUsersChanged?.Invoke(_result));
            onMaxDevicesPerUserChanged = (_result, _requestId) => Post(() =>
            {
                TakeRequest(_requestId);
                OnMaxDevicesPerUserChanged?.Invoke(_result);
            });
            // The user data is turned into a view model on the calling thread, and ToUser gets a
            // null e-mail. The e-mail is filled in from the kept request once the work is posted.
            onUserInfoGot = (_result, _requestId, _userData) =>
            {
                // The user data is read now: it is valid only during this call.
                eViewModelUser user = _result == eUserInfoLoadResult.SUCCESS ? eMarshaller.ToUser(null, _userData) : null;
                Post(() =>
                {
                    eRequest request = TakeRequest(_requestId);
                    // A result whose id has no entry, for example after OnDisconnected, raises no
                    // event at all.
                    if (request != null)
                    {
                        if (user != null)
                        {
                            user.Email = request.Email;
                        }
                        OnUserInfoGot?.Invoke(_result, request.Email, user);
                    }
                });
            };
            onLoginPermissionSet = (_result, _requestId) => Post(() =>
            {
                eRequest request = TakeRequest(_requestId);
                // Same rule as for user info: an unpaired result is dropped without an event.
                if (request == null)
                {
                    return;
                }
                if (request.IsBlock)
                {
                    OnDeviceBlock?.Invoke(request.Email, request.DeviceInfo, _result);
                }
                else
                {
                    OnDeviceUnBlock?.Invoke(request.Email, request.DeviceInfo, _result);
                }
            });
            onDeviceDelete = (_result, _requestId) => Post(() =>
            {
                eRequest request = TakeRequest(_requestId);
                if (request != null)
                {
                    OnDeviceDelete?.Invoke(_result, request.Email, request.DeviceInfo);
                }
            });
            // Events may come in several calls for one request. Each call raises
            // OnUsersActivityInfoGot with its own part, and the entry is removed only with the
            // part marked last.
            onStatisticsGot = (_result, _requestId, _totalEventsSize, _isLast, _eventList) =>
            {
                List<eViewModelEvent> events = eMarshaller.ToEvents(_eventList);
                // The total arrives as a pointer-sized integer; it is widened to 64 bits and then
                // reinterpreted as unsigned.
                ulong total = (ulong)_totalEventsSize.ToInt64();
                Post(() =>
                {
                    if (_isLast)
                    {
                        TakeRequest(_requestId);
                    }
                    OnUsersActivityInfoGot?.Invoke(events, _result, total, _isLast);
                });
            };
            onUsersRegistered = (_result, _requestId, _emails, _valueCount) =>
            {
                // A null array becomes an empty one, so listeners always get an array they can
                // enumerate.
                string[] emails = _emails ?? new string[0];
                Post(() =>
                {
                    TakeRequest(_requestId);
                    OnUsersRegisteredReceived?.Invoke(_result, emails);
                });
            };

            // The library must be initialized before a session can be created; on failure the
            // constructor throws.
            if (!eNativeMethods.Init())
            {
                throw new InvalidOperationException("officer_api could not be initialized");
            }
            // The sixteen delegates are passed in the order the native signature lists them. The
            // fields above keep them alive for as long as the session lasts.
            sessionId = eNativeMethods.SessionCreate(onConnection, onLogIn, onSessionTimeExpired, onSessionTimeEndChanged,
                onSessionKick, onOfficerPasswordChange, onAdminPasswordChange, onUserPasswordChange, onPhoneNumberChanged,
                onMaxDevicesForAllUsersChanged, onMaxDevicesPerUserChanged, onUserInfoGot, onLoginPermissionSet,
                onDeviceDelete, onStatisticsGot, onUsersRegistered);
        }

        /// <summary>
        /// Runs a callback's work on the thread that created this control.
        /// </summary>
        private void Post(Action _action)
        {
            // Post queues the action and returns at once; the state argument is unused.
            context.Post(_ => _action(), null);
        }

        /// <summary>
        /// Returns null for an unknown id. The entry is removed, so a second result with the same
        /// id also gets null.
        /// </summary>
        private eRequest TakeRequest(int _requestId)
        {
            if (requests.TryGetValue(_requestId, out eRequest request))
            {
                requests.Remove(_requestId);
            }
            return request;
        }

        /// <summary>
        /// Keeps what a started request (a positive id) was about.
        /// </summary>
        private bool Keep(int _requestId, string _email = null, string _deviceInfo = null, bool _isBlock = false)
        {
            // A zero or negative id means no request was started: nothing is kept and the caller
            // gets false.
            if (_requestId <= 0)
            {
                return false;
            }
            // The indexer replaces any older entry under the same id.
            requests[_requestId] = new eRequest { Email = _email, DeviceInfo = _deviceInfo, IsBlock = _isBlock };
            return true;
        }

        /// <summary>
        /// The byte arrays are sent with their lengths. No request id is involved; the outcome
        /// arrives through OnLogIn.
        /// </summary>
        internal bool LogIn(byte[] _serviceName, byte[] _keysPath, eAppUserType _userType, byte[] _password)
        {
            return eNativeMethods.OfficerLogin(sessionId, _serviceName, (ulong)_serviceName.Length,
                _keysPath, (ulong)_keysPath.Length, _userType, _password, (ulong)_password.Length);
        }

        internal void LogOut()
        {
            eNativeMethods.LogOut(sessionId);
        }

        /// <summary>
        /// The native call is chosen by the role of the last successful login, so an administrator
        /// reaches AdminPasswordChange.
        /// </summary>
        internal bool OfficerPasswordChange(byte[] _newPassword)
        {
            if (loggedInUserType == eAppUserType.ADMIN)
            {
                return eNativeMethods.AdminPasswordChange(sessionId, _newPassword, (ulong)_newPassword.Length);
            }
            return eNativeMethods.OfficerPasswordChange(sessionId, _newPassword, (ulong)_newPassword.Length);
        }

        internal bool UserPasswordChange(string _email, string _newPassword)
        {
            byte[] email = _email.ToAnsi();
            byte[] password = _newPassword.ToAnsi();
            // The e-mail is converted to ANSI bytes for the native call but kept as the original
            // string for pairing the result.
            return Keep(eNativeMethods.UserPasswordChange(sessionId, email, (ulong)email.Length, password, (ulong)password.Length), _email);
        }

        internal bool UserPhoneNumberChange(string _email, string _phoneNumber)
        {
            byte[] email = _email.ToAnsi();
            byte[] phone = _phoneNumber.ToAnsi();
            return Keep(eNativeMethods.ExternalUserPhoneNumberChanger(sessionId, email, (ulong)email.Length, phone, (ulong)phone.Length), _email);
        }

        internal bool MaxDevicesPerUserChange(string _email, uint _maxDevices)
        {
            byte[] email = _email.ToAnsi();
            return Keep(eNativeMethods.MaxDevicesPerUserChange(sessionId, email, (ulong)email.Length, _maxDevices), _email);
        }

        /// <summary>
        /// Not kept: this result's callback carries no request id.
        /// </summary>
        internal bool MaxDevicesForAllUsersChange(uint _maxDevices)
        {
            return eNativeMethods.MaxDevicesForAllUsersChange(sessionId, _maxDevices);
        }

        internal bool LoadUsers()
        {
            // Kept without an e-mail; its handler only removes the entry.
            return Keep(eNativeMethods.ReceiveUsersRegistered(sessionId));
        }

        internal bool GetUserInfo(string _email)
        {
            byte[] email = _email.ToAnsi();
            return Keep(eNativeMethods.UserInfoGet(sessionId, email, (ulong)email.Length), _email);
        }

        internal bool BlockDevice(string _email, string _deviceInfo)
        {
            // Blocking means setting the login permission to false.
            return SetLoginPermission(_email, _deviceInfo, false);
        }

        internal bool UnBlockDevice(string _email, string _deviceInfo)
        {
            return SetLoginPermission(_email, _deviceInfo, true);
        }

        private bool SetLoginPermission(string _email, string _deviceInfo, bool _isLoginPermitted)
        {
            byte[] email = _email.ToAnsi();
            byte[] device = _deviceInfo.ToAnsi();
            int requestId = eNativeMethods.SetUserDeviceLoginPermission(sessionId, email, (ulong)email.Length, device, (ulong)device.Length, _isLoginPermitted);
            // IsBlock is the opposite of the permission sent, which tells the result handler which
            // event to raise.
            return Keep(requestId, _email, _deviceInfo, !_isLoginPermitted);
        }

        internal bool DeleteDevice(string _email, string _deviceInfo)
        {
            byte[] email = _email.ToAnsi();
            byte[] device = _deviceInfo.ToAnsi();
            return Keep(eNativeMethods.UserDeviceDelete(sessionId, email, (ulong)email.Length, device, (ulong)device.Length), _email, _deviceInfo);
        }

        /// <summary>
        /// Events from _from up to, not including, _to (local times).
        /// </summary>
        internal bool GetUsersActivityInfo(DateTime _from, DateTime _to)
        {
            // Both times go through ToUniversalTime before they are counted in seconds, and a time
            // before 1970 becomes 0.
            return Keep(eNativeMethods.GetUsersStatistics(sessionId,
                eTimeUtils.ConvertToUnixTimestamp(_from), eTimeUtils.ConvertToUnixTimestamp(_to)));
        }

        /// <summary>
        /// Tells the session that the user is at work, which moves its end.
        /// </summary>
        internal void OnUiActivity()
        {
            // The call has no result callback.
            eNativeMethods.OnUiActivity(sessionId);
        }

        /// <summary>
        /// Results of requests from the ended session are no longer paired.
        /// </summary>
        internal void OnDisconnected()
        {
            // After this, results for the old ids find no entry. User info, block, unblock and
            // delete results are then dropped, while the other handlers still raise their events.
            requests.Clear();
        }

        public void Dispose()
        {
            // The session is destroyed before the library is shut down. Clearing the instance
            // makes the next GetInstance call Init and create a new session.
            eNativeMethods.SessionDestroy(sessionId);
            eNativeMethods.Done();
            instance = null;
        }
    }
}
