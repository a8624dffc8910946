/*
 * Backs a WPF page on which an officer browses registered user accounts, filters them by a typed
 * account-name fragment, and blocks, unblocks or deletes a selected user's devices. Requests go
 * out through apiControl, whose calls return whether a request was sent, and results come back
 * through the events subscribed in AttachAPICallbacks, matched to rows by email and device info.
 * The account list, each user's details and each device have their own load or processing state.
 * That state is set when a request goes out and reset by the matching handler. Handlers drop
 * responses for rows that are gone, and most also drop them for rows not in the expected state.
 * Device results become localized status text that stays until the selection, the shown account or
 * the filter changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using xLocalization;
using synoVio;
using synoVio.Enums;
using synoVio.ViewModel.Entities;
using synoVio.ViewModel.Pages.UserInfoPage;
using synoVio.Utils;

namespace synoVio.ViewModel
{
    /// <summary>
    /// Page view model for officers; it keeps no lock, so handlers and commands are expected on the
    /// same thread as the bindings.
    /// </summary>
    internal class eViewModelUserInfoPage : eAbstractPage
    {
        #region Internal methods
        internal eViewModelUserInfoPage(ResourceDictionary _resources) : base(_resources)
        {
            // A localization uid, not display text; resolving it is left to whatever consumes
            // TitleUid.
            TitleUid = eUid.USER_INFO_PAGE_TITLE;
        }
        #endregion

        #region eAbstractPage override
        /// <summary>
        /// Resets the page so that the next OnPageOpened loads the account list again.
        /// </summary>
        public override void Clear()
        {
            ClearState();

            InputAccountName = null;

            // Cleared before DeviceStateChangedResult is set, so the text refresh that setter
            // triggers finds no current user and leaves the text empty.
            CurrentUser = null;

            DeviceStateChangedResult = eUserDeviceInteractionReason.SUCCESS;

            // Going through the setter rebuilds UserListView from the null list.
            UserList = null;

            UserListCount = 0;

            // Assigned after null; each assignment passes through the setter, which hides the
            // result text and refreshes the filter if the value differs.
            InputAccountName = string.Empty;

            LoadDataState = eUsersLoadState.NOT_LOADED;
        }
        /// <summary>
        /// Each handler added here must be removed in DetachAPICallbacks; attaching twice without
        /// detaching would run every handler twice per event.
        /// </summary>
        public override void AttachAPICallbacks()
        {
            apiControl.OnUserInfoGot += OnUserInfoGotResult;
            apiControl.OnUsersRegisteredReceived += OnUsersRegisteredReceived;
            apiControl.OnDeviceBlock += OnDeviceBlockResult;
            apiControl.OnDeviceUnBlock += OnDeviceUnBlockResult;
            apiControl.OnDeviceDelete += OnUserDeviceDelete;
        }
        public override void DetachAPICallbacks()
        {
            apiControl.OnUserInfoGot -= OnUserInfoGotResult;
            apiControl.OnUsersRegisteredReceived -= OnUsersRegisteredReceived;
            apiControl.OnDeviceBlock -= OnDeviceBlockResult;
            apiControl.OnDeviceUnBlock -= OnDeviceUnBlockResult;
            apiControl.OnDeviceDelete -= OnUserDeviceDelete;
        }
        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            // Only officers see this page; every other user type returns false.
            return _userType == eAppUserType.OFFICER;
        }
        public override void RefreshLocalization()
        {
            // Only the device result text is resolved here; LoadDataResultUid stays a uid and
            // needs no refresh.
            RefreshDeviceStateChangedResult();
        }
        public override void OnPageOpened()
        {
            base.OnPageOpened();

            // A list that is LOADED, or still LOADING from an earlier request, is kept as it is,
            // so reopening the page does not refetch it.
            if ((LoadDataState == eUsersLoadState.LOADING_FAIL) || (LoadDataState == eUsersLoadState.NOT_LOADED))
                OnRequestLoadUsers();
        }
        #endregion

        #region View
        /// <summary>
        /// Hides the result text and resets the reason to SUCCESS; that setter recomputes the text
        /// every time, so stale text is cleared or rebuilt.
        /// </summary>
        private void RemoveDeviceStateResult()
        {
            DeviceStateChangedResultTextVisibility = Visibility.Collapsed;
            DeviceStateChangedResult = eUserDeviceInteractionReason.SUCCESS;           
        }
        #endregion

        #region Protected methods
        protected override string GetIconResourceName()
        {
            return "icon_devices.png";
        }
        #endregion

        #region Private methods
        private void ClearState()
        {
            DeviceStateChangedResultTextVisibility = Visibility.Collapsed;
        }
        /// <summary>
        /// Finds by exact email; the first match wins if emails repeat, and a missing list or email
        /// gives null.
        /// </summary>
        private eViewModelUser GetUser(string _email)
        {
            return UserList?.FirstOrDefault(i => i.User.Email == _email)?.User;
        }
        /// <summary>
        /// Searches the user's DeviceList, while the delete handler searches the row's Devices
        /// collection.
        /// </summary>
        private eViewModelUserDevice GetDevice(string _email, string _deviceInfo)
        {
            eViewModelUser _user = GetUser(_email);

            if (_user == null)
                return null;

            return _user.DeviceList.FirstOrDefault(i => i.DeviceInfo == _deviceInfo);
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// Only a row waiting in LOADING accepts the result, so a response arriving after a later
        /// reset or for an unknown email is ignored.
        /// </summary>
        private void OnUserInfoGotResult(eUserInfoLoadResult _result, string _email, eViewModelUser _data)
        {
            eViewModelUserRow _userRow = UserList?.FirstOrDefault(i => i.User.Email == _email);

            if ((_userRow != null) && (_userRow.User.LoadDataState == eUserInfoLoadState.LOADING))
            {
                if (_result == eUserInfoLoadResult.SUCCESS)
                {
                    _userRow.User.LoadDataState = eUserInfoLoadState.LOADED;

                    _userRow.User.InitUserData(_data);

                    _userRow.InflateUserDevices();
                }
                else
                    _userRow.User.LoadDataState = eUserInfoLoadState.LOADING_FAIL;
            }
         }
        /// <summary>
        /// The processing flag is cleared whether or not the delete succeeded, so the device can
        /// take another request.
        /// </summary>
        private void OnUserDeviceDelete(eUserDeviceDeleteResult _result, string _email, string _deviceInfo)
        {
            eViewModelUserRow _userRow = UserList?.FirstOrDefault(i => i.User.Email == _email);

            if (_userRow == null)
                return;

            eViewModelDeviceRow _deviceRow = _userRow.Devices.FirstOrDefault(i => i.Device.DeviceInfo == _deviceInfo);

            if (_deviceRow == null)
                return;

            _deviceRow.Device.DeviceStateProcessing = eDeviceStateProcessing.NONE;

            if (_result == eUserDeviceDeleteResult.SUCCESS)
            {
                // On success both the device row and, if it was selected on the shown account,
                // that selection go away, so the commands no longer target it.
                _userRow.Devices.Remove(_deviceRow);

                if ((CurrentUser == _userRow) && (CurrentUser.SelectedDevice == _deviceRow))
                    CurrentUser.SelectedDevice = null;
            }

            // Set after the processing flag and selection changes above, so the text refresh sees
            // no request in flight.
            DeviceStateChangedResult = eMarshaller.ToUserDeviceInteractionReason(_result);
            DeviceStateChangedResultTextVisibility = Visibility.Visible;
        }
        /// <summary>
        /// Responses that arrive when no list load is pending are ignored.
        /// </summary>
        private void OnUsersRegisteredReceived(eUsersRegisteredResult _result, string[] _emails)
        {
            if (LoadDataState == eUsersLoadState.LOADING)
            {
                LoadDataState = (_result == eUsersRegisteredResult.SUCCESS) ? eUsersLoadState.LOADED : eUsersLoadState.LOADING_FAIL;

                if (_result == eUsersRegisteredResult.SUCCESS)
                {
                    List<eViewModelUserRow> _userRows = new List<eViewModelUserRow>();

                    // Each email becomes one row with the same selection callback; for ["a@x",
                    // "b@x"] two rows are built and UserListCount becomes 2.
                    foreach (var i in _emails)
                        _userRows.Add(new eViewModelUserRow(new eViewModelUser(i), OnSelectedDeviceChanged));

                    // Replacing the whole collection makes the UserList setter build a fresh
                    // filtered view.
                    UserList = new System.Collections.ObjectModel.ObservableCollection<eViewModelUserRow>(_userRows);

                    // Counts every received account, not the ones the filter currently shows.
                    UserListCount = _emails.Length;
                }
            }
        }
        private void OnDeviceUnBlockResult(string _email, string _deviceInfo, eUserDeviceLoginPermissionSetResult _result)
        {
            eViewModelUserDevice _device = GetDevice(_email, _deviceInfo);

            // Only a device still marked blocked takes an unblock result, so a reply that no
            // longer matches the device's state changes nothing.
            if ((_device != null) && _device.IsBlocked)
            {
                // Cleared before DeviceStateChangedResult is set, otherwise the refresh would see
                // PROCESSING on a selected device and leave the text empty.
                _device.DeviceStateProcessing = eDeviceStateProcessing.NONE;

                if (_result == eUserDeviceLoginPermissionSetResult.SUCCESS)
                    _device.State = eDeviceState.NORMAL;

                DeviceStateChangedResult = eMarshaller.ToUserDeviceInteractionReason(_result);
                DeviceStateChangedResultTextVisibility = Visibility.Visible;
            }
        }
        private void OnDeviceBlockResult(string _email, string _deviceInfo, eUserDeviceLoginPermissionSetResult _result)
        {
            eViewModelUserDevice _device = GetDevice(_email, _deviceInfo);

            // Mirror of the unblock handler: only a device not yet blocked accepts a block result.
            if ((_device != null) && !_device.IsBlocked)
            {
                _device.DeviceStateProcessing = eDeviceStateProcessing.NONE;

                if (_result == eUserDeviceLoginPermissionSetResult.SUCCESS)
                    _device.State = eDeviceState.BLOCKED;

                DeviceStateChangedResult = eMarshaller.ToUserDeviceInteractionReason(_result);
                DeviceStateChangedResultTextVisibility = Visibility.Visible;
            }
        }

        private void OnRequestLoadUsers()
        {
            // LoadUsers reports only whether the request was sent; the list itself arrives in
            // OnUsersRegisteredReceived.
            var _success = apiControl.LoadUsers();

            LoadDataState = _success ? eUsersLoadState.LOADING : eUsersLoadState.LOADING_FAIL;
        }
        /// <summary>
        /// Requests details in every listed state, including LOADED, so each selection of an
        /// account refetches; a request already LOADING is not repeated.
        /// </summary>
        private void OnRequestLoadUserInfoIfNeed(eViewModelUserRow _user)
        {
            if ((_user.User.LoadDataState == eUserInfoLoadState.LOADING_FAIL) ||
                (_user.User.LoadDataState == eUserInfoLoadState.NOT_LOADED) ||
                (_user.User.LoadDataState == eUserInfoLoadState.LOADED))
            {
                var _success = apiControl.GetUserInfo(_user.User.Email);

                // The device selection is dropped only when a new load starts, since the device
                // rows will be rebuilt when the details arrive.
                if (_success)
                    _user.SelectedDevice = null;

                _user.User.LoadDataState = _success ? eUserInfoLoadState.LOADING : eUserInfoLoadState.LOADING_FAIL;
            }
        }
        /// <summary>
        /// Sends nothing for a device that is already blocked or has a request pending; PROCESSING
        /// is set only if the request went out, and the result handler resets it.
        /// </summary>
        private void OnRequestBlockDevice(string _email, eViewModelUserDevice _device)
        {
            if ((_device != null) && (_device.DeviceStateProcessing == eDeviceStateProcessing.NONE) && !_device.IsBlocked)
            {
                if (apiControl.BlockDevice(_email, _device.DeviceInfo)) 
                    _device.DeviceStateProcessing = eDeviceStateProcessing.PROCESSING;
            }
        }
        private void OnRequestUnBlockDevice(string _email, eViewModelUserDevice _device)
        {
            if ((_device != null) && (_device.DeviceStateProcessing == eDeviceStateProcessing.NONE) && _device.IsBlocked)
            { 
                if (apiControl.UnBlockDevice(_email, _device.DeviceInfo))
                    _device.DeviceStateProcessing = eDeviceStateProcessing.PROCESSING;
            }          
        }
        /// <summary>
        /// Unlike block and unblock, deletion is allowed in either blocked state; only a pending
        /// request stops it.
        /// </summary>
        private void OnRequestRemoveDevice(string _email, eViewModelUserDevice _device)
        {
            if ((_device != null) && (_device.DeviceStateProcessing == eDeviceStateProcessing.NONE))
            {
                if (apiControl.DeleteDevice(_email, _device.DeviceInfo))
                    _device.DeviceStateProcessing = eDeviceStateProcessing.PROCESSING;
            }        
        }
        /// <summary>
        /// Any new device selection hides the previous action's result.
        /// </summary>
        private void OnSelectedDeviceChanged(eViewModelDeviceRow _device)
        {
            RemoveDeviceStateResult();
        }
        #endregion

        #region Data loading
        private void RefreshUsersDataLoadingUid()
        {
            // LOADED and NOT_LOADED have no case, so the uid keeps its previous value in those
            // states.
            switch (LoadDataState)
            {
                case eUsersLoadState.LOADING:
                    LoadDataResultUid = eUid.USER_INFO_PAGE_USER_ACCOUNTS_RECEIVING;
                    break;
                case eUsersLoadState.LOADING_FAIL:
                    LoadDataResultUid = eUid.COMMON_FAIL_TO_LOAD_DATA;
                    break;
            }
        }
        #endregion

        #region Data changing
        /// <summary>
        /// The text stays empty while there is no shown account or the selected device's request is
        /// still in flight; a deleted device leaves no selection and still gets its text. Reasons
        /// without a case here also give an empty text.
        /// </summary>
        private void RefreshDeviceStateChangedResult()
        {
            string _uid = null;

            if ((CurrentUser != null) && (CurrentUser.SelectedDevice?.Device.DeviceStateProcessing != eDeviceStateProcessing.PROCESSING))
            {
                switch (DeviceStateChangedResult)
                {
                    case eUserDeviceInteractionReason.SUCCESS:
                        _uid = eUid.OFFICER_API__USER_DEVICE_LOGIN_PERMISSION_SET_RESULT__SUCCESS;
                        break;
                    case eUserDeviceInteractionReason.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                        _uid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;
                        break;
                    case eUserDeviceInteractionReason.FAIL_USER_DEVICE_NOT_FOUND:
                        _uid = eUid.OFFICER_API__USER_DEVICE_LOGIN_PERMISSION_SET_RESULT__FAIL_USER_DEVICE_NOT_FOUND;
                        break;
                    case eUserDeviceInteractionReason.FAIL_OFFICER_SESSION_TIMED_OUT:
                        _uid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT;
                        break;
                }
            }

            // The text is looked up in the current language each time, which is what lets
            // RefreshLocalization re-translate it.
            if (_uid != null)
                DeviceStateChangedResultText = eLocalizationService.GetInstance().GetValueById(_uid);
            else
                DeviceStateChangedResultText = string.Empty;
        }
        /// <summary>
        /// The commands call this before reading CurrentUser.SelectedDevice.Device, so neither
        /// reference is null when they pass it on.
        /// </summary>
        private bool EnsureHasSelectedDevice()
        {
            if ((CurrentUser == null) || (CurrentUser.SelectedDevice == null))
                return false;

            return true;
        }

        #endregion

        #region Data filter
        private void CreateUsersView()
        {
            // The default view belongs to the collection, so the filter set here applies wherever
            // that collection's default view is bound.
            UserListView = CollectionViewSource.GetDefaultView(UserList);

            if (UserListView != null)
            {
                // The filter reads InputAccountName at evaluation time, so its setter must call
                // Refresh for a change to take effect.
                UserListView.Filter = new Predicate<Object>(item =>
                {
                    if (!string.IsNullOrWhiteSpace(InputAccountName))
                    {
                        // Case-insensitive substring match on the trimmed input: " Ann " keeps
                        // "joanna@mail" because "ann" occurs inside it.
                        return (item as eViewModelUserRow).User.Email.IndexOf(InputAccountName.Trim(), StringComparison.InvariantCultureIgnoreCase) >= 0;
                    }

                    // Empty or whitespace-only input shows every account.
                    return true;
                });
            }
        }
        #endregion

        #region Public properties
        public ICollectionView UserListView
        {
            get
            {
                return userListView;
            }
            set
            {
                if (value != userListView)
                {
                    userListView = value;

                    OnPropertyChanged("UserListView");
                }
            }
        }
        /// <summary>
        /// Set only when a list arrives or the page is cleared.
        /// </summary>
        public int UserListCount
        {
            get
            {
                return userListCount;
            }
            private set
            {
                if (value != userListCount)
                {
                    userListCount = value;

                    OnPropertyChanged("UserListCount");
                }
            }
        }
        public System.Collections.ObjectModel.ObservableCollection<eViewModelUserRow> UserList
        {
            get
            {
                return userList;
            }
            // The view is rebuilt before "UserList" is raised, so bindings notified of the new
            // list already find its filtered view.
            set
            {
                if (value != userList)
                {
                    userList = value;

                    CreateUsersView();

                    OnPropertyChanged("UserList");
                }
            }
        }
        public string InputAccountName
        {
            get
            {
                return inputAccountName;
            }
            set
            {
                if (value != inputAccountName)
                {
                    // Typing in the filter hides the last device result text.
                    ClearState();

                    inputAccountName = value;

                    UserListView?.Refresh();

                    OnPropertyChanged("InputAccountName");
                }
            }
        }
        /// <summary>
        /// Holds a localization uid for the list's load status, not display text.
        /// </summary>
        public string LoadDataResultUid
        {
            get
            {
                return loadDataStateUid;
            }
            set
            {
                if (value != loadDataStateUid)
                {
                    loadDataStateUid = value;

                    OnPropertyChanged("LoadDataResultUid");
                }
            }
        }
        public eUsersLoadState LoadDataState
        {
            get
            {
                return loadDataState;
            }
            // The uid is updated before the change is raised, so a binding reacting to
            // LoadDataState sees the matching uid.
            set
            {
                if (value != loadDataState)
                {
                    loadDataState = value;

                    RefreshUsersDataLoadingUid();

                    OnPropertyChanged("LoadDataState");
                }
            }
        }
        public eViewModelUserRow CurrentUser
        {
            get
            {
                return currentUser;
            }
            // Selecting an account starts its details load and hides the previous device result;
            // clearing the selection only hides it.
            set
            {
                if (value != currentUser)
                {
                    currentUser = value;

                    if (value != null)
                        OnRequestLoadUserInfoIfNeed(value);

                    RemoveDeviceStateResult();

                    OnPropertyChanged("CurrentUser");
                }
            }
        }
        public string DeviceStateChangedResultText
        {
            get
            {
                return deviceStateChangedResultText;
            }
            set
            {
                if (value != deviceStateChangedResultText)
                {
                    deviceStateChangedResultText = value;

                    OnPropertyChanged("DeviceStateChangedResultText");
                }
            }
        }
        public Visibility DeviceStateChangedResultTextVisibility
        {
            get
            {
                return deviceStateChangedResultTextVisibility;
            }
            set
            {
                if (value != deviceStateChangedResultTextVisibility)
                {
                    deviceStateChangedResultTextVisibility = value;

                    OnPropertyChanged("DeviceStateChangedResultTextVisibility");
                }
            }
        }
        public eUserDeviceInteractionReason DeviceStateChangedResult
        {
            get
            {
                return deviceStateChangedResult;
            }
            // No equality check: the text depends on the shown account and its selected device
            // too, so reassigning the same reason must still recompute it.
            set
            {
                deviceStateChangedResult = value;

                RefreshDeviceStateChangedResult();
            }
        }
        public ICommand BlockDevice
        {
            get
            {
                // Created once and cached; the lambda reads CurrentUser when executed, not when
                // created.
                return blockDevice ?? (blockDevice = new eDelegateCommand(() =>
                {
                    if (!EnsureHasSelectedDevice())
                        return;

                    // The account and device are taken from the current selection when the command
                    // runs.
                    OnRequestBlockDevice(CurrentUser.User.Email, CurrentUser.SelectedDevice.Device);
                }));
            }
        }
        public ICommand UnblockDevice
        {
            get
            {
                return unblockDevice ?? (unblockDevice = new eDelegateCommand(() =>
                {
                    if (!EnsureHasSelectedDevice())
                        return;

                    // Same pattern as BlockDevice; whether the device is blocked is checked in
                    // OnRequestUnBlockDevice.
                    OnRequestUnBlockDevice(CurrentUser.User.Email, CurrentUser.SelectedDevice.Device);
                }));
            }
        }
         public ICommand RemoveDevice
        {
            get
            {
                return removeDevice ?? (removeDevice = new eDelegateCommand(() =>
                {
                    if (!EnsureHasSelectedDevice())
                        return;

                    // Same pattern as BlockDevice; see OnRequestRemoveDevice for the allowed
                    // states.
                    OnRequestRemoveDevice(CurrentUser.User.Email, CurrentUser.SelectedDevice.Device);
                }));
            }
        }
        #endregion

        #region Private fields
        private System.ComponentModel.ICollectionView userListView;
        private int userListCount;
        private System.Collections.ObjectModel.ObservableCollection<synoVio.ViewModel.Pages.UserInfoPage.eViewModelUserRow> userList;

        private string inputAccountName;

        private string loadDataStateUid;
        /// <summary>
        /// Starting at NOT_LOADED makes the first OnPageOpened request the list.
        /// </summary>
        private synoVio.Enums.eUsersLoadState loadDataState = synoVio.Enums.eUsersLoadState.NOT_LOADED;

        private synoVio.ViewModel.Pages.UserInfoPage.eViewModelUserRow currentUser;

        private string deviceStateChangedResultText;
        /// <summary>
        /// Its zero default is Visibility.Visible, so the text is visible until ClearState or
        /// RemoveDeviceStateResult collapses it.
        /// </summary>
        private Visibility deviceStateChangedResultTextVisibility;
        private eUserDeviceInteractionReason deviceStateChangedResult;

        private ICommand blockDevice;
        private ICommand unblockDevice;
        private ICommand removeDevice;
        #endregion
    }
}
