using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// A question-mark sign whose ToolTip holds a help text. Pointing at it shows the text as a
    /// tooltip; a click shows it in a WndHelpText popup beside the sign.
    /// </summary>
    public partial class HelpControl : UserControl
    {
        public HelpControl()
        {
            InitializeComponent();
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Window owner = Window.GetWindow(this);
            // WndHelpText places itself at this point relative to its owner.
            Point point = TranslatePoint(new Point(ActualWidth, ActualHeight), owner);

            var wnd = new WndHelpText(Convert.ToString(ToolTip), point);
            wnd.Owner = owner;
            wnd.Show();
        }
    }
}
