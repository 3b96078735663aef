using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Evrolor.Suite.Core.Services;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A yes/no switch: the left option stands for true, the right one for false. The chosen
    /// option is painted, the other one dimmed.
    /// </summary>
    public partial class YesNoControl : UserControl
    {
        public event SelectionChangedEventHandler ValueChanged;

        public static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(bool), typeof(YesNoControl), new UIPropertyMetadata(false, ValueChangedCallBack));

        /// <summary>
        /// Repaints and raises ValueChanged with null args, for values set from code and by
        /// bindings as well as for clicks.
        /// </summary>
        private static void ValueChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = property as YesNoControl;
            control.ChangeValue();

            if (control.ValueChanged != null)
                control.ValueChanged(control, null);
        }

        // Unset colours paint the chosen option in SelectedColor.
        private Color? colorLeftCenter;
        private Color? colorLeftTopAndBooton;
        private Color? colorRightCenter;
        private Color? colorRightTopAndBooton;

        public YesNoControl()
        {
            InitializeComponent();
            lblLeft.Text = SuiteI18N.Res("YesNoControlJa");
            lblRight.Text = SuiteI18N.Res("YesNoControlNein");
            ChangeValue();
        }

        public bool Value
        {
            get { return (bool)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool Result
        {
            get { return Value; }
        }

        private bool isCanChangeValue = true;
        private bool isWorkTimeNull;
        private bool isHistorische;

        /// <summary>
        /// False makes the switch read-only: clicks no longer change the value.
        /// </summary>
        public bool IsCanChangeValue
        {
            get { return isCanChangeValue; }
            set { isCanChangeValue = value; }
        }

        /// <summary>
        /// Marks a day that is switched on but has no work time: the "yes" text is shown in red.
        /// </summary>
        public bool IsWorkTimeNull
        {
            get { return isWorkTimeNull; }
            set
            {
                isWorkTimeNull = value;
                ChangeValue();
            }
        }

        /// <summary>
        /// Marks a value that comes from a historic definition: both texts are shown in italics.
        /// </summary>
        public bool IsHistorische
        {
            get { return isHistorische; }
            set
            {
                isHistorische = value;
                ChangeValue();
            }
        }

        public string LeftText
        {
            get { return lblLeft.Text; }
            set { lblLeft.Text = value; }
        }

        public string RightText
        {
            get { return lblRight.Text; }
            set { lblRight.Text = value; }
        }

        public Color ColorLeftCenter
        {
            set
            {
                colorLeftCenter = value;
                ChangeValue();
            }
        }

        public Color ColorLeftTopAndBooton
        {
            set
            {
                colorLeftTopAndBooton = value;
                ChangeValue();
            }
        }

        public Color ColorRightCenter
        {
            set
            {
                colorRightCenter = value;
                ChangeValue();
            }
        }

        public Color ColorRightTopAndBooton
        {
            set
            {
                colorRightTopAndBooton = value;
                ChangeValue();
            }
        }

        /// <summary>
        /// Paints the chosen option with a vertical gradient from its top-and-bottom colour to its
        /// centre colour and dims the other one to NoSelectedColor and opacity 0.4.
        /// </summary>
        public void ChangeValue()
        {
            Color selectedColor = (Color)FindResource("SelectedColor");
            Brush noSelected = new SolidColorBrush((Color)FindResource("NoSelectedColor"));

            if (Value)
            {
                leftRectangle.Background = Gradient(colorLeftTopAndBooton ?? selectedColor, colorLeftCenter ?? selectedColor);
                rightRectangle.Background = noSelected;
                lblLeft.Opacity = 1.0;
                lblRight.Opacity = 0.4;
            }
            else
            {
                leftRectangle.Background = noSelected;
                rightRectangle.Background = Gradient(colorRightTopAndBooton ?? selectedColor, colorRightCenter ?? selectedColor);
                lblLeft.Opacity = 0.4;
                lblRight.Opacity = 1.0;
            }

            lblLeft.Foreground = isWorkTimeNull ? Brushes.Red : Brushes.Black;
            lblLeft.FontStyle = isHistorische ? FontStyles.Italic : FontStyles.Normal;
            lblRight.FontStyle = lblLeft.FontStyle;
        }

        private static Brush Gradient(Color topAndBottom, Color center)
        {
            var brush = new LinearGradientBrush { StartPoint = new Point(0, 0), EndPoint = new Point(0, 1) };
            brush.GradientStops.Add(new GradientStop(topAndBottom, 0.0));
            brush.GradientStops.Add(new GradientStop(center, 0.5));
            brush.GradientStops.Add(new GradientStop(topAndBottom, 1.0));
            return brush;
        }

        private void Left_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isCanChangeValue)
            {
                Value = true;
            }
        }

        private void Right_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isCanChangeValue)
            {
                Value = false;
            }
        }
    }
}
