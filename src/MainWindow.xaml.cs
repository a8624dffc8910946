/*
 * Main window of the program, built from its XAML by InitializeComponent.
 */
using System.Windows;

namespace synoVio
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
