using System.Windows;
using System.Windows.Media;

namespace Evrolor.WPF.Controls.Util
{
    public static class FensterUtil
    {
        /// <summary>
        /// The left edge of the window on the screen. While the window is maximized Left keeps its
        /// restore position, so the screen position of its client area is taken instead.
        /// </summary>
        public static double GetWindowLeft(Window window)
        {
            if (window.WindowState != WindowState.Maximized)
                return window.Left;

            Point topLeft = window.PointToScreen(new Point(0, 0));
            Matrix fromDevice = PresentationSource.FromVisual(window).CompositionTarget.TransformFromDevice;
            return fromDevice.Transform(topLeft).X;
        }
    }
}
