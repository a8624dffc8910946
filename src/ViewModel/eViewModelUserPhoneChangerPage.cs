using System.Security.Policy;
using System.Windows;
using System.Windows.Media;
using synoVio;
using synoVio.Enums;
using xLocalization;
using synoVio.Utils;
using System.Windows.Input;

#if TEST_RESTRICTION
using synoVio.Test.OfficerAPI;
#else
using synoVio.OfficerAPI;
#endif

namespace synoVio.ViewModel
{
    class eViewModelUserPhoneChangerPage : eAbstractPage
    {
        ICommand setPhoneNumber;
        private string phoneNumber;
        private string accountName;
        private eStateSet accountNameState;
        private eStateSet phoneNumberState;
        private eExternalUserPhoneNumberChangeResult phoneChangedResultType;
        private Visibility phoneNumberVisibility;
        private Brush accountNameBrush;
        private Brush phoneNumberBrush;

        internal eViewModelUserPhoneChangerPage(ResourceDictionary _resources) : base(_resources)
        {
            TitleUid = eUid.USER_PHONE_CHANGE_PAGE_TITLE;
            ClearState();
            IsButtonAttentionEnabled = true;
        }

        public ICommand SetPhoneNumber
        {
            get
            {
                return setPhoneNumber ?? (setPhoneNumber = new eDelegateCommand(() =>
                {
                    ClearState();

                    if (!StringUtils.IsStringAssertLength(AccountName, 6) || !StringUtils.IsEmailAdress(AccountName))
                    {
                        AccountNameState = eStateSet.ERROR;
                    }

                    if (!StringUtils.IsStringAssertLength(PhoneNumber, 4))
                    {
                        PhoneNumberState = eStateSet.ERROR;
                    }

                    if (AccountNameState != eStateSet.ERROR && PhoneNumberState != eStateSet.ERROR)
                    {
                        OnRequestChangePhoneNumber(AccountName, PhoneNumber);
                    }
                }));
            }
        }

        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }

            set
            {
                if (value != phoneNumber)
                {
                    ClearState();
                    phoneNumber = value;

                    if (string.IsNullOrEmpty(value))
                    {
                        SetPhoneNumberHintVisibility(true);
                    }
                    else
                    {
                        SetPhoneNumberHintVisibility(false);
                    }

                    OnPropertyChanged("PhoneNumber");
                }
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
                    ClearState();
                    accountName = value;
                    OnPropertyChanged("AccountName");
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

                    if (value == eStateSet.ERROR)
                    {
                        AccountNameBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        AccountNameBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }

                    OnPropertyChanged("AccountNameState");
                }
            }
        }

        public eStateSet PhoneNumberState
        {
            get
            {
                return phoneNumberState;
            }

            set
            {
                if (value != phoneNumberState)
                {
                    phoneNumberState = value;

                    if (value == eStateSet.ERROR)
                    {
                        PhoneNumberBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        PhoneNumberBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }

                    OnPropertyChanged("PhoneNumberState");
                }
            }
        }

        public eExternalUserPhoneNumberChangeResult PhoneChangedResultType
        {
            get
            {
                return phoneChangedResultType;
            }

            set
            {
                phoneChangedResultType = value;
                RefreshResultText();
            }
        }

        public Visibility PhoneNumberHintVisibility
        {
            get
            {
                return phoneNumberVisibility;
            }

            set
            {
                if (value != phoneNumberVisibility)
                {
                    phoneNumberVisibility = value;
                    OnPropertyChanged("PhoneNumberHintVisibility");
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
                    OnPropertyChanged("AccountNameBrush");
                }
            }
        }

        public Brush PhoneNumberBrush
        {
            get
            {
                return phoneNumberBrush;
            }

            private set
            {
                if (value != phoneNumberBrush)
                {
                    phoneNumberBrush = value;
                    OnPropertyChanged("PhoneNumberBrush");
                }
            }
        }

        protected override string GetIconResourceName()
        {
            return "icon_phone_number_external_user.png";
        }

        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            return _userType == eAppUserType.CHARGER || _userType == eAppUserType.ADMIN;
        }

        public void SetPhoneNumberHintVisibility(bool _visible)
        {
            PhoneNumberHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }

        private void ClearState()
        {
            AccountNameState = eStateSet.UNSET;
            PhoneNumberState = eStateSet.UNSET;
            ResultTextVisibility = Visibility.Collapsed;
        }

        public override void Clear()
        {
            ClearState();
            AccountName = null;
            ClearPhone();
        }

        public void ClearPhone()
        {
            PhoneNumber = null;
        }

        public override void RefreshLocalization()
        {
            RefreshResultText();
        }

        private void RefreshResultText()
        {
            string localizeUid = null;

            switch (PhoneChangedResultType)
            {
                case eExternalUserPhoneNumberChangeResult.SUCCESS:

                    localizeUid = eUid.OFFICER_API__EXTERNAL_USER_PHONE_NUMBER_CHANGE_RESULT__SUCCESS;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_USER_NOT_FOUND:

                    localizeUid = eUid.API_FAIL_USER_NOT_FOUND;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:

                    localizeUid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT;

                    break;

                case eExternalUserPhoneNumberChangeResult.FAIL_INVALID_PHONE_NUMBER:

                    localizeUid = eUid.OFFICER_API__EXTERNAL_USER_PHONE_NUMBER_CHANGE_RESULT__FAIL_INVALID_PHONE_NUMBER;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:

                    localizeUid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;

                    break;
            }

            if (localizeUid != null)
            {
                ResultText = eLocalizationService.GetInstance().GetValueById(localizeUid);
            }
        }

        private void OnPhoneNumberChange(eExternalUserPhoneNumberChangeResult _result)
        {
            switch (_result)
            {
                case eExternalUserPhoneNumberChangeResult.SUCCESS:

                    PhoneChangedResultType = _result;
                    HideResultAfterTime();
                    ClearPhone();

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_INVALID_PHONE_NUMBER:

                    PhoneNumberState = eStateSet.ERROR;
                    PhoneChangedResultType = _result;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_USER_NOT_FOUND:

                    PhoneChangedResultType = _result;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:

                    PhoneChangedResultType = _result;

                    break;
                case eExternalUserPhoneNumberChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:

                    PhoneChangedResultType = _result;

                    break;
            }

            if (_result != eExternalUserPhoneNumberChangeResult.FAIL_INVALID_PHONE_NUMBER)
            {
                ResultTextVisibility = Visibility.Visible;
            }

            IsButtonAttentionEnabled = true;
        }

        private void OnRequestChangePhoneNumber(string _accountName, string _phoneNumber)
        {
            bool commandResult = apiControl.UserPhoneNumberChange(_accountName, _phoneNumber);

            if (commandResult)
            {
                IsButtonAttentionEnabled = false;
            }
        }

        public override void AttachAPICallbacks()
        {
            this.apiControl.OnExternalPhoneNumberChanged += OnPhoneNumberChange;
        }

        public override void DetachAPICallbacks()
        {
            this.apiControl.OnExternalPhoneNumberChanged -= OnPhoneNumberChange;
        }
    }
}
