/*
 * Code-behind of the officer login page; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace synoVio.Views.Pages
{
    public partial class eOfficerLoginPageView : UserControl
    {
        public eOfficerLoginPageView()
        {
            InitializeComponent();
        }
    }
}
