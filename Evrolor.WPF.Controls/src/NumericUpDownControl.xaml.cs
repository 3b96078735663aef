using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// Kind of the number a NumericUpDownControl shows.
    /// </summary>
    public enum NumericUpDownValueType
    {
        Number
    }

    /// <summary>
    /// A text box for a number with up and down buttons. The buttons and the arrow keys change the
    /// value by Increment; typed text is taken on Enter or when the box loses focus. The value is
    /// kept within MinValue and MaxValue.
    /// </summary>
    public partial class NumericUpDownControl : UserControl
    {
        public event SelectionChangedEventHandler ValueChanged;

        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(double?), typeof(NumericUpDownControl),
          new UIPropertyMetadata(0.0, ValueChangedCallBack, CoerceValueCallBack));

        // Without limits set, the control takes any whole-number range the program stores in it
        // (years, minutes, counts, negative hours).
        public static readonly DependencyProperty MinValueProperty =
          DependencyProperty.Register("MinValue", typeof(double), typeof(NumericUpDownControl), new UIPropertyMetadata((double)int.MinValue));

        public static readonly DependencyProperty MaxValueProperty =
          DependencyProperty.Register("MaxValue", typeof(double), typeof(NumericUpDownControl), new UIPropertyMetadata((double)int.MaxValue));

        public static readonly DependencyProperty IncrementProperty =
          DependencyProperty.Register("Increment", typeof(double), typeof(NumericUpDownControl), new UIPropertyMetadata(1.0));

        public static readonly DependencyProperty ValueTypeProperty =
          DependencyProperty.Register("ValueType", typeof(NumericUpDownValueType), typeof(NumericUpDownControl), new UIPropertyMetadata(NumericUpDownValueType.Number));

        /// <summary>
        /// Redraws the text and raises ValueChanged with null args.
        /// </summary>
        private static void ValueChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = property as NumericUpDownControl;
            control.Display();

            if (control.ValueChanged != null)
                control.ValueChanged(control, null);
        }

        private static object CoerceValueCallBack(DependencyObject property, object baseValue)
        {
            var control = property as NumericUpDownControl;
            var value = (double?)baseValue;
            if (value == null)
                return null;
            return Math.Min(Math.Max(value.Value, control.MinValue), control.MaxValue);
        }

        private int numOfDecimals = 2;

        public NumericUpDownControl()
        {
            InitializeComponent();
            Display();
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public double MaxValue
        {
            get { return (double)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public NumericUpDownValueType ValueType
        {
            get { return (NumericUpDownValueType)GetValue(ValueTypeProperty); }
            set { SetValue(ValueTypeProperty, value); }
        }

        /// <summary>
        /// Decimal places kept from typed text and shown at most; trailing zeros are not shown.
        /// </summary>
        public int NumOfDecimals
        {
            get { return numOfDecimals; }
            set
            {
                numOfDecimals = value;
                Display();
            }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return txtValue.TextAlignment; }
            set { txtValue.TextAlignment = value; }
        }

        /// <summary>
        /// The value, or defaultValue (0 when that is null too) while the control holds none.
        /// </summary>
        public double ValueDefault(double? defaultValue = null)
        {
            return Value ?? defaultValue ?? 0;
        }

        /// <summary>
        /// Lifts the limits to the whole range of the value.
        /// </summary>
        public void SetLimitsToMax()
        {
            MinValue = double.MinValue;
            MaxValue = double.MaxValue;
        }

        private void Display()
        {
            string format = numOfDecimals > 0 ? "0." + new string('#', numOfDecimals) : "0";
            txtValue.Text = Value == null ? string.Empty : Value.Value.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Takes the typed number, rounded to NumOfDecimals; text that is no number brings the
        /// shown value back.
        /// </summary>
        private void Commit()
        {
            double typed;
            if (double.TryParse(txtValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out typed))
                Value = Math.Round(typed, numOfDecimals);
            Display();
        }

        private void Step(double direction)
        {
            Commit();
            Value = Math.Round(ValueDefault() + direction * Increment, numOfDecimals);
        }

        private void Up_Click(object sender, RoutedEventArgs e)
        {
            Step(1);
        }

        private void Down_Click(object sender, RoutedEventArgs e)
        {
            Step(-1);
        }

        private void txtValue_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Commit();
            }
            else if (e.Key == Key.Up)
            {
                Step(1);
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                Step(-1);
                e.Handled = true;
            }
        }

        private void txtValue_LostFocus(object sender, RoutedEventArgs e)
        {
            Commit();
        }
    }
}
