/*
 * Implements a three-state picker for a nullable bool, where true, null and false each have a
 * rectangle and a label. The mouse handlers assign Value, whose setter stores the dependency value
 * and then calls ChangeValue to highlight the matching option. Changes that arrive through the
 * dependency system go through the property callbacks, which pass the new value back into the CLR
 * setters, so labels and highlighting follow bindings and styles as well as code. The highlight
 * colours are read from resources in the constructor and reused by every repaint.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// Логика взаимодействия для ThreeChoicesControl.xaml
    /// </summary>
    public partial class ThreeChoicesControl : UserControl
    {
        /// <summary>
        /// Raised only from ValueChangedCallBack, so it fires only when the stored value really
        /// changes; clicking the option that is already selected raises nothing.
        /// </summary>
        public event SelectionChangedEventHandler ValueChanged;

        public static readonly DependencyProperty TrueTextProperty =
          DependencyProperty.Register("TrueText", typeof(string), typeof(ThreeChoicesControl),
          new UIPropertyMetadata("True", TrueTextChangedCallBack));

        public static readonly DependencyProperty NullTextProperty =
          DependencyProperty.Register("NullText", typeof(string), typeof(ThreeChoicesControl),
          new UIPropertyMetadata("Null", NullTextChangedCallBack));

        public static readonly DependencyProperty FalseTextProperty =
          DependencyProperty.Register("FalseText", typeof(string), typeof(ThreeChoicesControl),
          new UIPropertyMetadata("False", FalseTextChangedCallBack));

        /// <summary>
        /// The default is true; the callback repaints and notifies whenever WPF reports a new
        /// value.
        /// </summary>
        private static readonly DependencyProperty ValueProperty =
          DependencyProperty.Register("Value", typeof(bool?), typeof(ThreeChoicesControl), new UIPropertyMetadata(true, ValueChangedCallBack));

        /// <summary>
        /// Writes the new value back through the CLR setter so ChangeValue repaints the options;
        /// ValueChanged is raised with null args.
        /// </summary>
        private static void ValueChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var control = property as ThreeChoicesControl;
            // Going through the setter is what calls ChangeValue. The setter's SetValue stores a
            // value equal to the current one, which WPF does not report as a change, so this
            // callback does not run again.
            control.Value = (bool?)args.NewValue;

            if (control.ValueChanged != null)
                control.ValueChanged(control, null);
        }

        private static void TrueTextChangedCallBack(DependencyObject property,
          DependencyPropertyChangedEventArgs args)
        {
            var control = property as ThreeChoicesControl;
            // As with Value, re-entering the setter only copies the text into the label; the equal
            // SetValue does not trigger this callback again.
            control.TrueText = (string)args.NewValue;
        }

        private static void NullTextChangedCallBack(DependencyObject property,
          DependencyPropertyChangedEventArgs args)
        {
            var control = property as ThreeChoicesControl;
            control.NullText = (string)args.NewValue;
        }

        private static void FalseTextChangedCallBack(DependencyObject property,
          DependencyPropertyChangedEventArgs args)
        {
            var control = property as ThreeChoicesControl;
            control.FalseText = (string)args.NewValue;
        }

        /// <summary>
        /// Both colours are set once here, and each ChangeValue call builds new brushes from them.
        /// </summary>
        private readonly Color selectedColor;
        private readonly Color noSelectedColor;

        public ThreeChoicesControl()
        {
            InitializeComponent();
            // SelectedColor and NoSelectedColor come from ControlColors.xaml, merged into this
            // control's resources.
            selectedColor = (Color)FindResource("SelectedColor");
            // FindResource throws if either key cannot be found, and the cast fails if the
            // resource is not a Color.
            noSelectedColor = (Color)FindResource("NoSelectedColor");
        }

        public string TrueText
        {
            get { return (string)GetValue(TrueTextProperty); }
            // The label is updated here as well as in the callback, so text set from code shows
            // immediately.
            set
            {
                SetValue(TrueTextProperty, value);
                // The label is written after SetValue, so it always shows the stored text.
                lblTrue.Text = value;
            }
        }

        public string NullText
        {
            get { return (string)GetValue(NullTextProperty); }
            set
            {
                SetValue(NullTextProperty, value);
                lblNull.Text = value;
            }
        }

        public string FalseText
        {
            get { return (string)GetValue(FalseTextProperty); }
            set
            {
                SetValue(FalseTextProperty, value);
                lblFalse.Text = value;
            }
        }

        public bool? Value
        {
            // Null is a real choice here, not the absence of a value: it selects the middle
            // option.
            get { return (bool?)GetValue(ValueProperty); }

            set
            {
                // SetValue must come first, because ChangeValue reads the new state back through
                // the getter.
                SetValue(ValueProperty, value);
                ChangeValue();
            }
        }

        /// <summary>
        /// Exactly one option gets the selected colour and full opacity; the other two are dimmed
        /// to 0.4.
        /// </summary>
        public void ChangeValue()
        {
            // Value == true is false for null, so null falls to the second branch and only false
            // reaches the last.
            if (Value == true)
            {
                // For example, Value == true gives the selected colour to trueRectangle and the
                // unselected colour to the other two.
                trueRectangle.Background = new SolidColorBrush(selectedColor);
                nullRectangle.Background = new SolidColorBrush(noSelectedColor);
                falsetRectangle.Background = new SolidColorBrush(noSelectedColor);

                lblTrue.Opacity = 1.0;
                lblNull.Opacity = 0.4;
                lblFalse.Opacity = 0.4;
            }
            else if (Value == null)
            {
                trueRectangle.Background = new SolidColorBrush(noSelectedColor);
                nullRectangle.Background = new SolidColorBrush(selectedColor);
                falsetRectangle.Background = new SolidColorBrush(noSelectedColor);

                lblTrue.Opacity = 0.4;
                lblNull.Opacity = 1.0;
                lblFalse.Opacity = 0.4;
            }
            else
            {
                trueRectangle.Background = new SolidColorBrush(noSelectedColor);
                nullRectangle.Background = new SolidColorBrush(noSelectedColor);
                falsetRectangle.Background = new SolidColorBrush(selectedColor);

                lblTrue.Opacity = 0.4;
                lblNull.Opacity = 0.4;
                lblFalse.Opacity = 1.0;
            }
        }

        /// <summary>
        /// Each click handler only assigns Value. The setter repaints the options, and the callback
        /// raises ValueChanged if the value differs from the current one.
        /// </summary>
        private void True_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Value = true;
        }

        private void Null_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Null is reached only by clicking this option or by setting Value to null from code.
            Value = null;
        }

        private void False_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Value = false;
        }
    }
}
