/*
 * View model for setting the device limit of one named account, built on the all-users page. It
 * hides the base command, result property and result lookup with per-user versions, checks both
 * the account name and the limit before asking the API, and listens only for the per-user result
 * event. The base constructor runs first with its own title and state reset, then this constructor
 * replaces the title and resets the account field too. Editing the limit still goes through the
 * base setter, so it clears the limit state but not an account-name error.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using xLocalization;
using synoVio;
using synoVio.Enums;
using synoVio.OfficerAPI;
using synoVio.Utils;

namespace synoVio.ViewModel
{
    class eViewModelMaxDeviceInternalUserPage : eViewModelMaxDeviceGlobalsPage
    {
        private ICommand setMaxDeviceLimit;
        private string accountName;
        private eStateSet accountNameState;
        private Brush accountNameBrush;
        private eMaxDevicesForUserChangeResult maxDeviceResultType;

        internal eViewModelMaxDeviceInternalUserPage(ResourceDictionary _resources) : base(_resources)
        {
            TitleUid = eUid.SET_DEVICE_LIMIT_INTERNAL_PAGE_TITLE;
            ClearState();
            IsButtonAttentionEnabled = true;
        }

        public new ICommand SetMaxDeviceLimit
        {
            get
            {
                return setMaxDeviceLimit ?? (setMaxDeviceLimit = new eDelegateCommand(() =>
                {
                    ClearState();
                    // The name is checked with two StringUtils tests. Failing either marks it
                    // ERROR, but the limit is still checked, so both fields can show errors after
                    // one click.
                    if (StringUtils.IsStringAssertLength(AccountName, 6) && StringUtils.IsEmailAdress(AccountName))
                    {
                    }
                    else
                    {
                        AccountNameState = eStateSet.ERROR;
                    }
                    if (int.TryParse(MaxDeviceLimit, out int iMaxPerUserDevice))
                    {
                        // "-1" is let through as its own case and "50" passes the range check.
                        // "101" or "-2" marks the limit ERROR and returns, and text that is not a
                        // whole number fails the parse.
                        if (iMaxPerUserDevice != -1)
                        {
                            if (iMaxPerUserDevice < 0 || iMaxPerUserDevice > 100)
                            {
                                MaxDeviceState = eStateSet.ERROR;
                                return;
                            }
                        }
                    }
                    else
                    {
                        MaxDeviceState = eStateSet.ERROR;
                        return;
                    }
                    // The request goes out only if neither field was marked in error.
                    if (AccountNameState != eStateSet.ERROR && MaxDeviceState != eStateSet.ERROR)
                    {
                        // In an unchecked context the cast turns -1 into 4294967295.
                        OnRequestSetDeviceLimit(AccountName, (uint)iMaxPerUserDevice);
                    }
                }));
            }
        }

        public string AccountName
        {
            get
            {
                return accountName;
            }
            set
            {
                if (value != accountName)
                {
                    // A changed account name resets the error state of both fields and hides the
                    // result; this field has no hint.
                    ClearState();
                    accountName = value;
                    OnPropertyChanged(nameof(AccountName));
                }
            }
        }

        public eStateSet AccountNameState
        {
            get
            {
                return accountNameState;
            }
            private set
            {
                if (value != accountNameState)
                {
                    accountNameState = value;
                    // Same brush rule as the limit field: ERROR and UNSET set a brush, and other
                    // states keep the current one.
                    if (value == eStateSet.ERROR)
                    {
                        AccountNameBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        AccountNameBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged(nameof(AccountNameState));
                }
            }
        }

        public Brush AccountNameBrush
        {
            get
            {
                return accountNameBrush;
            }
            private set
            {
                if (value != accountNameBrush)
                {
                    accountNameBrush = value;
                    OnPropertyChanged(nameof(AccountNameBrush));
                }
            }
        }

        public new eMaxDevicesForUserChangeResult MaxDeviceResultType
        {
            get
            {
                return maxDeviceResultType;
            }
            set
            {
                // Refreshes ResultText from the new value on every set, before storing it.
                RefreshMaxDevice(value);
                maxDeviceResultType = value;
            }
        }

        protected override string GetIconResourceName()
        {
            return "icon_devices_limit_user.png";
        }

        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            return _userType == eAppUserType.OFFICER;
        }

        /// <summary>
        /// Hides the base ClearState: calls made inside this class reach this version, while base
        /// members such as the MaxDeviceLimit setter still reach the base version.
        /// </summary>
        private void ClearState()
        {
            AccountNameState = eStateSet.UNSET;
            MaxDeviceState = eStateSet.UNSET;
            ResultTextVisibility = Visibility.Collapsed;
        }

        public override void Clear()
        {
            ClearState();
            AccountName = null;
            ClearMaxDeviceLimit();
        }

        private void RefreshMaxDevice(eMaxDevicesForUserChangeResult _result)
        {
            string uid = null;

            switch (_result)
            {
                case eMaxDevicesForUserChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                {
                    uid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT;
                    break;
                }
                case eMaxDevicesForUserChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                {
                    uid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;
                    break;
                }
                case eMaxDevicesForUserChangeResult.FAIL_USER_NOT_FOUND:
                {
                    uid = eUid.API_FAIL_USER_NOT_FOUND;
                    break;
                }
                case eMaxDevicesForUserChangeResult.SUCCESS:
                {
                    uid = eUid.OFFICER_API__MAX_DEVICES_FOR_USER_CHANGE_RESULT__SUCCESS;
                    break;
                }
                default:
                {
                    uid = eUid.COMMON_API_AN_ERROR_HAS_OCCURED;
                    break;
                }
            }

            if (uid != null)
            {
                // Results that are not listed get the general error text.
                ResultText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }

        private void OnMaxDevicesPerUserChanged(eMaxDevicesForUserChangeResult _result)
        {
            if (_result == eMaxDevicesForUserChangeResult.SUCCESS)
            {
                // Same order as the base callback: clearing the input collapses the result text,
                // so visibility is set after the result.
                ClearMaxDeviceLimit();
            }
            MaxDeviceResultType = _result;
            IsButtonAttentionEnabled = true;
            ResultTextVisibility = Visibility.Visible;
        }

        public override void RefreshLocalization()
        {
            // Uses this class's result property, so the per-user result is localized again, not
            // the base one.
            RefreshMaxDevice(MaxDeviceResultType);
        }

        /// LOGIC

        private void OnRequestSetDeviceLimit(string _accountName, uint _limit)
        {
            bool isCalled = apiControl.MaxDevicesPerUserChange(accountName, _limit);
            if (isCalled)
            {
                IsButtonAttentionEnabled = false;
            }
        }

        public override void AttachAPICallbacks()
        {
            // Overrides the base hookup, so this page gets per-user results and not the all-users
            // event.
            apiControl.OnMaxDevicesPerUserChanged += OnMaxDevicesPerUserChanged;
        }

        public override void DetachAPICallbacks()
        {
            apiControl.OnMaxDevicesPerUserChanged -= OnMaxDevicesPerUserChanged;
        }
    }
}
