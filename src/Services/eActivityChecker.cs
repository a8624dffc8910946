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

        internal static eActivityChecker GetInstance()
        {
            return instance ?? (instance = new eActivityChecker());
        }

        public void Start()
        {
            InputManager.Current.PostProcessInput -= OnPostProcessInput;
            InputManager.Current.PostProcessInput += OnPostProcessInput;
        }

        public void Stop()
        {
            InputManager.Current.PostProcessInput -= OnPostProcessInput;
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
