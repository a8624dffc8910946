/*
 * Keeps the application to one running instance. OnStartup opens a named auto-reset event and a
 * named mutex. The process that creates the mutex builds the main window and its view model,
 * starts localization and the activity checker, and starts a thread that waits on the event. A
 * later launch finds the mutex taken, signals the event and shuts down, which makes the first
 * instance bring its window forward. Normal exit and the unhandled-exception path share one
 * cleanup step.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using synoVio.Services;
using synoVio.Utils;
using synoVio.ViewModel;
using xLocalization;

namespace synoVio
{
    public partial class App : Application
    {
        private EventWaitHandle eventWaitHandle;
        private Mutex mutexObj;
        private eActivityChecker activityChecker;
        private eViewModelMain viewModelMain;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, "94AE3A49-5413-4960-A713-E6B56B63E49E");
            // createdNew is true only in the process that creates the mutex; a second launch gets
            // false and takes the else branch.
            mutexObj = new Mutex(true, "09C0BAEC-3933-47DF-976A-4D4A15E42DE9", out bool createdNew);

            if (createdNew)
            {
                AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
                StartLocalizationSerice();
                MainWindow mainWindow = new MainWindow();
                eViewModelMain vm = new eViewModelMain(mainWindow.Resources);
                viewModelMain = vm;
                mainWindow.DataContext = vm;
                var localizaionService = eLocalizationService.GetInstance();
                localizaionService.OnLanguageUpdate += () =>
                {
                    vm.Localize();
                };
                mainWindow.Show();
                activityChecker = eActivityChecker.GetInstance();
                activityChecker.Start();
                StartWindowTopInstHook();
            }
            else
            {
                // Wakes the waiting thread in the running instance; this process then exits
                // without opening a window.
                eventWaitHandle.Set();
                Current.Shutdown();
            }
        }

        private void StartWindowTopInstHook()
        {
            new Thread(() => {
                // The event is auto-reset, so each Set releases one wait and each extra launch
                // leads to one ShowMainWindow call. IsBackground keeps this endless loop from
                // holding the process open.
                while (eventWaitHandle.WaitOne())
                {
                    // Window calls have to run on the UI thread, so they go through the
                    // dispatcher.
                    Current.Dispatcher.Invoke(ShowMainWindow);
                }
            })
            { IsBackground = true }.Start();
        }

        private void ShowMainWindow()
        {
            var mainWindow = (MainWindow)Current.MainWindow;
            if (mainWindow.IsVisible == false)
            {
                mainWindow.Show();
            }

            if (mainWindow.WindowState == WindowState.Minimized)
            {
                mainWindow.WindowState = WindowState.Normal;
            }
            mainWindow.Activate();
            // Turning Topmost on and straight off lifts the window above the others without
            // leaving it pinned there.
            mainWindow.Topmost = true;
            mainWindow.Topmost = false;
        }

        /// <summary>
        /// A normal exit stops the activity checker and ends the API session. The view model is
        /// the one OnStartup kept: by now the closed window has cleared MainWindow.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            OnExit();
            viewModelMain?.Dispose();
            base.OnExit(e);
        }

        private void OnExit()
        {
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
            activityChecker?.Stop();
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Cleanup runs before the message box, so the activity checker is stopped first; the
            // process then ends with exit code -1.
            OnExit();
            eMessageBoxUtils.ShowAppExceptionMessageBox();
            Environment.Exit(-1);
        }

        private void StartLocalizationSerice()
        {
            var uri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            var path = Path.GetDirectoryName(uri.LocalPath);
            var localizaionService = eLocalizationService.GetInstance();
            localizaionService.SubstituteText = "*^#%#@";
            localizaionService.SetConfigPath(path + @"\app.conf");
            localizaionService.SetLocalizationRootFolderPath(path + @"\Resources\loc\");
            localizaionService.Start();
        }
    }
}
