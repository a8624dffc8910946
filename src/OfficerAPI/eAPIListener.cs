/*
 * Declares the interop surface for a native session library: Cdecl delegate types that native code
 * calls back, plain managed delegate types for in-process notifications, and eNativeMethods with
 * the P/Invoke entry points. A session is created by passing sixteen callbacks to SessionCreate,
 * and every later session call takes an int officerSessionsId first. Each call that returns an int
 * has a callback carrying an int _requestId, while the login, password, all-users limit and kick
 * callbacks carry no id. Most text goes out as a byte array plus its byte count, so the caller
 * chooses the encoding.
 */
using synoVio.Enums;
using synoVio.ViewModel.Entities;
using synoVio.ViewModel.Pages.UserEventsPage;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace synoVio.OfficerAPI
{
    /// <summary>
    /// Implementers wire up and release their handlers through this pair; the interface itself
    /// fixes no order between the two calls.
    /// </summary>
    internal interface IAPIListener
    {
        void AttachAPICallbacks();
        void DetachAPICallbacks();
    }

    /// <summary>
    /// Each delegate marked UnmanagedFunctionPointer(Cdecl) can be passed to native code as a
    /// function pointer. That pointer stays valid only while the managed delegate object is
    /// reachable, so whoever passes a delegate must keep a reference to it for as long as native
    /// code may call it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnConnectionHandler(eConnectionState _result);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnLogInHandler(eAppUserType _userType, eLoginResult _result, ulong _utcTimeSessionEnd);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnSessionTimeExpiredHandler();
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnSessionTimeEndChangedHandler(ulong _utcTimeSessionEnd);
    /// <summary>
    /// The string parameter is copied from a native char pointer into a new managed string, using
    /// the default ANSI conversion.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnSessionKickHandler(string _address);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnOfficerPasswordChangeHandler(eOfficerPasswordChangeResult _result);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAdminPasswordChangeHandler(eAdminPasswordChangeResult _result);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIUserPasswordChangeHandler(eUserPasswordChangeResult _result, int _requestId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIExternalUserPhoneNumberChangedHandler(eExternalUserPhoneNumberChangeResult _result, int _requestId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnMaxDevicesForAllUsersChangedHandler(eMaxDevicesForAllUsersChangeResult _result);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIMaxDevicesPerUserChangedHandler(eMaxDevicesForUserChangeResult _result, int _requestId);
    /// <summary>
    /// The user data pointer refers to native memory for an eUserData; read it during the callback,
    /// because nothing keeps it valid after the callback returns.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIUserInfoGotHandler(eUserInfoLoadResult _result, int _requestId, System.IntPtr _userData);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnUserDeviceLoginPermissionSetHandler(eUserDeviceLoginPermissionSetResult _result, int _requestId);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIDeviceDeleteResultHandler(eUserDeviceDeleteResult _result, int _requestId);
    /// <summary>
    /// _totalEventsSize is a pointer-sized IntPtr, which is 4 bytes in a 32-bit process and 8 bytes
    /// in a 64-bit one. _isLast is marshaled as a single byte, and _eventList stays a raw pointer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIUsersStatisticsGotHandler(eUsersEventsLoadResult _result, int _requestId, System.IntPtr _totalEventsSize, [MarshalAs(UnmanagedType.I1)] bool _isLast, System.IntPtr _eventList);
    /// <summary>
    /// SizeParamIndex = 3 counts parameters from zero, so the array length comes from _valueCount.
    /// For example, with _valueCount 4 the marshaler builds a four-element string[] from four char
    /// pointers. Reordering the parameters would make the index point at the wrong one.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OnAPIUsersRegisteredReceivedHandler(eUsersRegisteredResult _result, int _requestId, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPStr, SizeParamIndex = 3)] string[] _emails, int _valueCount);

    /// <summary>
    /// None of the delegates from here on carries UnmanagedFunctionPointer, appears in
    /// SessionCreate, or has a _requestId. In place of ids they use managed types such as emails,
    /// view models and lists.
    /// </summary>
    internal delegate void OnUserInfoGotHandler(eUserInfoLoadResult _result, string _email, eViewModelUser _userVM);
    internal delegate void OnUserPasswordChangeHandler(eUserPasswordChangeResult _result);
    internal delegate void OnExternalUserPhoneNumberChangedHandler(eExternalUserPhoneNumberChangeResult _result);
    internal delegate void OnMaxDevicesPerUserChangedHandler(eMaxDevicesForUserChangeResult _result);
    internal delegate void OnDeviceBlockHandler(string _email, string _deviceInfo, eUserDeviceLoginPermissionSetResult _result);
    internal delegate void OnDeviceUnBlockHandler(string _email, string _deviceInfo, eUserDeviceLoginPermissionSetResult _result);
    internal delegate void OnDeviceDeleteResultHandler(eUserDeviceDeleteResult _result, string _email, string _deviceInfo);
    /// <summary>
    /// Carries a ulong _totalCount where the native callback passes a pointer-sized IntPtr, and a
    /// List of view-model events in place of the raw _eventList pointer.
    /// </summary>
    internal delegate void OnUsersActivityInfoGotHandler(List<eViewModelEvent> _events, eUsersEventsLoadResult _result, ulong _totalCount, bool _isLast);
    internal delegate void OnUsersRegisteredReceivedHandler(eUsersRegisteredResult _result, string[] _emails);

    /// <summary>
    /// Each extern method is bound on its first call, when the DLL is loaded and the entry point is
    /// looked up. A missing file therefore raises DllNotFoundException, and a missing export raises
    /// EntryPointNotFoundException, at that call rather than at startup.
    /// </summary>
    internal static class eNativeMethods
    {
        private const string LIBRARY_PATH = "officer_api.dll";
        /// <summary>
        /// The I1 return attribute reads one byte as the bool; without it, the default four-byte
        /// BOOL would be read.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Init")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern System.Boolean Init();

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Done")]
        public static extern void Done();

        /// <summary>
        /// The sixteen callbacks must be given in exactly this order, and the call returns an int.
        /// Native code keeps only the function pointers, so all sixteen delegate instances must
        /// stay referenced while the session can still call them.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_SessionCreate")]
        public static extern int SessionCreate(
              OnConnectionHandler onConnection
            , OnLogInHandler onOfficerAuthed
            , OnSessionTimeExpiredHandler onSessionTimeExpired
            , OnSessionTimeEndChangedHandler onSessionTimeEndChanged
            , OnSessionKickHandler onSessionKick
            , OnOfficerPasswordChangeHandler onOfficerPasswordChanged
            , OnAdminPasswordChangeHandler onAdminPasswordChanged
            , OnAPIUserPasswordChangeHandler onUserPasswordChanged
            , OnAPIExternalUserPhoneNumberChangedHandler onUserPhoneNumberChanged
            , OnMaxDevicesForAllUsersChangedHandler onMaxDevicesAllUserChanged
            , OnAPIMaxDevicesPerUserChangedHandler onMaxDevicesPerUserChanged
            , OnAPIUserInfoGotHandler onAPIUserInfoGot
            , OnUserDeviceLoginPermissionSetHandler onUserDeviceLoginPermissionSet
            , OnAPIDeviceDeleteResultHandler onDeviceDeleteResult
            , OnAPIUsersStatisticsGotHandler onAPIUsersStatisticsGot
            , OnAPIUsersRegisteredReceivedHandler onUsersRegisteredReceive
            );


        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_SessionDestroy")]
        public static extern void SessionDestroy(int officerSessionsId);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_Logout")]
        public static extern void LogOut(int officerSessionsId);

        /// <summary>
        /// Each text argument is a byte array paired with a ulong byte count; for example, a
        /// password encoded to 8 bytes goes with passwordSize 8. This one-byte bool is separate
        /// from the eLoginResult that OnLogInHandler carries.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_Login")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern System.Boolean OfficerLogin(int officerSessionsId, byte[] serviceName, ulong serviceNameSize, byte[] keysFilePath, ulong keysFilePathSize, eAppUserType userType, byte[] password, ulong passwordSize);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_OfficerPasswordChange")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern System.Boolean OfficerPasswordChange(int officerSessionsId, byte[] newPassword, ulong newPasswordSize);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_AdminPasswordChange")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern System.Boolean AdminPasswordChange(int officerSessionsId, byte[] newPassword, ulong newPasswordSize);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_UserPasswordChange")]
        public static extern int UserPasswordChange(int officerSessionsId, byte[] email, ulong emailSize, byte[] newPassword, ulong newPasswordSize);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_ExternalUserPhoneNumberChange")]
        public static extern int ExternalUserPhoneNumberChanger(int officerSessionsId, byte[] email, ulong emailSize, byte[] newPhoneNumber, ulong newPhoneNumberSize);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_MaxDevicesForUserChange")]
        public static extern int MaxDevicesPerUserChange(int officerSessionsId, byte[] email, ulong emailSize, uint maxDevicesPerUser);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_MaxDevicesForAllUsersChange")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool MaxDevicesForAllUsersChange(int officerSessionsId, uint maxDevicesPerUser);

        /// <summary>
        /// Unlike the other calls, address is a string; because no CharSet is given, it is
        /// marshaled as a null-terminated ANSI char pointer.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_SessionKick")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool SessionKick(int officerSessionsId, string address);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_OnUiActivity")]
        public static extern void OnUiActivity(int officerSessionsId);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_UserInfoGet")]
        public static extern int UserInfoGet(int officerSessionsId, byte[] email, ulong emailSize);

        /// <summary>
        /// isLoginPermitted has no MarshalAs, so it is passed as the default four-byte BOOL, while
        /// eDeviceData.isLoginPermitted is one byte.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_UserDeviceLoginPermissionSet")]
        public static extern int SetUserDeviceLoginPermission(int officerSessionsId, byte[] email, ulong emailSize, byte[] deviceInfo, ulong deviceInfoSize, bool isLoginPermitted);

        /// <summary>
        /// Both timestamps are unsigned 64-bit values, and the matching callback is
        /// OnAPIUsersStatisticsGotHandler with its int _requestId.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_ReceiveStatistics")]
        public static extern int GetUsersStatistics(int officerSessionsId, ulong timestampFrom, ulong timestampTo);

        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_UserDeviceDelete")]
        public static extern int UserDeviceDelete(int officerSessionsId, byte[] email, ulong emailSize, byte[] deviceInfo, ulong deviceInfoSize);

        /// <summary>
        /// Takes only the session id; the email list comes back through
        /// OnAPIUsersRegisteredReceivedHandler, sized by _valueCount.
        /// </summary>
        [DllImport(LIBRARY_PATH, CallingConvention = CallingConvention.Cdecl, EntryPoint = "OfficerAPI_Session_ReceiveUsersRegistered")]
        public static extern int ReceiveUsersRegistered(int officerSessionsId);
    }
}
