using System.Windows.Controls;

namespace synoVio.Controls
{
    /// <summary>
    /// The activity page's filters: period, dates and filter rows of an eViewModelFilterControl.
    /// </summary>
    public partial class eFilterControl : UserControl
    {
        public eFilterControl()
        {
            InitializeComponent();
        }
    }
}
