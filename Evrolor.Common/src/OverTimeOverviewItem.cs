/*
 * Holds a fixed description and an hours amount, and raises a change notice for the formatted
 * hours text each time the amount is set.
 */
using System.ComponentModel;

namespace Evrolor.Common
{
    public class OverTimeOverviewItem : INotifyPropertyChanged
    {
        private string description;
        private decimal hours;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Description
        {
            get
            {
                return description;
            }
        }
        public decimal Hours
        {
            get
            {
                return hours;
            }
            set
            {
                hours = value;
                // The notice names HoursString, not Hours, so listeners are told to re-read the
                // formatted text; it fires even when the new value equals the old.
                NotifyPropertyChanged("HoursString");
            }
        }

        public string HoursString
        {
            get
            {
                // Always two decimals, for example 7.5 becomes "7.50", using the current culture's
                // separator.
                return hours.ToString("0.00");
            }
        }

        public OverTimeOverviewItem(string description)
        {
            this.description = description;
        }

        private void NotifyPropertyChanged(string property)
        {
            // With no subscribers, setting Hours raises nothing.
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
