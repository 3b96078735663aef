using System.ComponentModel;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// Base of the grid view models: gives them the change notification WPF bindings listen to.
    /// </summary>
    public abstract class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
