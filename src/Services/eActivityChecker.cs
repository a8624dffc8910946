using System.Windows.Input;

using synoVio.OfficerAPI;

namespace synoVio.Services
{
    /// <summary>
    /// Reports the user's key presses and mouse clicks in the program to the session, which moves
    /// the session's end.
    /// </summary>
    internal class eActivityChecker : IService
    {
        private static eActivityChecker instance;
        // The UI thread's input manager, kept so that Stop unhooks from any thread: read on a
        // thread that is not the UI (STA) thread, InputManager.Current throws.
        private InputManager inputManager;

        internal static eActivityChecker GetInstance()
        {
            return instance ?? (instance = new eActivityChecker());
        }

        public void Start()
        {
            Stop();
            inputManager = InputManager.Current;
            inputManager.PostProcessInput += OnPostProcessInput;
        }

        public void Stop()
        {
            if (inputManager != null)
            {
                inputManager.PostProcessInput -= OnPostProcessInput;
            }
        }

        private void OnPostProcessInput(object _sender, ProcessInputEventArgs _args)
        {
            InputEventArgs input = _args.StagingItem.Input;
            if (input.RoutedEvent == Keyboard.KeyDownEvent || input.RoutedEvent == Mouse.MouseDownEvent)
            {
                eOfficerAPIControl.GetInstance().OnUiActivity();
            }
        }
    }
}
