using System.ComponentModel;

namespace EvroLor.Utils.Wawi
{
    /// <summary>
    /// One price of a row of the merchandise database (WaWi): its current value, the new value
    /// worked out or typed in, and whether it is marked for change.
    /// </summary>
    public class WawiPriceChange : INotifyPropertyChanged
    {
        private decimal? value;
        private decimal? newValue;
        private bool isChanges;

        public event PropertyChangedEventHandler PropertyChanged;

        public WawiPriceChange()
        {
        }

        public WawiPriceChange(decimal? value)
        {
            this.value = value;
        }

        public decimal? Value
        {
            get { return value; }
            set { this.value = value; OnPropertyChanged(nameof(Value)); }
        }

        public decimal? NewValue
        {
            get { return newValue; }
            set { newValue = value; OnPropertyChanged(nameof(NewValue)); }
        }

        /// <summary>
        /// Marked to be written.
        /// </summary>
        public bool IsChanges
        {
            get { return isChanges; }
            set { isChanges = value; OnPropertyChanged(nameof(IsChanges)); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
