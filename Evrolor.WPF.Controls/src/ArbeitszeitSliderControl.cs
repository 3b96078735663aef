using System;
using System.Windows;
using System.Windows.Controls;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A slider for the hours of one working day (0 to 24 in quarter hours) with the value shown
    /// beside it as H:MM. ValueChanged is raised whenever the shown value changes.
    /// </summary>
    public class ArbeitszeitSliderControl : UserControl
    {
        private readonly Slider slider;
        private readonly TextBox text;

        public event TextChangedEventHandler ValueChanged;

        public ArbeitszeitSliderControl()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });

            slider = new Slider
            {
                Minimum = 0,
                Maximum = 24,
                TickFrequency = 0.25,
                IsSnapToTickEnabled = true,
                VerticalAlignment = VerticalAlignment.Center
            };
            text = new TextBox { IsReadOnly = true, Margin = new Thickness(4, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetColumn(text, 1);
            grid.Children.Add(slider);
            grid.Children.Add(text);
            Content = grid;

            slider.ValueChanged += (s, e) => text.Text = Display(slider.Value);
            text.TextChanged += (s, e) => ValueChanged?.Invoke(this, e);
            text.Text = Display(0);
        }

        /// <summary>
        /// The hours of the day.
        /// </summary>
        public double sliderValue
        {
            get { return slider.Value; }
            set { slider.Value = value; }
        }

        private static string Display(double hours)
        {
            TimeSpan time = TimeSpan.FromHours(hours);
            return string.Format("{0}:{1:00}", (int)time.TotalHours, time.Minutes);
        }
    }
}
