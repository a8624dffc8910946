/*
 * Backs the login page. It collects a company name, a password and a keys folder, checks their
 * minimum lengths, marks bad fields with an error background brush and asks the API control to log
 * in as officer or administrator. Results come back through OnLogInStatusChanged and the
 * disconnect calls made by the main view model. Most results set enum-typed properties whose
 * setters turn them into localized status, error or button text, and RefreshLocalization rebuilds
 * all of that text after a language change. Editing any input field calls ClearState, which resets
 * every field's error state and hides the result text, so stale errors disappear as soon as the
 * user types.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using synoVio.Enums;
using synoVio.Utils;
using synoVio.ViewModel;

namespace synoVio.ViewModel
{
    class eViewModelOfficerLoginPage : eAbstractPage
    {
        /// <summary>
        /// The role sent with the login request. It is set only when IsOfficer or IsAdministrator
        /// becomes true, and the constructor makes it OFFICER through IsOfficer. Turning a flag off
        /// leaves it unchanged.
        /// </summary>
        private eAppUserType userType;

        public eViewModelOfficerLoginPage(ResourceDictionary _resources) : base(_resources)
        {
            // ClearState runs before the status enums are set, and RefreshLocalization then
            // recomputes every localized text for the current language.
            ClearState();
            TitleUid = "officer_login_page_title";
            // The page must be available so that the main view model's BodyDataContext check
            // accepts it at startup.
            IsPageAvailable = true;
            IsLoginViewEnable = true;
            IsOfficer = true;
            LoginEnumType = eLoginStatusEnum.LOGGED_OUT;
            ButtonCancelType = eButtonOfficerLoginCancelEnum.CANCEL;
            ConnectionEnumType = eConnectionState.DISCONNECTED;
            RefreshLocalization();
        }

        // common controls
        #region common controls

        /// <summary>
        /// open file dialog command
        /// </summary>
        private ICommand openFile;

        public ICommand OpenFile
        {
            get
            {
                // The command is created on first use and then cached. It clears old errors first,
                // and the folder dialog is disposed when the lambda ends.
                return openFile
                    ?? (openFile = new eDelegateCommand(() =>
                    {
                        ClearState();
                        using var dialog = new System.Windows.Forms.FolderBrowserDialog();
                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            // The FolderPath setter calls ClearState itself, so the error state
                            // can only be set after this assignment.
                            FolderPath = dialog.SelectedPath;
                            // check on invalid path
                            if (!StringUtils.IsStringAssertLength(FolderPath, 2))
                            {
                                // The error type is set before the field state, so the error text
                                // is already localized when the field turns red.
                                FolderErrorType = eFolderErrorEnum.INVALID_PATH;
                                FolderPathState = eStateSet.ERROR;
                            }
                        }
                    }));
            }
        }

        /// <summary>
        /// logIn command
        /// </summary>
        private ICommand logIn;

        public ICommand LogIn
        {
            get
            {
                // All three checks always run, so every bad field is marked at once. The minimum
                // lengths are 2 for the folder, 8 for the password and 6 for the company name. For
                // example, password "abc" with the other fields valid only marks the password
                // field, and no request is sent.
                return logIn
                    ?? (logIn = new eDelegateCommand(() =>
                    {
                        ClearState();
                        // check on invalid path
                        if (!StringUtils.IsStringAssertLength(FolderPath, 2))
                        {
                            FolderErrorType = eFolderErrorEnum.INVALID_PATH;
                            FolderPathState = eStateSet.ERROR;
                        }
                        if (!StringUtils.IsStringAssertLength(Password, 8))
                        {
                            PasswordState = eStateSet.ERROR;
                        }
                        if (!StringUtils.IsStringAssertLength(CompanyName, 6))
                        {
                            CompanyState = eStateSet.ERROR;
                        }

                        // if all fields are good, try to log in
                        if (CompanyState != eStateSet.ERROR
                             && PasswordState != eStateSet.ERROR
                             && FolderPathState != eStateSet.ERROR)
                        {
                            // The request is sent only when none of the three fields is in the
                            // ERROR state.
                            RequestLogIn(CompanyName, FolderPath, Password);
                        }
                    }));
            }
        }

        /// <summary>
        /// Logout command
        /// </summary>
        private ICommand logOut;

        /// <summary>
        /// Logout event
        /// </summary>
        public Action OnLogOut;

        public ICommand LogOut
        {
            get
            {
                // The command is cached like the others. It logs out, resets this page and then
                // calls OnLogOut.
                return logOut
                ?? (logOut = new eDelegateCommand(() =>
                {
                    RequestLogOut();
                }));
            }
        }

        /// <summary>
        /// The role reported by the API on a successful login. It is used for the "logged in as"
        /// text and is separate from userType, which is the role requested.
        /// </summary>
        public eAppUserType UserTypeLoggedIn { get; set; }

        /// <summary>
        /// determines enabling of the log in page UI elements
        /// </summary>
        private bool isLogInViewEnable;

        /// <summary>
        /// Officer logging button state
        /// </summary>
        private bool isOfficer;

        /// <summary>
        /// Adminisrator logging button state
        /// </summary>
        private bool isAdministrator;

        public bool IsLoginViewEnable
        {
            get { return isLogInViewEnable; }
            set
            {
                if (value != isLogInViewEnable)
                {
                    isLogInViewEnable = value;
                    OnPropertyChanged("IsLoginViewEnable");
                }
            }
        }

        public bool IsOfficer
        {
            get { return isOfficer; }
            set
            {
                if (value != isOfficer)
                {
                    // The two role flags are independent, so setting one true does not clear the
                    // other here. userType follows whichever flag was last turned on.
                    isOfficer = value;
                    // true
                    if (value)
                    {
                        userType = eAppUserType.OFFICER;
                    }
                    OnPropertyChanged("IsOfficer");
                }
            }
        }

        public bool IsAdministrator
        {
            get { return isAdministrator; }
            set
            {
                if (value != isAdministrator)
                {
                    isAdministrator = value;
                    // true
                    if (value)
                    {
                        userType = eAppUserType.ADMIN;
                    }

                    OnPropertyChanged("IsAdministrator");
                }
            }
        }

        /// <summary>
        /// String for status of user.
        /// Logged or not logged
        /// </summary>
        private string logInStatus;

        public string LogInStatus
        {
            get { return logInStatus; }
            set
            {
                if (value != logInStatus)
                {
                    logInStatus = value;
                    // The login status is also shown as the page subtitle.
                    RefeshSubTitle();
                    OnPropertyChanged("LogInStatus");
                }
            }
        }

        /// <summary>
        /// String of connection status
        /// </summary>
        private string connectionStatus;

        public string ConnectionStatus
        {
            get { return connectionStatus; }
            set
            {
                if (value != connectionStatus)
                {
                    connectionStatus = value;
                    OnPropertyChanged("ConnectionStatus");
                }
            }
        }

        /// <summary>
        /// password field
        /// </summary>
        private string password;

        public string Password
        {
            get { return password; }
            set
            {
                if (value != password)
                {
                    // Any edit clears the error marks from the last validation or login attempt.
                    ClearState();
                    password = value;
                    if (String.IsNullOrEmpty(value))
                    {
                        // A null or empty password shows the placeholder hint, and any text hides
                        // it.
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

        private string companyName;

        public string CompanyName
        {
            get { return companyName; }
            set
            {
                if (value != companyName)
                {
                    ClearState();
                    companyName = value;
                    if (String.IsNullOrEmpty(value))
                    {
                        SetCompanyNameHintVisibility(true);
                    }
                    else
                    {
                        SetCompanyNameHintVisibility(false);
                    }

                    OnPropertyChanged("CompanyName");
                }
            }
        }

        /// <summary>
        /// path to folder with keys
        /// </summary>
        private string folderPath;

        public string FolderPath
        {
            get { return folderPath; }
            set
            {
                if (value != folderPath)
                {
                    ClearState();
                    folderPath = value;
                    OnPropertyChanged("FolderPath");
                }
            }
        }

        private string folderErrorText;

        public string FolderErrorText
        {
            get { return folderErrorText; }
            set
            {
                if (value != folderErrorText)
                {
                    folderErrorText = value;
                    OnPropertyChanged("FolderErrorText");
                }
            }
        }

        private eFolderErrorEnum folderErrorType;

        public eFolderErrorEnum FolderErrorType
        {
            get { return folderErrorType; }
            set
            {
                // This setter and the other enum setters below have no equality check and raise no
                // change notification. They always recompute the matching text property, which is
                // what the view sees.
                folderErrorType = value;
                RefreshFolderErrorText();
            }
        }

        private eLoginStatusEnum loginEnumType;

        public eLoginStatusEnum LoginEnumType
        {
            get { return loginEnumType; }
            set
            {
                loginEnumType = value;
                RefreshLogInStatusText();
            }
        }

        private eConnectionState connectionEnumType;

        public eConnectionState ConnectionEnumType
        {
            get { return connectionEnumType; }
            set
            {
                connectionEnumType = value;
                RefreshConnectionStatusText();
            }
        }

        private eLoginResult loginResultType;

        public eLoginResult LoginResultType
        {
            get { return loginResultType; }
            set
            {
                loginResultType = value;
                RefreshResultText();
            }
        }

        private eButtonOfficerLoginCancelEnum buttonCancelType;

        public eButtonOfficerLoginCancelEnum ButtonCancelType
        {
            get { return buttonCancelType; }
            set
            {
                buttonCancelType = value;
                RefreshButtonCancelText();
            }
        }

        private String buttonCancelText;

        public String ButtonCancelText
        {
            get { return buttonCancelText; }
            set
            {
                if (value != buttonCancelText)
                {
                    buttonCancelText = value;
                    OnPropertyChanged("ButtonCancelText");
                }
            }
        }

        /// <summary>
        /// Beckground brush for field "KeysFolderPath"
        /// </summary>
        private eStateSet folderPathState;

        public eStateSet FolderPathState
        {
            get { return folderPathState; }
            set
            {
                if (value != folderPathState)
                {
                    folderPathState = value;
                    // ERROR uses the error brush and UNSET the default brush. Any other eStateSet
                    // value leaves the brush unchanged. The two brush keys must exist in
                    // Resources, or the lookup fails.
                    if (value == eStateSet.ERROR)
                    {
                        FolderPathBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        FolderPathBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged("FolderPathState");
                }
            }
        }

        /// <summary>
        /// Beckground brush for field "PasswordUser"
        /// </summary>
        private eStateSet passwordState;

        public eStateSet PasswordState
        {
            get { return passwordState; }
            set
            {
                if (value != passwordState)
                {
                    passwordState = value;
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

        /// <summary>
        /// Background brush for field "ServiceName"
        /// </summary>
        private eStateSet companyState;

        public eStateSet CompanyState
        {
            get { return companyState; }
            set
            {
                if (value != companyState)
                {
                    companyState = value;
                    if (value == eStateSet.ERROR)
                    {
                        CompanyBrush = (SolidColorBrush)Resources["TextBoxErrorBackgroundBrush"];
                    }
                    else if (value == eStateSet.UNSET)
                    {
                        CompanyBrush = (SolidColorBrush)Resources["TextBoxDefaultBackgroundBrush"];
                    }
                    OnPropertyChanged("CompanyState");
                }
            }
        }

        /// <summary>
        /// visibility of textbox hidden what the password is needed to be entered
        /// </summary>
        private Visibility passwordHintVisibility;

        public Visibility PasswordHintVisibility
        {
            get { return passwordHintVisibility; }
            set
            {
                if (value != passwordHintVisibility)
                {
                    passwordHintVisibility = value;
                    OnPropertyChanged("PasswordHintVisibility");
                }
            }
        }

        /// <summary>
        /// visibility of textbox hidden what the company name is needed to be entered
        /// </summary>
        private Visibility companyNameHintVisibility;

        public Visibility CompanyNameHintVisibility
        {
            get { return companyNameHintVisibility; }
            set
            {
                if (value != companyNameHintVisibility)
                {
                    companyNameHintVisibility = value;
                    OnPropertyChanged("CompanyNameHintVisibility");
                }
            }
        }

        private Brush folderPathBrush;

        public Brush FolderPathBrush
        {
            get { return folderPathBrush; }
            private set
            {
                if (value != folderPathBrush)
                {
                    folderPathBrush = value;
                    OnPropertyChanged("FolderPathBrush");
                }
            }
        }

        private Brush passwordBrush;

        public Brush PasswordBrush
        {
            get { return passwordBrush; }
            private set
            {
                if (value != passwordBrush)
                {
                    passwordBrush = value;
                    OnPropertyChanged("PasswordBrush");
                }
            }
        }

        private Brush companyBrush;

        public Brush CompanyBrush
        {
            get { return companyBrush; }
            set
            {
                if (value != companyBrush)
                {
                    companyBrush = value;
                    OnPropertyChanged("CompanyBrush");
                }
            }
        }

        #endregion common controls

        protected override string GetIconResourceName()
        {
            return "icon_authorization.png";
        }

        /// <summary>
        /// Log In Page available for any user type - Officer and Administrator
        /// </summary>
        public override bool IsAvailableForUser(eAppUserType _userType)
        {
            // The main view model only calls this for pages from index 1, so the result does not
            // decide whether the login page is unlocked.
            return _userType == eAppUserType.OFFICER
                || _userType == eAppUserType.ADMIN;
        }

        private void RefeshSubTitle()
        {
            SubTitle = LogInStatus;
        }

        public void SetPasswordHintVisibility(bool _visible)
        {
            // Hidden rather than Collapsed keeps the hint's layout space when it is not shown.
            PasswordHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }

        public void SetCompanyNameHintVisibility(bool _visible)
        {
            CompanyNameHintVisibility = _visible ? Visibility.Visible : Visibility.Hidden;
        }

        private void ClearState()
        {
            // Setting each state to UNSET also resets its field to the default brush. The result
            // text is collapsed rather than hidden, so it takes no layout space.
            PasswordState = eStateSet.UNSET;
            CompanyState = eStateSet.UNSET;
            FolderPathState = eStateSet.UNSET;

            ResultTextVisibility = Visibility.Collapsed;
        }

        public override void Clear()
        {
            // The Password setter runs ClearState again and shows the password hint. The company
            // name and folder path are kept.
            ClearState();
            Password = null;
        }

        internal void Refresh()
        {
            Clear();
        }

        public override void RefreshLocalization()
        {
            // Rebuilds every derived text from the current enum values, so switching the language
            // changes the text without changing the state.
            RefreshLogInStatusText();
            RefreshFolderErrorText();
            RefreshButtonCancelText();
            RefreshConnectionStatusText();
            RefreshResultText();
        }

        private void RefreshResultText()
        {
            // Only FAIL_SERVICE_TEMPORARY_NOT_VALID sets a text. Any other value leaves the
            // previous ResultText in place.
            switch (LoginResultType)
            {
                case eLoginResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                    ResultText = xLocalization.eLocalizationService.GetInstance().GetValueById(synoVio.eUid.API_FAIL_SERVICE_TEMPORARY_NOT_VALID);
                    break;
            }

        }

        private void RefreshConnectionStatusText()
        {
            string uid = null;
            switch (ConnectionEnumType)
            {
                case eConnectionState.CONNECTED:
                    uid = synoVio.eUid.OFFICER_API__CONNECTION_STATE__CONNECTED;
                    break;

                case eConnectionState.CONNECTING:
                    uid = synoVio.eUid.OFFICER_API__CONNECTION_STATE__CONNECTING;
                    break;

                case eConnectionState.CRYPTOCHANNEL_CREATING:
                    uid = synoVio.eUid.OFFICER_API__CONNECTION_STATE__CRYPTOCHANNEL_CREATING;
                    break;

                case eConnectionState.CRYPTOCHANNEL_ESTABLISHED:
                    uid = synoVio.eUid.OFFICER_API__CONNECTION_STATE__CRYPTOCHANNEL_ESTABLISHED;
                    break;
                case eConnectionState.DISCONNECTED:
                    uid = synoVio.eUid.OFFICER_API__CONNECTION_STATE__DISCONNECTED;
                    break;
            }

            // States without a case, such as AUTHORIZATION or AUTHORIZED, keep the previous
            // connection text. The main view model does not pass those two states here.
            if (uid != null)
            {
                ConnectionStatus = xLocalization.eLocalizationService.GetInstance().GetValueById(uid);
            }
        }

        private void RefreshFolderErrorText()
        {
            string uid = null;
            switch (FolderErrorType)
            {
                case eFolderErrorEnum.INVALID_PATH:
                    uid = synoVio.eUid.INVALID_PATH;
                    break;

                case eFolderErrorEnum.FILE_INVALID:
                    uid = synoVio.eUid.OFFICER_API__LOGIN_RESULT__FAIL_KEYS_FILE_INVALID;
                    break;

                case eFolderErrorEnum.KEYS_NOT_FOUND:
                    uid = synoVio.eUid.OFFICER_API__LOGIN_RESULT__FAIL_KEYS_FILE_NOT_FOUND;
                    break;
            }

            // Error types without a case keep the previous error text.
            if (uid != null)
            {
                FolderErrorText = xLocalization.eLocalizationService.GetInstance().GetValueById(uid);
            }
        }

        private void RefreshButtonCancelText()
        {
            string uid = null;
            switch (ButtonCancelType)
            {
                case eButtonOfficerLoginCancelEnum.CANCEL:
                    uid = synoVio.eUid.CANCEL_BUTTON;
                    break;
                case eButtonOfficerLoginCancelEnum.LOG_OUT:
                    uid = synoVio.eUid.LOG_OUT_BUTTON;
                    break;
            }

            if (uid != null)
            {
                ButtonCancelText = xLocalization.eLocalizationService.GetInstance().GetValueById(uid);
            }
        }

        private void RefreshLogInStatusText()
        {
            xLocalization.eLocalizationService instance = xLocalization.eLocalizationService.GetInstance();
            switch (LoginEnumType)
            {
                case eLoginStatusEnum.LOGGED_OUT:
                    LogInStatus = instance.GetValueById(synoVio.eUid.OFFICER_API__LOGIN_RESULT__FAIL);
                    break;
                case eLoginStatusEnum.AUTHORIZATION:
                    LogInStatus = instance.GetValueById(synoVio.eUid.OFFICER_API__CONNECTION_STATE__OFFICER_AUTHORIZATION);
                    break;
                case eLoginStatusEnum.LOGGED_IN:
                    {
                        // The logged-in text is the success text, a space and the localized role
                        // name. For a role other than OFFICER or ADMIN, LogInStatus keeps its
                        // previous value.
                        string logInResultTranslation = instance.GetValueById(synoVio.eUid.OFFICER_API__LOGIN_RESULT__SUCCESS);
                        switch (UserTypeLoggedIn)
                        {
                            case eAppUserType.OFFICER:
                                LogInStatus = logInResultTranslation
                                    + " " + instance.GetValueById(synoVio.eUid.OFFICER);
                                break;
                            case eAppUserType.ADMIN:
                                LogInStatus = logInResultTranslation 
                                    + " " + instance.GetValueById(synoVio.eUid.ADMINISTRATOR);
                                break;
                        }
                    }
                    break;
            }
        }

        private void RequestLogIn(string _serviceName, string _keysPath, string _password)
        {
            // The password is taken from the argument before the field is cleared. The field is
            // emptied before the call, and its setter also clears the error marks and shows the
            // hint again.
            Password = String.Empty;
            if (apiControl.LogIn(StringUtils.ToAnsi(_serviceName),
                StringUtils.ToAnsi(_keysPath), 
                userType, StringUtils.ToAnsi(_password)))
            {
                // Inputs stay disabled only when the request is accepted. OnLogInStatusChanged
                // turns them back on for most failure results.
                IsLoginViewEnable = false;
            }
        }
        
        private void RequestLogOut()
        {
            // The page is reset before OnLogOut runs, and OnLogOut makes the main view model lock
            // and clear the other pages.
            apiControl.LogOut();
            OnIrrecoverableDisconnect();
            OnLogOut?.Invoke();
        }

        public void OnSessionTimeExpired()
        {
            OnIrrecoverableDisconnect();
        }

        public void OnSessionKick()
        {
            OnIrrecoverableDisconnect();
        }

        private void OnIrrecoverableDisconnect()
        {
            // The status texts and button go back to their logged-out values, and the inputs are
            // enabled again. The typed fields are not cleared.
            LoginEnumType = eLoginStatusEnum.LOGGED_OUT;
            ButtonCancelType = eButtonOfficerLoginCancelEnum.CANCEL;
            ConnectionEnumType = eConnectionState.DISCONNECTED;
            IsLoginViewEnable = true;
        }

        /// <summary>
        /// This page has no API callbacks of its own. The main view model still calls both methods
        /// on every page, so they must exist.
        /// </summary>
        public override void AttachAPICallbacks() { }

        public override void DetachAPICallbacks() { }
        #region callbacks from eViewModelMain

        /// <summary>
        /// Called by the main view model after it cancels the page's result token. SUCCESS sets
        /// UserTypeLoggedIn before LoginEnumType, so the status text names the new role. For
        /// example, FAIL_WRONG_PASSWORD marks the password red and leaves the inputs enabled.
        /// </summary>
        internal void OnLogInStatusChanged(eAppUserType _userType, eLoginResult _result)
        {
            switch (_result)
            {
                case eLoginResult.SUCCESS:
                    UserTypeLoggedIn = _userType;
                    ButtonCancelType = eButtonOfficerLoginCancelEnum.LOG_OUT;
                    LoginEnumType = eLoginStatusEnum.LOGGED_IN;
                    break;
                case eLoginResult.FAIL_PASSWORD_IS_TOO_SHORT:
                    PasswordState = eStateSet.ERROR;
                    break;
                case eLoginResult.FAIL_KEYS_FILE_NOT_FOUND:
                    FolderErrorType = eFolderErrorEnum.KEYS_NOT_FOUND;
                    FolderPathState = eStateSet.ERROR;
                    break;
                case eLoginResult.FAIL_KEYS_FILE_INVALID:
                    FolderErrorType = eFolderErrorEnum.FILE_INVALID;
                    FolderPathState = eStateSet.ERROR;
                    break;
                case eLoginResult.FAIL_INVALID_WEB_PROXY_IP_ADDRESS:
                    // An invalid web proxy address shows the same "service temporarily not valid"
                    // message. Unlike that result, though, it leaves the inputs enabled.
                    LoginResultType = eLoginResult.FAIL_SERVICE_TEMPORARY_NOT_VALID;
                    ResultTextVisibility = Visibility.Visible;
                    break;
                case eLoginResult.FAIL_WRONG_PASSWORD:
                    PasswordState = eStateSet.ERROR;
                    break;
                case eLoginResult.FAIL_SERVICE_TEMPORARY_NOT_VALID:
                    LoginResultType = eLoginResult.FAIL_SERVICE_TEMPORARY_NOT_VALID;
                    ResultTextVisibility = Visibility.Visible;
                    break;
                default:
                    break;
            }

            // login controls stay enabled unless logged in or the service is temporarily unavailable
            IsLoginViewEnable = _result != eLoginResult.SUCCESS 
                && _result != eLoginResult.FAIL_SERVICE_TEMPORARY_NOT_VALID;
        }

        #endregion callbacks from eViewModelMain
    }
}
