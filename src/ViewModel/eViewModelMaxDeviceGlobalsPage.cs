/*
 * View model for the page that sets one device limit for all users. The SetMaxDeviceLimit command
 * checks the typed text, asks the API to apply it and disables the button until the API reports
 * back. The result then clears the input on success, picks a localized result text and shows it.
 * Editing the text or running the command resets the error colour and hides the last result.
 * Callbacks are hooked and unhooked through AttachAPICallbacks and DetachAPICallbacks.
 */
using System;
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
    class eViewModelMaxDeviceGlobalsPage : eAbstractPage
    {
        private ICommand setMaxDeviceLimit;
        private string maxDeviceLimit;
        private eStateSet maxDeviceState;
        private Visibility maxDeviceHintLimitVisibility;
        private Brush maxDeviceBrush;
        private eMaxDevicesForAllUsersChangeResult maxDeviceResultType;

        internal eViewModelMaxDeviceGlobalsPage(ResourceDictionary _resources) : base(_resources)
        {
            TitleUid = eUid.SET_DEVICE_LIMIT_GLOBAL_PAGE_TITLE;
            // Sets the state to UNSET, which also picks the default text box brush, and hides the
            // result text.
            ClearState();
            IsButtonAttentionEnabled = true;
        }

        public ICommand SetMaxDeviceLimit
        {
            get
            {
                return setMaxDeviceLimit ?? (setMaxDeviceLimit = new eDelegateCommand(() =>
                {
                    ClearState();
                    // Only whole numbers from 0 to 100 get through. "101" fails the range check,
                    // while "-1", "abc", empty or null fail the parse; each marks the field ERROR
                    // and sends nothing.
                    if (uint.TryParse(MaxDeviceLimit, out uint uiMaxDeviceLimit))
                    {
                        if (uiMaxDeviceLimit < 0 || uiMaxDeviceLimit > 100)
                        {
                            MaxDeviceState = eStateSet.ERROR;
                            return;
                        }
                    }
                    else
                    {
                        MaxDeviceState = eStateSet.ERROR;
                        return;
                    }
                    OnRequestSetDeviceLimit(uiMaxDeviceLimit);
                }));
            }
        }

        public string MaxDeviceLimit
        {
            get
            {
                return maxDeviceLimit;
            }
            set
            {
                if (value != maxDeviceLimit)
                {
                    // Any edit drops the error colour and hides the old result; the hint shows
                    // only while the text is null or empty.
                    ClearState();
                    maxDeviceLimit = value;
                    if (String.IsNullOrEmpty(value))
                    {
                        SetMaxDeviceHintLimitVisibility(true);
                    }
                    else
                    {
                        SetMaxDeviceHintLimitVisibility(false);
                    }
                    OnPropertyChanged(nameof(MaxDeviceLimit));
                }
            }
        }

        public eStateSet MaxDeviceState
        {
            get
            {
                return maxDeviceState;
            }
            set
            {
                if (value != maxDeviceState)
                {
                    maxDeviceState = value;
                    // The brush follows the state: ERROR and UNSET take their brushes from the
                    // page's resources, and any other state leaves the brush as it was.
                    if (value == eStateSet.ERROR)
                    {
                        MaxDeviceBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        MaxDeviceBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged(nameof(MaxDeviceState));
                }
            }
        }

        public Visibility MaxDeviceHintLimitVisibility
        {
            get
            {
                return maxDeviceHintLimitVisibility;
            }
            set
            {
                if (value != maxDeviceHintLimitVisibility)
                {
                    maxDeviceHintLimitVisibility = value;
                    OnPropertyChanged(nameof(MaxDeviceHintLimitVisibility));
                }
            }
        }

        public Brush MaxDeviceBrush
        {
            get
            {
                return maxDeviceBrush;
            }
            private set
            {
                if (value != maxDeviceBrush)
                {
                    maxDeviceBrush = value;
                    OnPropertyChanged(nameof(MaxDeviceBrush));
                }
            }
        }

        public eMaxDevicesForAllUsersChangeResult MaxDeviceResultType
        {
            get
            {
                return maxDeviceResultType;
            }
            private set
            {
                // Runs on every set, even with the same value, and uses the new value, so each API
                // result rewrites ResultText.
                RefreshMaxDevice(value);
                maxDeviceResultType = value;
            }
        }

        protected override string GetIconResourceName()
        {
            return "icon_devices_limit_global.png";
        }

        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            return _userType == eAppUserType.OFFICER;
        }

        public void SetMaxDeviceHintLimitVisibility(bool _visible)
        {
            MaxDeviceHintLimitVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }

        private void ClearState()
        {
            MaxDeviceState = eStateSet.UNSET;
            ResultTextVisibility = Visibility.Collapsed;
        }

        public override void Clear()
        {
            ClearState();
            ClearMaxDeviceLimit();
        }

        public void ClearMaxDeviceLimit()
        {
            // Null makes the setter show the hint; if the text is already null, nothing changes
            // and no state is cleared.
            MaxDeviceLimit = null;
        }

        private void RefreshMaxDevice(eMaxDevicesForAllUsersChangeResult _result)
        {
            // Results with no case of their own get the general error text, so an earlier
            // message is not shown again for them.
            string uid = null;

            switch (_result)
            {
                case eMaxDevicesForAllUsersChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                {
                    uid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT;
                    break;
                }
                case eMaxDevicesForAllUsersChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                {
                    uid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;
                    break;
                }
                case eMaxDevicesForAllUsersChangeResult.SUCCESS:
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
                ResultText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }

        private void OnMaxDevicesForAllUsersChanged(eMaxDevicesForAllUsersChangeResult _result)
        {
            if (_result == eMaxDevicesForAllUsersChangeResult.SUCCESS)
            {
                // Order matters: clearing the input on success goes through the MaxDeviceLimit
                // setter, which collapses the result text, so visibility is set last. The button
                // is enabled again here after being disabled when the request went out.
                ClearMaxDeviceLimit();
            }
            MaxDeviceResultType = _result;
            IsButtonAttentionEnabled = true;
            ResultTextVisibility = Visibility.Visible;
        }

        public override void RefreshLocalization()
        {
            // Looks up the text for the last stored result again, so it appears in the current
            // language.
            RefreshMaxDevice(MaxDeviceResultType);
        }

        /// LOGIC

        private void OnRequestSetDeviceLimit(uint _intValue)
        {
            // Returns whether the request was sent; only then is the button disabled, and the
            // result callback enables it again.
            bool isCalled = apiControl.MaxDevicesForAllUsersChange(_intValue);
            if (isCalled)
            {
                IsButtonAttentionEnabled = false;
            }
        }

        public override void AttachAPICallbacks()
        {
            // Each Attach adds one more handler and a matching Detach removes it; pairing them
            // keeps the callback from running twice per result.
            apiControl.OnMaxDevicesForAllUsersChanged += OnMaxDevicesForAllUsersChanged;
        }

        public override void DetachAPICallbacks()
        {
            apiControl.OnMaxDevicesForAllUsersChanged -= OnMaxDevicesForAllUsersChanged;
        }
    }
}
