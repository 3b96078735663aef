using System;
using System.Windows.Controls;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A DatePicker for a day of the year (the program reads day and month of Value, e.g. for
    /// the expiry date of vacation); Value is the chosen date or null.
    /// </summary>
    public class DayMonthYearPicker : DatePicker
    {
        public DateTime? Value
        {
            get { return SelectedDate; }
            set { SelectedDate = value; }
        }
    }
}
