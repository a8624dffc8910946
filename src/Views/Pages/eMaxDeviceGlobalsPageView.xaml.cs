/*
 * Code-behind of the global device-limit page; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eMaxDeviceGlobalsPageView : UserControl
    {
        public eMaxDeviceGlobalsPageView()
        {
            InitializeComponent();
        }
    }
}
