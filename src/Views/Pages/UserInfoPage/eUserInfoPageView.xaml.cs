/*
 * Code-behind of the user info page; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages.UserInfoPage
{
    public partial class eUserInfoPageView : UserControl
    {
        public eUserInfoPageView()
        {
            InitializeComponent();
        }
    }
}
