/*
 * Edits a signed time in hours, held as a nullable double in the Value dependency property, where
 * the fraction is minutes (1.5 shows as "01:30"). Display writes a value out as text.
 * CalculateTime parses the text back on Enter or on lost focus, and either sets Value or falls
 * back to the previous value. While the user types, txtTime_TextChanged rejects edits that drop
 * the colon or have too many digits by restoring oldString, and the key and mouse handlers keep
 * caretIndex current so the caret can be put back. oldValue and oldString form the restore point,
 * refreshed whenever Value is set.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// Логика взаимодействия для TimePicker.xaml
    /// </summary>
    public partial class TimePicker : UserControl
    {
        /// <summary>
        /// Raised from the property-changed callback with the control as sender and null event
        /// args, so handlers must not read the args.
        /// </summary>
        public event SelectionChangedEventHandler ValueChanged;
        /// <summary>
        /// The default of 0.0 means a control whose value was never set shows "00:00" rather than
        /// the empty ":" form.
        /// </summary>
        private static readonly DependencyProperty ValueProperty =
        DependencyProperty.Register("Value", typeof(double?), typeof(TimePicker), new UIPropertyMetadata(0.0, ValueChangedCallBack));
        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set
            {
                // Setting the value also redraws the text and resets the restore point; the
                // callback raises ValueChanged with null args when the value changes.
                SetValue(ValueProperty, value);
                Display(value);
                oldValue = value;
                oldString = txtTime.Text;
            }
        }

        private static void ValueChangedCallBack(DependencyObject property,
          DependencyPropertyChangedEventArgs args)
        {
            var control = property as TimePicker;
            control.Display((double?)args.NewValue);
            control.oldValue = (double?)args.NewValue;
            control.oldString = control.txtTime.Text;
            if (control.ValueChanged != null)
                control.ValueChanged(control, null);
        }

        /// <summary>
        /// Тип контрола, дни или часы
        /// </summary>
        public bool isDaysControl
        {
            get
            {
                return _isDaysControl;
            }
            set
            {
                // Clearing day mode widens the typed hour field from the default two digits to
                // five.
                if (!value)
                {
                    digitCount = 5;
                }
                _isDaysControl = value;
            }
        }

        public bool IsReadOnly
        {
            get { return isReadOnly; }
            set
            {
                isReadOnly = value;
                txtTime.IsReadOnly = value;
            }
        }

        public int MyBorderThickness
        {
            get { return _myBorderThickness; }
            set { _myBorderThickness = value; }
        }

        /// <summary>
        /// значение не задано или равно нулю
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                // True for null or for exactly zero, so "00:00" counts as empty.
                if (Value != null)
                    return (Value == 0);
                return true;
            }
        }

        public TimePicker()
        {
            InitializeComponent();
            oldValue = null;
        }

        private double? oldValue;
        private string oldString;

        private int digitCount = 2;
        private int caretIndex;
        private bool isReadOnly;
        private bool _isDaysControl = true;
        private int _myBorderThickness = 1;

        private void Display(double? time)
        {
            // Detached while writing, so the text-change handler does not validate or record text
            // set by code as if it were user input.
            txtTime.TextChanged -= txtTime_TextChanged;
            if (time != null)
            {
                // Casting truncates toward zero, so for -1.25 the hours are -1 and the minutes
                // round to -15, shown as "-01:15".
                int hours = (int)(time.Value);
                int minutes = (int)(System.Math.Round((time.Value - hours) * 60));
                // For values between -1 and 0 the hour part is 0 and would lose its sign, so the
                // minus is added by hand: -0.5 becomes "-00:30".
                string hoursText = (time.Value < 0 && hours == 0 ? "-" : "") + hours.ToString("00");

                if (isDaysControl)
                    txtTime.Text = hoursText + ":" + System.Math.Abs(minutes).ToString("00");
                else
                {
                    txtTime.Text = hoursText + ":" + System.Math.Abs(minutes).ToString("00");
                }
            }
            else
            {
                // A lone colon is the empty form, and CalculateTime reads it back as null.
                txtTime.Text = ":";
            }
            txtTime.TextChanged += txtTime_TextChanged;
        }

        private void CalculateTime(string stringTime)
        {
            bool isOk = true;
            int hours = 0;
            int minutes = 0;
            string str_hours = string.Empty;
            string str_minutes = string.Empty;

            // Text with no colon is invalid; with more than one colon, only the first two parts
            // are read.
            if (!stringTime.Contains(':'))
            {
                isOk = false;
            }
            else
            {
                var times = stringTime.Split(':');
                str_hours = times[0].Trim();
                str_minutes = times[1].Trim();
            }

            if (isOk)
            {
                if (!int.TryParse(str_hours, out hours))
                {
                    isOk = false;
                }
            }

            if (isOk)
            {
                if (!int.TryParse(str_minutes, out minutes))
                {
                    // An empty minutes part counts as zero, so "5:" gives 5.0.
                    if (str_minutes.Length > 0)
                    {
                        isOk = false;
                    }
                    else
                    {
                        minutes = 0;
                    }
                }
            }

            // Only day mode limits hours to 0–23; otherwise any integer hour is accepted.
            if (isDaysControl)
            {
                if (isOk && (hours < 0 || hours > 23))
                {
                    isOk = false;
                }
            }

            if (isOk && (minutes < 0 || minutes > 59))
            {
                isOk = false;
            }

            if (isOk)
            {
                double time = System.Math.Abs(hours) + (minutes) / 60.0;
                // The text sign check is needed because "-00" parses as 0: "-00:30" gives 0.5 and
                // then -0.5, matching what Display writes.
                if (hours < 0 || str_hours.StartsWith("-"))
                {
                    time = -1 * time;
                }

                Value = time;
            }
            else
            {
                // Text cleared to ":" sets null; any other bad input puts back the last accepted
                // value, which also redraws its text.
                if (str_hours.Length == 0 && str_minutes.Length == 0)
                {
                    Value = null;
                }
                else
                {
                    Value = oldValue;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Display(Value);
            oldValue = Value;
            oldString = txtTime.Text;
            // MyBorderThickness is copied to the text box only here, at load.
            txtTime.BorderThickness = new Thickness(MyBorderThickness);
        }

        private void SetOldString()
        {
            txtTime.TextChanged -= txtTime_TextChanged;
            txtTime.Text = oldString;
            txtTime.TextChanged += txtTime_TextChanged;

            // The stored caret can lie beyond the restored text, so it is clamped to the text
            // length.
            if (caretIndex > txtTime.Text.Length)
            {
                txtTime.CaretIndex = txtTime.Text.Length;
            }
            else
            {
                txtTime.CaretIndex = caretIndex;
            }
        }

        public void Select(int start, int length)
        {
            txtTime.Focus();
            txtTime.Select(start, length);
        }

        private void txtTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Deleting all text redraws the empty ":" form instead of leaving the box blank.
            if (txtTime.Text.Length == 0)
            {
                Display(null);
                return;
            }

            if (!txtTime.Text.Contains(':'))
            {
                SetOldString();
                return;
            }

            var times = txtTime.Text.Split(':');

            var str_hours = times[0];
            // A leading minus does not count toward the hour digit limit, so "-12:00" passes in
            // day mode.
            if (str_hours.Length > 1 &&
                str_hours[0] == '-')
            {
                str_hours = str_hours.Substring(1, str_hours.Length - 1);
            }
            // Restores the last good text when the hours exceed digitCount or the minutes exceed
            // two characters.
            if ((str_hours.Length > digitCount) || (times[1].Length > 2))
            {
                SetOldString();
                return;
            }

            // Accepted text becomes the new restore point, together with the caret position.
            oldString = txtTime.Text;
            caretIndex = txtTime.CaretIndex;
        }

        private void txtTime_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                CalculateTime(txtTime.Text);
            }
            caretIndex = txtTime.CaretIndex;
        }

        private void txtTime_LostFocus(object sender, RoutedEventArgs e)
        {
            CalculateTime(txtTime.Text);
        }

        private void txtTime_IsMouseCaptureWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            caretIndex = txtTime.CaretIndex;
        }

        private void txtTime_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Recorded before the key changes the text, so a rejected edit can put the caret back
            // where it was.
            caretIndex = txtTime.CaretIndex;
        }
    }
}
