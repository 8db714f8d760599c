/*
 * Base for bindable view models: a subclass calls OnPropertyChanged with a property's name, and ?.
 * skips raising it when nobody listens.
 */
using System.ComponentModel;

namespace Eldavel.Mobile.Shared.Models.Main
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
