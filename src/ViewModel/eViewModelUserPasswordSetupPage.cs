/*
 * Drives the page that sets the password of a named account. The user enters an account name, a
 * new password and its confirmation; the SetPassword command validates all three, and only a fully
 * valid form is sent through apiControl.UserPasswordChange. Each field has an eStateSet whose
 * setter picks its text box brush from the page's resources. Any edit runs ClearState, which
 * resets all three states and hides the result text. The answer comes back through
 * OnUserPasswordChange, subscribed by AttachAPICallbacks, which shows the localized result, starts
 * the timed hide on success and re-enables the button.
 */
using System.Windows;
using System.Windows.Media;
using xLocalization;
using synoVio;
using synoVio.Enums;
using synoVio.Utils;

namespace synoVio.ViewModel
{
    //------------------------------------------------------------------------------
    internal class eViewModelUserPasswordSetupPage : eAbstractPage
    {
        //------------------------------------------------------------------------------
        private System.Windows.Input.ICommand setPassword;
        //------------------------------------------------------------------------------
        private Brush accountNameBrush;
        /// <summary>
        /// These brushes, like accountNameBrush, are written only by the matching state setters and
        /// bound as text box backgrounds.
        /// </summary>
        private Brush passwordBrush;
        private Brush passwordConfirmationBrush;
        //------------------------------------------------------------------------------
        private string password;
        //------------------------------------------------------------------------------
        private string passwordConfirmation;
        //------------------------------------------------------------------------------
        private string accountName;
        //------------------------------------------------------------------------------
        private string passwordConfirmationErrorText;
        //------------------------------------------------------------------------------
        private eStateSet accountNameState;
        //------------------------------------------------------------------------------
        private eStateSet passwordState;
        //------------------------------------------------------------------------------
        private eStateSet passwordConfirmationState;
        //------------------------------------------------------------------------------
        private ePasswordConfirmationStatusEnum passwordConfirmationErrorType;
        //------------------------------------------------------------------------------
        private eUserPasswordChangeResult userPasswordChangeResulType;
        //------------------------------------------------------------------------------
        private Visibility passwordHintVisibility;
        //------------------------------------------------------------------------------
        private Visibility passwordConfirmationHintVisibility;
        //------------------------------------------------------------------------------
        internal eViewModelUserPasswordSetupPage(System.Windows.ResourceDictionary _resources)
            : base(_resources)
        {
            // The title is kept as an eUid identifier, like the result and error texts this class
            // looks up.
            TitleUid = eUid.USER_PASSWORD_SETUP_PAGE_TITLE;
            // ClearState puts all three fields in UNSET. A brush is assigned only where UNSET
            // differs from the field's starting value, because the state setters skip equal
            // values.
            ClearState();
            // The button starts enabled and is turned off only while an accepted change request is
            // waiting for its answer.
            IsButtonAttentionEnabled = true;
        }
        //------------------------------------------------------------------------------
        public System.Windows.Input.ICommand SetPassword
        {
            get
            {
                return setPassword ?? (setPassword = new eDelegateCommand(() =>
                {
                    // Every press starts from a clean state: old errors are cleared and any
                    // earlier result message is collapsed.
                    ClearState();

                    // The account name must pass both the length check and the email check. The
                    // condition short-circuits, so a name failing IsStringAssertLength(6) is never
                    // passed to IsEmailAdress. Like a password error, an account error does not
                    // end the checks.
                    if (!accountName.IsStringAssertLength(6) || !accountName.IsEmailAdress())
                    {
                        AccountNameState = eStateSet.ERROR;
                    }

                    // The password is marked but the command does not return here, so the
                    // confirmation's own error can appear in the same press.
                    if (!StringUtils.IsPassword(Password))
                    {
                        PasswordState = eStateSet.ERROR;
                    }

                    // An early return here skips the comparison below. Account and password errors
                    // set above stay painted.
                    if (!PasswordConfirmation.IsStringAssertLength(8))
                    {
                        PasswordConfirmationErrorType = ePasswordConfirmationStatusEnum.TOO_SHORT;
                        PasswordConfirmationState = eStateSet.ERROR;
                        return;
                    }

                    // String inequality is ordinal and case-sensitive: "Secret12" against
                    // "secret12" shows the not-same message and sends nothing.
                    if (PasswordConfirmation != Password)
                    {
                        PasswordConfirmationErrorType = ePasswordConfirmationStatusEnum.NOT_SAME;
                        PasswordConfirmationState = eStateSet.ERROR;
                        return;
                    }

                    // This point is reached only after the confirmation passed, so the guard stops
                    // the request when the account name or password failed. For example, a valid,
                    // matching password with an account name that fails the email check gets the
                    // error brush on the name box and nothing is sent.
                    if (AccountNameState != eStateSet.ERROR &&
                        PasswordState != eStateSet.ERROR &&
                        passwordConfirmationState != eStateSet.ERROR)
                    {
                        OnRequestChangeUserPassword(AccountName, Password);
                    }
                }));
            }
        }

