/*
 * Code-behind of the internal user device-limit page; it only loads the XAML.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eMaxDeviceInternalUserPageView : UserControl
    {
        public eMaxDeviceInternalUserPageView()
        {
            InitializeComponent();
        }
    }
}
