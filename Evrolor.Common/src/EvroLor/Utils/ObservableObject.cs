using System.ComponentModel;

namespace EvroLor.Utils
{
    /// <summary>
    /// Base of the view objects that WPF binds to (shift overview rows and cells, start dialogs).
    /// </summary>
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
