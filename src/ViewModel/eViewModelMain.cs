/*
 * Drives the main window: it builds the page list, shows the login page, loads the language list,
 * applies localization and then subscribes to events from the shared API control object. API
 * events come in through the handlers below. A successful login unlocks the pages open to the
 * user's role and starts the session timer in the status bar. A disconnect, session kick or
 * session expiry goes through OnDisconnected, which returns to the login page and locks, cancels
 * and clears every other page. Both of those loops skip index 0, so the login page must stay the
 * first page added. Dispose removes the five event handlers and disposes the API control.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using synoVio.Enums;
using synoVio.OfficerAPI;
using synoVio.ViewModel;
using synoVio.Utils;

namespace synoVio.ViewModel
{
    class eViewModelMain : eViewModelBase, IDisposable
    {
        /// <summary>
        /// Comes from GetInstance once per view model. Dispose later removes every handler that
        /// InitAPIControl attaches to it.
        /// </summary>
        private readonly eOfficerAPIControl apiControl = eOfficerAPIControl.GetInstance();
        /// <summary>
        /// The page shown in the body. It stays null until OpenLogInPage runs in the constructor.
        /// </summary>
        private eAbstractPage bodyDataContext;
        private string title;
        private string version;
        private ObservableCollection<CultureInfo> languages;
        private ObservableCollection<eAbstractPage> pages;
        private eViewModelStatusBar status = new eViewModelStatusBar();

        private CultureInfo currentLanguage;

        /// <summary>
        /// Pages must exist before OpenLogInPage looks up the login page and before Localize loops
        /// over Pages. InitLocalizationList must set CurrentLanguage before Localize reads the
        /// service's culture.
        /// </summary>
        internal eViewModelMain(ResourceDictionary _resources)
        {
            // ********* UI controls *************
            InitUIPages(_resources);
            OpenLogInPage();

            // ********* Settings controls ********
            InitLocalizationList();

            Localize();

            // *********  API  ********
            InitAPIControl();

            Title = xLocalization.eLocalizationService.GetInstance().GetValueById(synoVio.eUid.APP_NAME) + " " + Version;
        }

        /// <summary>
        /// Content carrier property where we change tabs
        /// </summary>
        public eAbstractPage BodyDataContext
        {
            get { return bodyDataContext; }
            set
            {
                // Setting the current page again, or a page whose IsPageAvailable is false, does
                // nothing, so buttons of locked pages have no effect. The value must not be null,
                // because IsPageAvailable is read before any other check.
                if (value != bodyDataContext && value.IsPageAvailable)
                {
                    if (bodyDataContext != null)
                    {
                        // The old page loses its current flag before the new one gets it.
                        bodyDataContext.IsCurrent = false;
                    }
                    value.IsCurrent = true;
                    bodyDataContext = value;
                    // OnPageOpened runs after the field is assigned, so the page already reports
                    // itself as current.
                    bodyDataContext.OnPageOpened();

                    OnPropertyChanged("BodyDataContext");
                }
            }
        }

        /// <summary>
        /// Window's title
        /// </summary>
        public string Title
        {
            get { return title; }
            set
            {
                if (value != title)
                {
                    title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Title label content
        /// </summary>
        public string Version
        {
            get
            {
                // The version string is read once from the executing assembly's four-part version
                // and then cached.
                if (String.IsNullOrEmpty(version))
                {
                    version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                return version;
            }
        }

        public ObservableCollection<CultureInfo> Languages
        {
            get { return languages; }
            set
            {
                if (value != languages)
                {
                    languages = value;
                    OnPropertyChanged("Languages");
                }
            }
        }

        public ObservableCollection<eAbstractPage> Pages
        {
            get { return pages; }
            private set
            {
                if (value != pages)
                {
                    pages = value;
                    OnPropertyChanged("Pages");
                }
            }
        }

        /// <summary>
        /// Status bar viewmodel object
        /// </summary>
        public eViewModelStatusBar Status
        {
            get { return status; }
            private set
            {
                if (value != status)
                {
                    status = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        public CultureInfo CurrentLanguage
        {
            get { return currentLanguage; }
            set
            {
                if (value != currentLanguage)
                {
                    currentLanguage = value;
                    // This setter only stores the LCID in the localization service. It does not
                    // call Localize, so texts are not refreshed from here.
                    xLocalization.eLocalizationService.LanguageLCIDStatic = currentLanguage.LCID;
                    OnPropertyChanged("CurrentLanguage");
                }
            }
        }

        /// <summary>
        /// Open login tab
        /// </summary>
        private void OpenLogInPage()
        {
            // The page is found by its type, and the assignment goes through the BodyDataContext
            // checks. The login page passes them because its constructor sets IsPageAvailable to
            // true.
            BodyDataContext = ListUtils.GetPage<eViewModelOfficerLoginPage>(Pages);
        }

        /// <summary>
        /// The order of AddPage calls fixes the page indexes. The login page must be added first,
        /// because OnDisconnected and OnAuthSuccess start their loops at index 1.
        /// </summary>
        private void InitUIPages(ResourceDictionary _resources)
        {
            Pages = new ObservableCollection<eAbstractPage>();

            // login pages
            eViewModelOfficerLoginPage loginViewModel = new eViewModelOfficerLoginPage(_resources);
            // A logout from the login page ends in OnDisconnected, the same way an API disconnect
            // does.
            loginViewModel.OnLogOut = OnManuallyExited;
            AddPage(loginViewModel);
            AddPage(new eViewModelOfficerPasswordSetupPage(_resources));
            // superuser pages
            AddPage(new eViewModelUserPasswordSetupPage(_resources));
            AddPage(new eViewModelUserPhoneChangerPage(_resources));
            AddPage(new eViewModelMaxDeviceInternalUserPage(_resources));
            AddPage(new eViewModelMaxDeviceGlobalsPage(_resources));
            AddPage(new eViewModelUserInfoPage(_resources));
            AddPage(new eViewModelUserActivityPage(_resources));
        }

        private void OnManuallyExited()
        {
            OnDisconnected();
        }

        private void AddPage(eAbstractPage _item)
        {
            // The lambda captures the page, so clicking its button asks to show that same page,
            // still subject to the IsPageAvailable check.
            _item.OnClick = () =>
            {
                BodyDataContext = _item;
            };
            Pages.Add(_item);
        }

        // API

        private void InitAPIControl()
        {
            // subscribe to API events
            apiControl.OnLogIn += OnLoggedIn;
            apiControl.OnSessionKick += OnSessionKick;
            apiControl.OnSessionTimeExpired += OnSessionTimeExpired;
            apiControl.OnConnectionStateChanged += OnConnectionStateChanged;
            // Dispose detaches these same five handlers.
            apiControl.OnSessionTimeEndChanged += OnSessionTimeEndChanged;
        }

        private void OnConnectionStateChanged(eConnectionState _result)
        {
            eViewModelOfficerLoginPage loginPage = ListUtils.GetPage<eViewModelOfficerLoginPage>(Pages);

            // DISCONNECTED shows the logged-out status, runs the full disconnect and then updates
            // the connection text. AUTHORIZATION only changes the login status, and AUTHORIZED
            // changes nothing. Any other state, such as CONNECTING, shows the logged-out status
            // and updates the connection text.
            switch (_result)
            {
                case eConnectionState.DISCONNECTED:
                    loginPage.LoginEnumType = eLoginStatusEnum.LOGGED_OUT;
                    OnDisconnected();
                    break;
                case eConnectionState.AUTHORIZATION:
                    loginPage.LoginEnumType = eLoginStatusEnum.AUTHORIZATION;
                    // Returning here skips the ConnectionEnumType update, so the connection text
                    // from the previous state stays on screen.
                    return;
                case eConnectionState.AUTHORIZED:
                    return;
                default:
                    loginPage.LoginEnumType = eLoginStatusEnum.LOGGED_OUT;
                    break;
            }
            loginPage.ConnectionEnumType = _result;
        }

        private void OnLoggedIn(eAppUserType _userType, eLoginResult _result, ulong _utcTimeSessionEnd)
        {
            eViewModelOfficerLoginPage loginPage = ListUtils.GetPage<eViewModelOfficerLoginPage>(Pages);
            // Any pending result token on the login page is cancelled before the result is passed
            // to it. Pages are unlocked only when the result is SUCCESS.
            loginPage.CancelResultToken();
            loginPage.OnLogInStatusChanged(_userType, _result);
            switch (_result)
            {
                case eLoginResult.SUCCESS:
                    OnAuthSuccess(_userType, _utcTimeSessionEnd);
                    break;
                default:
                    break;
            }
        }

        public void OnSessionTimeExpired()
        {
            // Pages are locked and the login page is shown before the login page resets its own
            // status texts.
            OnDisconnected();
            eViewModelOfficerLoginPage loginPage = ListUtils.GetPage<eViewModelOfficerLoginPage>(Pages);
            loginPage.OnSessionTimeExpired();
        }

        public void OnSessionKick(string _address)
        {
            OnDisconnected();
            eViewModelOfficerLoginPage loginPage = ListUtils.GetPage<eViewModelOfficerLoginPage>(Pages);
            loginPage.OnSessionKick();
            // The message box shows the address that came with the kick event.
            eMessageBoxUtils.ShowSessionKickMessage(_address);
        }

        private void OnSessionTimeEndChanged(ulong _utcTimeSessionEnd)
        {
            // The session end arrives as a Unix timestamp and is converted before it is handed to
            // the status bar.
            Status.UtcTimeSessionEnd = eTimeUtils.ConvertFromUnixTimestamp(_utcTimeSessionEnd);
        }

        private void OnDisconnected()
        {
            // The login page is opened before the other pages are locked, so the page on screen is
            // never one that has just become unavailable.
            apiControl.OnDisconnected();

            OpenLogInPage();

            // skip the first page because it's a login page
            for (int index = 1; index < Pages.Count; index++)
            {
                // Index 0, the login page, is neither locked nor cleared here, so the company name
                // and folder path typed there are kept.
                eAbstractPage page = Pages[index];
                page.IsPageAvailable = false;
                page.CancelResultToken();
                // clear up data from secured pages
                page.Clear();
                page.DetachAPICallbacks();
            }

            // stop checking session time expiration status
            Status?.OnSessionStop();
        }

        private void OnAuthSuccess(eAppUserType _userType, ulong _utcTimeSessionEnd)
        {
            // first button is a login page - exclude it
            for (int index = 1; index < Pages.Count; index++)
            {
                // A page not open to this role keeps its current IsPageAvailable value, which is
                // false after a disconnect. The attention flag is set on every page from index 1,
                // whether or not the page is available.
                if (Pages[index].IsAvailableForUser(_userType))
                {
                    Pages[index].IsPageAvailable = true;
                }
                Pages[index].IsButtonAttentionEnabled = true;
            }

            // Callbacks are attached on every page, including the login page, whose
            // AttachAPICallbacks does nothing.
            foreach(eAbstractPage item in Pages)
            {
                item.AttachAPICallbacks();
            }

            // set up session time controller
            Status.UtcTimeSessionEnd = eTimeUtils.ConvertFromUnixTimestamp(_utcTimeSessionEnd);
            // The session end is set before the timer starts, so the timer starts from the new end
            // time.
            Status.OnSessionStart();
        }

        private void InitLocalizationList()
        {
            Languages = new ObservableCollection<CultureInfo>(xLocalization.eLocalizationService.GetInstance().InstalledLanguages);
            // First() throws InvalidOperationException if no installed language has the LCID
            // stored in the service.
            CurrentLanguage = Languages.Where(i => i.LCID == xLocalization.eLocalizationService.LanguageLCIDStatic).First();
        }

        public void Dispose()
        {
            // The session timer stops before the API handlers are removed and the API control is
            // disposed.
            status?.OnSessionStop();

            // unsubscribe from API events
            apiControl.OnLogIn -= OnLoggedIn;
            apiControl.OnSessionKick -= OnSessionKick;
            apiControl.OnSessionTimeExpired -= OnSessionTimeExpired;
            apiControl.OnConnectionStateChanged -= OnConnectionStateChanged;
            apiControl.OnSessionTimeEndChanged -= OnSessionTimeEndChanged;
            apiControl.Dispose();
        }

        public void Localize()
        {
            // Every page's texts are refreshed first. The thread culture is then set to the
            // service's current culture, so later number and date formatting follows the chosen
            // language.
            Status?.InvalidateStatus();
            // Localization service
            Title = xLocalization.eLocalizationService.GetInstance().GetValueById(synoVio.eUid.APP_NAME) + " " + Version;
            foreach (eAbstractPage item in Pages)
            {
                item.RefreshLocalization();
            }

            CultureInfo.CurrentCulture = xLocalization.eLocalizationService.GetInstance().CurrentCulture;
        }
    }
}
