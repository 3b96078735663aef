/*
 * A button shows the chosen brush, and clicking it opens a popup of swatches. The constructor
 * fills that popup with one 16-pixel swatch per public static property of Colors, and each swatch
 * carries its Color in Tag. Choosing a swatch closes the popup and stores a new brush in the
 * CurrentColor dependency property. That property's change callback paints the button's border and
 * raises ColorChanged, whether the value comes from a swatch, from code or from a binding.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A button showing CurrentColor. A click opens a palette of the named WPF colours; choosing
    /// one sets CurrentColor and raises ColorChanged.
    /// </summary>
    public partial class CustomWPFColorPicker : UserControl
    {
        public event EventHandler ColorChanged;

        public static readonly DependencyProperty CurrentColorProperty =
          DependencyProperty.Register("CurrentColor", typeof(SolidColorBrush), typeof(CustomWPFColorPicker),
          new UIPropertyMetadata(new SolidColorBrush(Colors.Black), CurrentColorChangedCallBack));

        private static void CurrentColorChangedCallBack(DependencyObject property, DependencyPropertyChangedEventArgs args)
        {
            var picker = property as CustomWPFColorPicker;
            picker.borderColor.Background = (SolidColorBrush)args.NewValue;

            if (picker.ColorChanged != null)
                picker.ColorChanged(picker, EventArgs.Empty);
        }

        public CustomWPFColorPicker()
        {
            InitializeComponent();
            // The change callback does not run for the registered default, so the default black
            // brush is painted here by hand.
            borderColor.Background = CurrentColor;

            // Each property's name becomes the swatch's tooltip, and its value is read with a null
            // target because the properties are static.
            foreach (PropertyInfo property in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                var color = (Color)property.GetValue(null, null);
                var swatch = new Button
                {
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(1),
                    Background = new SolidColorBrush(color),
                    ToolTip = property.Name,
                    Tag = color
                };
                swatch.Click += Swatch_Click;
                gridColors.Children.Add(swatch);
            }
        }

        public SolidColorBrush CurrentColor
        {
            get { return (SolidColorBrush)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        private void btnColor_Click(object sender, RoutedEventArgs e)
        {
            popupColors.IsOpen = true;
        }

        private void Swatch_Click(object sender, RoutedEventArgs e)
        {
            popupColors.IsOpen = false;
            CurrentColor = new SolidColorBrush((Color)((Button)sender).Tag);
        }
    }
}
