using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A ring of dots that turns while work runs in the background. It is collapsed until
    /// StartSpinning and again after StopSpinning.
    /// </summary>
    public partial class SpinningProgressControl : UserControl
    {
        private const int DotCount = 8;
        private readonly DispatcherTimer timer = new DispatcherTimer();

        public SpinningProgressControl()
        {
            InitializeComponent();

            // The dots fade out along the ring, so the turning ring shows a moving head.
            for (int i = 0; i < DotCount; i++)
            {
                double angle = 2 * Math.PI * i / DotCount;
                var dot = new Ellipse { Width = 4, Height = 4, Fill = Brushes.SteelBlue, Opacity = 1.0 - (double)i / DotCount };
                Canvas.SetLeft(dot, 8 + 8 * Math.Cos(angle));
                Canvas.SetTop(dot, 8 - 8 * Math.Sin(angle));
                canvasDots.Children.Add(dot);
            }

            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += Timer_Tick;
        }

        /// <summary>
        /// Shows the ring at size x size pixels and starts turning it.
        /// </summary>
        public void StartSpinning(int size)
        {
            Width = size;
            Height = size;
            Visibility = Visibility.Visible;
            timer.Start();
        }

        public void StopSpinning()
        {
            timer.Stop();
            Visibility = Visibility.Collapsed;
        }

        public bool IsRunning()
        {
            return timer.IsEnabled;
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            rotation.Angle = (rotation.Angle + 360.0 / DotCount) % 360;
        }
    }
}
