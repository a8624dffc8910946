/*
 * Provides the shared base for the tool's page view models. It builds each page's icon from a name
 * the subclass supplies, and it holds the title, subtitle, result text and button state that views
 * bind to, raising a change notification only when a value actually differs. Subclasses supply
 * input reset (Clear), localization refresh, user-type filtering and API callback subscription. A
 * shown result can be hidden after a fixed delay through HideResultAfterTime. That method shares
 * one cancellation source with CancelResultToken, so starting a new hide or receiving a new result
 * cancels the pending one.
 */
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using xLocalization;
using synoVio.Enums;
using synoVio.Interfaces;
using synoVio.OfficerAPI;

namespace synoVio.ViewModel
{
    //------------------------------------------------------------------------------
    internal abstract class eAbstractPage : eViewModelBase, IAPIListener, IClearable
    {
        //------------------------------------------------------------------------------
        private string titleUid;
        //------------------------------------------------------------------------------
        private bool isCurrent;
        //------------------------------------------------------------------------------
        private bool isPageAvailable;
        //------------------------------------------------------------------------------
        private string subTitle;
        //------------------------------------------------------------------------------
        private System.Windows.ResourceDictionary resources;
        //------------------------------------------------------------------------------
        private BitmapImage image;
        //------------------------------------------------------------------------------
        private string resultText;
        //------------------------------------------------------------------------------
        private Visibility resultTextVisibility;
        //------------------------------------------------------------------------------
        private bool isButtonAttentionEnabled;
        //------------------------------------------------------------------------------
        private System.Threading.CancellationTokenSource tokenSource;
        //------------------------------------------------------------------------------
        protected readonly eOfficerAPIControl apiControl = eOfficerAPIControl.GetInstance();
        //------------------------------------------------------------------------------
        internal eAbstractPage(System.Windows.ResourceDictionary _resources)
        {
            // Resources is assigned first, so subclass constructors, which run after this one, can
            // already read brushes from it.
            Resources = _resources;
            // GetIconResourceName is abstract and is called inside the base constructor, before
            // the derived constructor body runs, so overrides must return a value that does not
            // depend on state the derived constructor sets. The name is appended to the Icons
            // folder path inside the officer_tool assembly; for example
            // "icon_password_officer.png" resolves to Resources/Icons/icon_password_officer.png
            // there.
            Image = new BitmapImage(
                new System.Uri(
                    "pack://application:,,,/officer_tool;component/Resources/Icons/" +
                    GetIconResourceName(), System.UriKind.RelativeOrAbsolute));
        }
        //------------------------------------------------------------------------------
        public string TitleUid
        {
            get
            {
                return titleUid;
            }
            set
            {
                // Every setter in these view models follows this pattern: the field is written and
                // PropertyChanged is raised only when the value differs. Assigning the current
                // value again causes no notification and none of the setter's side effects.
                if (value != titleUid)
                {
                    titleUid = value;
                    OnPropertyChanged("TitleUid");
                }
            }
        }
        //------------------------------------------------------------------------------
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                if (value != isCurrent)
                {
                    isCurrent = value;
                    OnPropertyChanged("IsCurrent");
                }
            }
        }
        //------------------------------------------------------------------------------
        public bool IsPageAvailable
        {
            get
            {
                return isPageAvailable;
            }
            set
            {
                if (value != isPageAvailable)
                {
                    isPageAvailable = value;
                    // Any change of availability, in either direction, runs the subclass's Clear
                    // before the view is notified, so a page that is switched on starts with empty
                    // input; setting the same value again keeps what was entered.
                    Clear();
                    OnPropertyChanged("IsPageAvailable");
                }
            }
        }
        //------------------------------------------------------------------------------
        public string SubTitle
        {
            get
            {
                return subTitle;
            }
            set
            {
                if (value != subTitle)
                {
                    subTitle = value;
                    OnPropertyChanged("SubTitle");
                }
            }
        }
        //------------------------------------------------------------------------------
        public ResourceDictionary Resources
        {
            get
            {
                return resources;
            }
            set
            {
                if (value != resources)
                {
                    resources = value;
                    OnPropertyChanged("Resources");
                }
            }
        }
        //------------------------------------------------------------------------------
        public BitmapImage Image
        {
            get
            {
                return image;
            }
            set
            {
                if (value != image)
                {
                    image = value;
                    OnPropertyChanged("Image");
                }
            }
        }
        //------------------------------------------------------------------------------
        public string ResultText
        {
            get
            {
                return resultText;
            }
            set
            {
                if (value != resultText)
                {
                    resultText = value;
                    OnPropertyChanged("ResultText");
                }
            }
        }
        //------------------------------------------------------------------------------
        public Visibility ResultTextVisibility
        {
            get
            {
                return resultTextVisibility;
            }
            set
            {
                if (value != resultTextVisibility)
                {
                    resultTextVisibility = value;
                    OnPropertyChanged("ResultTextVisibility");
                }
            }
        }
        //------------------------------------------------------------------------------
        public bool IsButtonAttentionEnabled
        {
            get
            {
                return isButtonAttentionEnabled;
            }
            set
            {
                if (value != isButtonAttentionEnabled)
                {
                    isButtonAttentionEnabled = value;
                    OnPropertyChanged("IsButtonAttentionEnabled");
                }
            }
        }

        //------------------------------------------------------------------------------
        private System.Windows.Input.ICommand openThisPage;
        public System.Windows.Input.ICommand OpenThisPage
        {
            get
            {
                // The command is created on first read and then reused, so every binding shares
                // one instance.
                return openThisPage ?? (openThisPage = new synoVio.Utils.eDelegateCommand(() =>
                {
                    // OnClick is read when the command executes, not when it is created, so the
                    // handler can be assigned or replaced at any time; with no handler the command
                    // does nothing.
                    OnClick?.Invoke();
                }));
            }
        }
        //------------------------------------------------------------------------------
        public System.Action OnClick;
        //------------------------------------------------------------------------------
        protected abstract string GetIconResourceName();
        //------------------------------------------------------------------------------
        public abstract bool IsAvailableForUser(eAppUserType userType);
        //------------------------------------------------------------------------------
        public virtual void OnPageOpened()
        {
        }
        //------------------------------------------------------------------------------
        public abstract void Clear();
        //------------------------------------------------------------------------------
        public abstract void RefreshLocalization();
        //---------------------------------------------------------------------------
        public void CancelResultToken()
        {
            // This cancels the most recent source; HideResultAfterTime cancels the one it
            // replaces, so no earlier hide is left pending.
            tokenSource?.Cancel();
        }
        //---------------------------------------------------------------------------
        public void HideResultAfterTime()
        {
            // The pending hide, if any, is cancelled, and a new source is created for this delay.
            CancelResultToken();
            // The old source has already been cancelled, so replacing the field means a later
            // CancelResultToken or HideResultAfterTime reaches only this delay.
            tokenSource = new System.Threading.CancellationTokenSource();
            // The token is copied to a local so the task keeps watching this delay's own source
            // even after a later call replaces the field.
            System.Threading.CancellationToken token = tokenSource.Token;
            Task.Run(async () =>
            {
                // If the token is cancelled during the two-second wait, Task.Delay ends with a
                // cancellation exception and the next line is skipped, so the text stays visible;
                // the exception stays inside the returned task, which nothing awaits.
                await Task.Delay(2000, token);
                // This assignment runs on a thread-pool thread, not on the thread that called
                // HideResultAfterTime.
                ResultTextVisibility = Visibility.Collapsed;
            });
        }
        //---------------------------------------------------------------------------
        public abstract void AttachAPICallbacks();
        /// <summary>
        /// Subclasses add and remove their result handlers on apiControl here, and the two calls
        /// must be paired: attaching twice adds the handler twice, and each result would then be
        /// handled twice.
        /// </summary>
        public abstract void DetachAPICallbacks();

    }
}
