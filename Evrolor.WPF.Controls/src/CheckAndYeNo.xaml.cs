using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A check box with a yes/no switch beside it, for filtering by a yes/no property: while the
    /// box is unchecked Value is null (no filter), once it is checked Value is the switch's value.
    /// </summary>
    public partial class CheckAndYeNo : UserControl
    {
        public event SelectionChangedEventHandler ValueChanged;

        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(bool?), typeof(CheckAndYeNo), new UIPropertyMetadata(null, ValueChangedCallBack));

        /// <summary>
        /// Shows the value in the check box and the switch, then raises ValueChanged with null args.
        /// </summary>
        private static void ValueChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = property as CheckAndYeNo;
            var value = (bool?)args.NewValue;

            control.showing = true;
            control.chkUse.IsChecked = value != null;
            control.yesNo.IsEnabled = value != null;
            if (value != null)
                control.yesNo.Value = value.Value;
            control.showing = false;

            if (control.ValueChanged != null)
                control.ValueChanged(control, null);
        }

        // Set while the value is shown, so the switch's own change is not taken as the user's.
        private bool showing;

        public CheckAndYeNo()
        {
            InitializeComponent();
        }

        public bool? Value
        {
            get { return (bool?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string CheckText
        {
            get { return (string)chkUse.Content; }
            set { chkUse.Content = value; }
        }

        public string LeftText
        {
            get { return yesNo.LeftText; }
            set { yesNo.LeftText = value; }
        }

        public string RightText
        {
            get { return yesNo.RightText; }
            set { yesNo.RightText = value; }
        }

        public Color ColorLeftCenter
        {
            set { yesNo.ColorLeftCenter = value; }
        }

        public Color ColorLeftTopAndBooton
        {
            set { yesNo.ColorLeftTopAndBooton = value; }
        }

        public Color ColorRightCenter
        {
            set { yesNo.ColorRightCenter = value; }
        }

        public Color ColorRightTopAndBooton
        {
            set { yesNo.ColorRightTopAndBooton = value; }
        }

        private void chkUse_Click(object sender, RoutedEventArgs e)
        {
            Value = chkUse.IsChecked == true ? (bool?)yesNo.Value : null;
        }

        private void yesNo_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!showing && chkUse.IsChecked == true)
                Value = yesNo.Value;
        }
    }
}
