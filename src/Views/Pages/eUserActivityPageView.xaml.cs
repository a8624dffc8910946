/*
 * Code-behind of the user activity page. Besides loading the XAML, it handles the copy command by
 * putting the grid's selected events on the clipboard.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using synoVio.UIControls;
using synoVio.ViewModel.Pages.UserEventsPage;

namespace synoVio.Views.Pages
{
    public partial class eUserActivityPageView : UserControl
    {
        public eUserActivityPageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Puts the selected events on the clipboard, as events and as text.
        /// </summary>
        private void OnCopyExecuted(object _sender, ExecutedRoutedEventArgs _args)
        {
            eUsersActivityClipboardObject clipboardObject = new eUsersActivityClipboardObject();
            // Every selected row must be an eViewModelEvent, or the cast throws.
            clipboardObject.SetData(EventsGrid.SelectedItems.Cast<eViewModelEvent>().ToList());
            Clipboard.SetDataObject(clipboardObject);
        }
    }
}
