/*
 * Code-behind of the user password setup page; it only loads the XAML.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eUserPasswordSetupPageView : UserControl
    {
        public eUserPasswordSetupPageView()
        {
            InitializeComponent();
        }
    }
}
