using System.Windows;
using System.Windows.Controls;

namespace synoVio.Views.Auxiliary
{
    /// <summary>
    /// Lets a PasswordBox's text be bound: what is typed reaches the bound property, and the box
    /// empties when the property is emptied. The box starts listening at the bound value's first
    /// arrival; the pages' passwords start as null, which differs from the default.
    /// </summary>
    public static class ePasswordBoxHelper
    {
        public static readonly DependencyProperty PasswordProperty = DependencyProperty.RegisterAttached(
            "Password", typeof(string), typeof(ePasswordBoxHelper),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordPropertyChanged));

        public static string GetPassword(DependencyObject _box) => (string)_box.GetValue(PasswordProperty);

        public static void SetPassword(DependencyObject _box, string _value) => _box.SetValue(PasswordProperty, _value);

        private static void OnPasswordPropertyChanged(DependencyObject _sender, DependencyPropertyChangedEventArgs _args)
        {
            PasswordBox box = (PasswordBox)_sender;
            box.PasswordChanged -= OnPasswordChanged;
            string value = (string)_args.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
            box.PasswordChanged += OnPasswordChanged;
        }

        private static void OnPasswordChanged(object _sender, RoutedEventArgs _args)
        {
            PasswordBox box = (PasswordBox)_sender;
            SetPassword(box, box.Password);
        }
    }
}
