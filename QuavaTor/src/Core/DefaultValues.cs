/*
 * Lets WPF code work with monitors by wrapping Windows Forms Screen objects and handing their
 * bounds back as System.Windows.Rect; it also holds two small data classes. A WpfScreen is built
 * around one Forms Screen, found from a window handle, a point, the primary monitor or the list of
 * all monitors. GetRect copies that screen's integer rectangle into a WPF Rect.
 * SettingToSmallScreen uses these lookups to fit a window that is not maximized onto the working
 * area of the monitor it sits on. ZweiDatums pairs a start date with an end date, and
 * Produktinformationen has no members.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Serialization;
using System.CodeDom;
using Microsoft.Exchange.WebServices.Data;
using System.Collections;
using System.Drawing;
using System.Windows.Interop;

namespace QuavaTor.Core
{
    public class Produktinformationen
    {
    }

    public class ZweiDatums
    {
        public DateTime Von { get; set; }

        public DateTime Bis { get; set; }
    }

    public class WpfScreen
    {
        private readonly System.Windows.Forms.Screen screen;

        /// <summary>
        /// This is an iterator, so each wrapper is created lazily while the caller enumerates, one
        /// for each Forms screen.
        /// </summary>
        public static IEnumerable<WpfScreen> AllScreens()
        {
            foreach (var screen in System.Windows.Forms.Screen.AllScreens)
            {
                yield return new WpfScreen(screen);
            }
        }

        public static WpfScreen GetScreenFrom(System.Windows.Window window)
        {
            // The interop helper supplies the window's Win32 handle, which Screen.FromHandle uses
            // to choose the monitor.
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(window);
            var screen = System.Windows.Forms.Screen.FromHandle(windowInteropHelper.Handle);
            var wpfScreen = new WpfScreen(screen);

            return wpfScreen;
        }

        public static WpfScreen GetScreenFrom(System.Windows.Point point)
        {
            // Forms points use integers, so the WPF coordinates are rounded with Math.Round's
            // default to-even rule: 10.6 becomes 11, 2.5 becomes 2 and 3.5 becomes 4.
            var x = (int)Math.Round(point.X);
            var y = (int)Math.Round(point.Y);

            var drawingPoint = new System.Drawing.Point(x, y);
            var screen = System.Windows.Forms.Screen.FromPoint(drawingPoint);
            var wpfScreen = new WpfScreen(screen);

            return wpfScreen;
        }

        /// <summary>
        /// Each read builds a new wrapper, so two reads give two separate objects.
        /// </summary>
        public static WpfScreen Primary
        {
            get { return new WpfScreen(System.Windows.Forms.Screen.PrimaryScreen); }
        }

        internal WpfScreen(System.Windows.Forms.Screen screen)
        {
            this.screen = screen;
        }

        public System.Windows.Rect DeviceBounds
        {
            get { return this.GetRect(this.screen.Bounds); }
        }

        public System.Windows.Rect WorkingArea
        {
            get { return this.GetRect(this.screen.WorkingArea); }
        }

        /// <summary>
        /// The four integers are copied one to one into the Rect, with no scaling between units.
        /// </summary>
        private System.Windows.Rect GetRect(System.Drawing.Rectangle value)
        {
            return new System.Windows.Rect
            {
                X = value.X,
                Y = value.Y,
                Width = value.Width,
                Height = value.Height
            };
        }

        public bool IsPrimary
        {
            get { return this.screen.Primary; }
        }

        public string DeviceName
        {
            get { return this.screen.DeviceName; }
        }

        /// <summary>
        /// A maximized window is left untouched. Otherwise any dimension larger than the working
        /// area is clamped, and if either one was clamped the window is moved and maximized. For
        /// example, with a 1920x1040 working area, a 1000x1200 window has its height set to 1040
        /// and ends up maximized, while an 800x600 window stays exactly as it was.
        /// </summary>
        public static void SettingToSmallScreen(System.Windows.Window window)
        {
            if (window.WindowState == System.Windows.WindowState.Maximized)
            {
                return;
            }

            bool b = false;

            // GetScreenFrom is called again for each value, so each call looks up the monitor anew
            // from the window handle.
            double screenHeight = WpfScreen.GetScreenFrom(window).WorkingArea.Height;
            double screenWidth = WpfScreen.GetScreenFrom(window).WorkingArea.Width;

            if (screenHeight < window.Height)
            {
                window.Height = screenHeight;
                b = true;
            }

            if (screenWidth < window.Width)
            {
                window.Width = screenWidth;
                b = true;
            }


            if (b)
            {
                window.Left = WpfScreen.GetScreenFrom(window).WorkingArea.Left;
                // The top edge is set to 0 and not to the working area's Top, while the left edge
                // follows the working area.
                window.Top = 0;
                window.WindowState = System.Windows.WindowState.Maximized;
            }
        }
    }
}
