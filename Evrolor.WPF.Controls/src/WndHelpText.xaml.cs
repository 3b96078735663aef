/*
 * Shows a help text in a window placed at an offset from its owner window, and closes it on a
 * click on the text or after five seconds.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// Логика взаимодействия для WndHelpText.xaml
    /// </summary>
    public partial class WndHelpText : Window
    {
        public DispatcherTimer timer = new DispatcherTimer();
        private Point point;

        public WndHelpText(string textHelp, Point point)
        {
            InitializeComponent();
            txtHelp.Text = textHelp;
            this.point = point;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The size comes from the text block's measured size, which exists only after layout,
            // so this runs at Loaded; Owner must be set by then.
            Height = txtHelp.ActualHeight;
            Width = txtHelp.ActualWidth;

            Left = Owner.Left + point.X;
            Top = Owner.Top + point.Y;

            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += Timer_Tick;
            // Stopping the timer on close keeps it from ticking after the window is gone.
            Closed += (s, args) => timer.Stop();
            timer.Start();
        }

        private void txtHelp_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Close();
        }
    }
}
