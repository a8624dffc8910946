using System.Windows;
using System.Windows.Controls;

namespace synoVio.Views.Auxiliary
{
    /// <summary>
    /// Lets a PasswordBox's text be bound: what is typed reaches the bound property, and the box
    /// empties when the property is emptied. Every box passes its text on from the start, whatever
    /// value (null, empty or text) the bound property holds when the view is built.
    /// </summary>
    public static class ePasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(ePasswordBoxHelper),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        static ePasswordBoxHelper()
        {
            // A class handler reaches every box, also one whose bound value never differed from
            // the default, so never called OnPasswordPropertyChanged.
            EventManager.RegisterClassHandler(typeof(PasswordBox), PasswordBox.PasswordChangedEvent, new RoutedEventHandler(OnPasswordChanged));
        }

        public static string GetPassword(DependencyObject _box) => (string)_box.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject _box, string _value) => _box.SetValue(PasswordProperty, _value);

        private static void OnPasswordPropertyChanged(DependencyObject _sender, DependencyPropertyChangedEventArgs _args)
        {
            PasswordBox box = (PasswordBox)_sender;
            string value = (string)_args.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
        }

        private static void OnPasswordChanged(object _sender, RoutedEventArgs _args)
        {
            PasswordBox box = (PasswordBox)_sender;
            SetPassword(box, box.Password);
        }
    }
}
