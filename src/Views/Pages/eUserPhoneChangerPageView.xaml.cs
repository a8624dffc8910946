/*
 * Code-behind of the user phone change page; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eUserPhoneChangerPageView : UserControl
    {
        public eUserPhoneChangerPageView()
        {
            InitializeComponent();
        }
    }
}