        //------------------------------------------------------------------------------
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

        //------------------------------------------------------------------------------
        public Brush PasswordBrush
        {
            get
            {
                return passwordBrush;
            }
            private set
            {
                if (value != passwordBrush)
                {
                    passwordBrush = value;
                    OnPropertyChanged("PasswordBrush");
                }
            }
        }

        //------------------------------------------------------------------------------
        public Brush PasswordConfirmationBrush
        {
            get
            {
                return passwordConfirmationBrush;
            }
            private set
            {
                if (value != passwordConfirmationBrush)
                {
                    passwordConfirmationBrush = value;
                    OnPropertyChanged("PasswordConfirmationBrush");
                }
            }
        }

        //------------------------------------------------------------------------------
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                if (value != password)
                {
                    // ClearState runs before the field is written, so typing in any box clears
                    // every error highlight and hides the result message.
                    ClearState();
                    password = value;
                    // Null and empty both show the hint, which is how ClearPassword brings the
                    // hints back.
                    if (string.IsNullOrEmpty(value))
                    {
                        SetPasswordHintVisibility(true);
                    }
                    else
                    {
                        SetPasswordHintVisibility(false);
                    }
                    OnPropertyChanged("Password");
                }
            }
        }
        //------------------------------------------------------------------------------
        public string PasswordConfirmation
        {
            get
            {
                return passwordConfirmation;
            }
            set
            {
                if (value != passwordConfirmation)
                {
                    // The confirmation box follows the same reset-on-edit and hint rule as
                    // Password.
                    ClearState();
                    passwordConfirmation = value;
                    if (string.IsNullOrEmpty(value))
                    {
                        SetPasswordConfirmationHintVisibility(true);
                    }
                    else
                    {
                        SetPasswordConfirmationHintVisibility(false);
                    }
                    OnPropertyChanged("PasswordConfirmation");
                }
            }
        }
        //------------------------------------------------------------------------------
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
                    // Editing the account name also clears the password and confirmation errors
                    // and hides the result, not just the name's own state. The account name has no
                    // hint to toggle.
                    ClearState();
                    accountName = value;
                    OnPropertyChanged("AccountName");
                }
            }
        }
        //------------------------------------------------------------------------------
        public string PasswordConfirmationErrorText
        {
            get
            {
                return passwordConfirmationErrorText;
            }
            set
            {
                if (value != passwordConfirmationErrorText)
                {
                    passwordConfirmationErrorText = value;
                    OnPropertyChanged("PasswordConfirmationErrorText");
                }
            }
        }
        //------------------------------------------------------------------------------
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
                    // Only ERROR and UNSET choose a brush; any other state keeps the current one.
                    // The cast throws if the resource under either key is not a SolidColorBrush.
                    if (value == eStateSet.ERROR)
                    {
                        AccountNameBrush =
                            (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        AccountNameBrush =
                            (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged("AccountNameState");
                }
            }
        }
        //------------------------------------------------------------------------------
        public eStateSet PasswordState
        {
            get
            {
                return passwordState;
            }
            private set
            {
                if (value != passwordState)
                {
                    passwordState = value;
                    // Same brush rule as AccountNameState, applied to the password box.
                    if (value == eStateSet.ERROR)
                    {
                        PasswordBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        PasswordBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged("PasswordState");
                }
            }
        }
        //------------------------------------------------------------------------------
        public eStateSet PasswordConfirmationState
        {
            get
            {
                return passwordConfirmationState;
            }
            private set
            {
                if (value != passwordConfirmationState)
                {
                    passwordConfirmationState = value;
                    // Same brush rule again, for the confirmation box.
                    if (value == eStateSet.ERROR)
                    {
                        PasswordConfirmationBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        PasswordConfirmationBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged("PasswordConfirmationState");
                }
            }
        }
        //------------------------------------------------------------------------------
        public ePasswordConfirmationStatusEnum PasswordConfirmationErrorType
        {
            get
            {
                return passwordConfirmationErrorType;
            }
            set
            {
                // There is no equality check, so assigning the same error type again still
                // re-reads the localized message.
                passwordConfirmationErrorType = value;
                RefreshPasswordConfirmationErrorText();
            }
        }
        //------------------------------------------------------------------------------
        public eUserPasswordChangeResult UserPasswordChangeResultType
        {
            get
            {
                return userPasswordChangeResulType;
            }
            set
            {
                // As with the error type, a repeated result still refreshes ResultText.
                userPasswordChangeResulType = value;
                RefreshResultText();
            }
        }
        //------------------------------------------------------------------------------
        public Visibility PasswordHintVisibility
        {
            get
            {
                return passwordHintVisibility;
            }
            set
            {
                if (value != passwordHintVisibility)
                {
                    passwordHintVisibility = value;
                    OnPropertyChanged("PasswordHintVisibility");
                }
            }
        }
        //------------------------------------------------------------------------------
        public Visibility PasswordConfirmationHintVisibility
        {
            get
            {
                return passwordConfirmationHintVisibility;
            }
            set
            {
                if (value != passwordConfirmationHintVisibility)
                {
                    passwordConfirmationHintVisibility = value;
                    OnPropertyChanged("PasswordConfirmationHintVisibility");
                }
            }
        }

        //------------------------------------------------------------------------------
        protected override string GetIconResourceName()
        {
            return "icon_password_user.png";
        }
        //------------------------------------------------------------------------------
        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            // Only officers get this page; admins, who are admitted to the officer password page,
            // are not admitted here.
            return _userType == eAppUserType.OFFICER;
        }
        //------------------------------------------------------------------------------
        public void SetPasswordHintVisibility(bool _visible)
        {
            // Hidden keeps the hint's layout space, so the box does not move when the hint
            // disappears; Collapsed would remove that space.
            PasswordHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }
        //------------------------------------------------------------------------------
        public void SetPasswordConfirmationHintVisibility(bool _visible)
        {
            PasswordConfirmationHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }
        /// <summary>
        /// Resets all three field states and collapses the result text. It does not touch the
        /// entered values or cancel a pending timed hide.
        /// </summary>
        private void ClearState()
        {
            AccountNameState = eStateSet.UNSET;
            PasswordState = eStateSet.UNSET;
            PasswordConfirmationState = eStateSet.UNSET;
            ResultTextVisibility = Visibility.Collapsed;
        }
        //------------------------------------------------------------------------------
        public override void Clear()
        {
            ClearState();
            // AccountName goes through its setter, which runs ClearState again when the value
            // changes.
            AccountName = null;
            ClearPassword();
        }
        //------------------------------------------------------------------------------
        public void ClearPassword()
        {
            // Each setter here runs ClearState and shows its hint when the value actually changes
            // from non-null to null.
            Password = null;
            PasswordConfirmation = null;
        }
        //------------------------------------------------------------------------------
        public override void RefreshLocalization()
        {
            // Re-translates the confirmation error and the last result for the current language;
            // unmapped types keep their old text.
            RefreshPasswordConfirmationErrorText();
            RefreshResultText();
        }

        //---------------------------------------------------------------------------
        private void RefreshResultText()
        {
            string uid = null;
            // This reads the backing field, which holds the same value the
            // UserPasswordChangeResultType setter stored. Unlisted result types leave uid null and
            // ResultText unchanged.
            switch (userPasswordChangeResulType)
            {
                case eUserPasswordChangeResult.SUCCESS:
                    uid = eUid.OFFICER_API__USER_PASSWORD_CHANGE_RESULT__SUCCESS;
                    break;
                case eUserPasswordChangeResult.FAIL_USER_NOT_FOUND:
                    uid = eUid.API_FAIL_USER_NOT_FOUND;
                    break;
                case eUserPasswordChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                    uid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT;
                    break;
                case eUserPasswordChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                    uid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID;
                    break;
            }
            if (uid != null)
            {
                ResultText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }
        //---------------------------------------------------------------------------
        private void RefreshPasswordConfirmationErrorText()
        {
            string uid = null;
            switch (PasswordConfirmationErrorType)
            {
                // The too-short case reuses the login result's too-short message.
                case ePasswordConfirmationStatusEnum.TOO_SHORT:
                    uid = eUid.OFFICER_API__LOGIN_RESULT__FAIL_PASSWORD_IS_TOO_SHORT;
                    break;
                case ePasswordConfirmationStatusEnum.NOT_SAME:
                    uid = eUid.PASSWORD_NOT_SAME;
                    break;
            }
            if (uid != null)
            {
                PasswordConfirmationErrorText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }
        //---------------------------------------------------------------------------
        private void OnUserPasswordChange(eUserPasswordChangeResult _result)
        {
            // A pending timed hide from an earlier success is cancelled first, so it cannot hide
            // this newer result.
            CancelResultToken();
            switch (_result)
            {
                case eUserPasswordChangeResult.SUCCESS:
                    // Assigning the result type refreshes ResultText immediately through the
                    // property setter.
                    UserPasswordChangeResultType = _result;
                    // Only a success schedules the two-second hide. Failure messages remain until
                    // the next edit, validation press or Clear.
                    HideResultAfterTime();
                    // Clearing the passwords calls ClearState, which collapses the result text.
                    // The line after the switch makes it visible again.
                    ClearPassword();
                    break;
                // An unknown account is reported like the other failures: its message stays until
                // the user edits the form.
                case eUserPasswordChangeResult.FAIL_USER_NOT_FOUND:
                    UserPasswordChangeResultType = _result;
                    break;
                case eUserPasswordChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                    UserPasswordChangeResultType = _result;
                    break;
                case eUserPasswordChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                    UserPasswordChangeResultType = _result;
                    break;
            }
            // The result is made visible for every outcome; a value no case handles shows whatever
            // ResultText held before.
            ResultTextVisibility = Visibility.Visible;
            // The button is re-enabled whatever the outcome, ending the wait that began when
            // UserPasswordChange returned true.
            IsButtonAttentionEnabled = true;
        }
        //---------------------------------------------------------------------------
        private void OnRequestChangeUserPassword(string _accountName, string _password)
        {
            // The button is disabled only when UserPasswordChange returns true, and it stays off
            // until OnUserPasswordChange runs. A false return leaves the button enabled and no
            // message is shown.
            if (apiControl.UserPasswordChange(accountName, _password))
            {
                IsButtonAttentionEnabled = false;
            }
        }
        //---------------------------------------------------------------------------
        public override void AttachAPICallbacks()
        {
            // Results reach this page only after this subscription. Calling it twice would run
            // OnUserPasswordChange twice per result.
            apiControl.OnUserPasswordChanged += OnUserPasswordChange;
        }
        //---------------------------------------------------------------------------
        public override void DetachAPICallbacks()
        {
            // The same handler method must be removed as was added, or the subscription remains.
            apiControl.OnUserPasswordChanged -= OnUserPasswordChange;
        }

    }
}
