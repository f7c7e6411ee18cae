using System.ComponentModel;
using Xamarin.Forms;

namespace Galteren.ViewModel
{
    /// <summary>
    /// Base of the page view models: holds the page and raises PropertyChanged for bindings.
    /// </summary>
    public class ViewModelBase<TPage> : INotifyPropertyChanged where TPage : Page
    {
        public TPage ViewPage { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
