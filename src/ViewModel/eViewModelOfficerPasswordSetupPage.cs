/*
 * Drives the officer password setup page. The user types a password and its confirmation, and the
 * SetPassword command checks both locally; only when both pass does it send the password through
 * apiControl.OfficerPasswordChange. Each field has an eStateSet value whose setter paints the
 * matching text box brush from the page's resources. Every edit runs ClearState, so errors and the
 * result message vanish as soon as the user types again. The answer arrives through
 * OnOfficerPasswordChange once AttachAPICallbacks has run; it shows the localized result and
 * re-enables the button that was turned off when the request was accepted.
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
    internal class eViewModelOfficerPasswordSetupPage : eAbstractPage
    {
        //------------------------------------------------------------------------------
        private System.Windows.Input.ICommand setPassword;
        //------------------------------------------------------------------------------
        private string password;
        //------------------------------------------------------------------------------
        private string passwordConfirmation;
        //------------------------------------------------------------------------------
        private string passwordConfirmationErrorText;
        //------------------------------------------------------------------------------
        private eStateSet passwordState;
        //------------------------------------------------------------------------------
        private eStateSet passwordConfirmationState;
        //------------------------------------------------------------------------------
        private ePasswordConfirmationStatusEnum passwordConfirmationErrorType;
        //------------------------------------------------------------------------------
        private eOfficerPasswordChangeResult officerPasswordChangeResultType;
        //------------------------------------------------------------------------------
        private Visibility passwordHintVisibility;
        //------------------------------------------------------------------------------
        private Visibility passwordHintConfirmationtVisibility;
        //------------------------------------------------------------------------------
        private Brush passwordBrush;
        //------------------------------------------------------------------------------
        private Brush passwordConfirmationBrush;
        //------------------------------------------------------------------------------
        internal eViewModelOfficerPasswordSetupPage(System.Windows.ResourceDictionary _resources)
            : base(_resources)
        {
            // The title is stored as an eUid constant, the same kind of identifier this class
            // passes to eLocalizationService.GetValueById.
            TitleUid = eUid.OFFICER_PASSWORD_SETUP_PAGE_TITLE;
            // ClearState sets both field states to UNSET. A brush is assigned only if UNSET
            // differs from the field's initial value, because the state setters skip equal values.
            ClearState();
            // The button starts enabled. It is turned off only while a change request that the API
            // accepted is waiting for its result.
            IsButtonAttentionEnabled = true;
        }
        //------------------------------------------------------------------------------
        public System.Windows.Input.ICommand SetPassword
        {
            get
            {
                return setPassword ?? (setPassword = new eDelegateCommand(() =>
                {
                    // Earlier errors are reset first, so each press validates from a clean state
                    // and also hides any previous result message.
                    ClearState();

                    // A failing password is marked but does not stop the checks, so the
                    // confirmation can be marked in the same press.
                    if (!StringUtils.IsPassword(Password))
                    {
                        PasswordState = eStateSet.ERROR;
                    }

                    // The confirmation is checked on its own. When it fails, the error text
                    // becomes the too-short message and the command stops before comparing the two
                    // fields.
                    if (!PasswordConfirmation.IsStringAssertLength(8))
                    {
                        PasswordConfirmationErrorType = ePasswordConfirmationStatusEnum.TOO_SHORT;
                        PasswordConfirmationState = eStateSet.ERROR;
                        return;
                    }

                    // String inequality here is ordinal and case-sensitive, so "Secret12" and
                    // "secret12" count as different; the not-same message is shown and nothing is
                    // sent.
                    if (PasswordConfirmation != Password)
                    {
                        PasswordConfirmationErrorType = ePasswordConfirmationStatusEnum.NOT_SAME;
                        PasswordConfirmationState = eStateSet.ERROR;
                        return;
                    }

                    // This point is reached only when the confirmation passed both checks, so the
                    // guard mainly blocks a password that itself failed. For example, a password
                    // that fails IsPassword but is typed identically in both boxes gets the error
                    // brush and is not sent.
                    if (PasswordState != eStateSet.ERROR && passwordConfirmationState != eStateSet.ERROR)
                    {
                        OnRequestChangePassword(Password);
                    }
                }));
            }
        }
        //------------------------------------------------------------------------------
        private void OnRequestChangePassword(string _password)
        {
            // The password is converted with ToAnsi before it is sent. The button is disabled only
            // when the call returns true, and it stays off until OnOfficerPasswordChange
            // re-enables it; a false return leaves the button enabled and the result text
            // unchanged.
            if (apiControl.OfficerPasswordChange(password.ToAnsi()))
            {
                IsButtonAttentionEnabled = false;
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
                    // ClearState runs before the field is written, so any edit removes error
                    // highlighting and collapses the result message.
                    ClearState();
                    password = value;
                    // Null and empty both show the hint, so nulling the field through
                    // ClearPassword brings the hint back.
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
                    // This follows the same reset-on-edit rule as Password, but toggles the
                    // confirmation box's own hint.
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
                    // Only ERROR and UNSET choose a brush; any other eStateSet value keeps the
                    // current brush. The cast throws if the resource under either key is not a
                    // SolidColorBrush.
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
                    // This applies the same brush rule as PasswordState to the confirmation box.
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
                // There is no equality check here, so assigning the same error type again still
                // re-reads the localized text.
                passwordConfirmationErrorType = value;
                RefreshPaswordConfirmationErrorText();
            }
        }
        //------------------------------------------------------------------------------
        public eOfficerPasswordChangeResult OfficerPasswordChangeResultType
        {
            get
            {
                return officerPasswordChangeResultType;
            }
            set
            {
                // As with the error type, assigning the same result again still refreshes
                // ResultText.
                officerPasswordChangeResultType = value;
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
        public Visibility PasswordHintConfirmationVisibility
        {
            get
            {
                return passwordHintConfirmationtVisibility;
            }
            set
            {
                if (value != passwordHintConfirmationtVisibility)
                {
                    passwordHintConfirmationtVisibility = value;
                    OnPropertyChanged("PasswordHintConfirmationVisibility");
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
        protected override string GetIconResourceName()
        {
            return "icon_password_officer.png";
        }
        //------------------------------------------------------------------------------
        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            // Officers and admins both get this page; the user password page admits officers only.
            return _userType == eAppUserType.OFFICER || _userType == eAppUserType.ADMIN;
        }
        //------------------------------------------------------------------------------
        public void SetPasswordHintVisibility(bool _visible)
        {
            // The hint uses Hidden rather than Collapsed, so it keeps its layout space and the box
            // does not shift when the hint disappears.
            PasswordHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }
        //------------------------------------------------------------------------------
        public void SetPasswordConfirmationHintVisibility(bool _visible)
        {
            PasswordHintConfirmationVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }
        //------------------------------------------------------------------------------
        private void ClearState()
        {
            PasswordState = eStateSet.UNSET;
            PasswordConfirmationState = eStateSet.UNSET;
            // Collapsing the result here means any edit or validation press hides the last server
            // answer. A pending timed hide is not cancelled; it will simply collapse the text
            // again.
            ResultTextVisibility = Visibility.Collapsed;
        }
        //------------------------------------------------------------------------------
        public override void Clear()
        {
            // Validation state is reset first. ClearPassword then sets both fields to null through
            // their setters, which show the hints again.
            ClearState();
            ClearPassword();
        }
        //------------------------------------------------------------------------------
        public void ClearPassword()
        {
            PasswordConfirmation = null;
            Password = null;
        }
        //------------------------------------------------------------------------------
        public override void RefreshLocalization()
        {
            // Re-reads both messages for the current error type and result type in the current
            // language. Types that have no mapping keep their old text.
            RefreshPaswordConfirmationErrorText();
            RefreshResultText();
        }
        //---------------------------------------------------------------------------
        private void RefreshResultText()
        {
            string uid = null;
            // Result types not listed here leave uid null, so ResultText keeps its previous value.
            switch (OfficerPasswordChangeResultType)
            {
                case eOfficerPasswordChangeResult.SUCCESS: uid = eUid.OFFICER_API__OFFICER_PASSWORD_CHANGE_RESULT__SUCCESS; break;
                case eOfficerPasswordChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT: uid = eUid.API_FAIL_OFFICER_SESSION_TIMED_OUT; break;
                case eOfficerPasswordChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID: uid = eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID; break;
            }
            if (uid != null)
            {
                ResultText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }
        //---------------------------------------------------------------------------
        private void RefreshPaswordConfirmationErrorText()
        {
            string uid = null;
            switch (PasswordConfirmationErrorType)
            {
                // The too-short case reuses the login result's too-short message.
                case ePasswordConfirmationStatusEnum.TOO_SHORT: uid = eUid.OFFICER_API__LOGIN_RESULT__FAIL_PASSWORD_IS_TOO_SHORT; break;
                case ePasswordConfirmationStatusEnum.NOT_SAME: uid = eUid.PASSWORD_NOT_SAME; break;
            }
            if (uid != null)
            {
                PasswordConfirmationErrorText = eLocalizationService.GetInstance().GetValueById(uid);
            }
        }
        //---------------------------------------------------------------------------
        private void OnOfficerPasswordChange(eOfficerPasswordChangeResult _result)
        {
            // Any pending timed hide from an earlier success is cancelled first, so a newer
            // result, success or failure, is not hidden by the older timer.
            CancelResultToken();
            switch (_result)
            {
                case eOfficerPasswordChangeResult.SUCCESS:
                    // Setting the result type refreshes ResultText at once through the property
                    // setter.
                    OfficerPasswordChangeResultType = _result;
                    // Only a success schedules the two-second hide. Failure messages stay until
                    // the next edit, validation press or Clear.
                    HideResultAfterTime();
                    // The fields are cleared after the result is set. Clearing the fields calls
                    // ClearState, which collapses the result text, and the line after the switch
                    // makes it visible again.
                    ClearPassword();
                    break;
                // Failure types are stored as well, so RefreshLocalization can translate the shown
                // message again later.
                case eOfficerPasswordChangeResult.FAIL_OFFICER_SESSION_TIMED_OUT:
                    OfficerPasswordChangeResultType = _result;
                    break;
                case eOfficerPasswordChangeResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                    OfficerPasswordChangeResultType = _result;
                    break;
            }
            // The result is made visible for every outcome, including a value no case handles,
            // which shows whatever ResultText held before.
            ResultTextVisibility = Visibility.Visible;
            // The button is re-enabled whatever the outcome, ending the wait that began when
            // OfficerPasswordChange returned true.
            IsButtonAttentionEnabled = true;
        }
        //---------------------------------------------------------------------------
        public override void AttachAPICallbacks()
        {
            // Without this subscription no result is ever shown, and the button stays disabled
            // after an accepted request.
            apiControl.OnOfficerPasswordChange += OnOfficerPasswordChange;
        }
        //---------------------------------------------------------------------------
        public override void DetachAPICallbacks()
        {
            // The same handler method must be removed as was added, or the subscription stays in
            // place.
            apiControl.OnOfficerPasswordChange -= OnOfficerPasswordChange;
        }

    }
}
