/*
 * Base class that lets view models tell bindings, by property name, that a property has changed.
 */
namespace synoVio.ViewModel
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class eViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string _name)
        {
            // The null-conditional call skips raising when no handler has subscribed.
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(_name));
        }
    }
}
