using System.Windows.Controls;
using System.Windows.Input;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A DatePicker whose date the user can clear with the Delete key. IsDeletedClicked tells
    /// the program that an empty date was cleared by the user, not left unset.
    /// </summary>
    public class DatePickerVer2 : DatePicker
    {
        public bool IsDeletedClicked { get; private set; }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                SelectedDate = null;
                IsDeletedClicked = true;
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }
    }
}
