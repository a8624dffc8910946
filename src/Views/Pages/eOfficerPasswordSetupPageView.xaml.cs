/*
 * Code-behind of the officer password setup page; it only loads the XAML.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eOfficerPasswordSetupPageView : UserControl
    {
        public eOfficerPasswordSetupPageView()
        {
            InitializeComponent();
        }
    }
}
