using System.Windows;
using System.Windows.Controls;

namespace Evrolor.WPF.Controls
{
    /// <summary>
    /// Small edit button placed beside a text of a dialog while the program is in language edit
    /// mode. Tag holds the key of the text; the program's myClick handlers open its text editor
    /// (BearbeitenSprache) for that key.
    /// </summary>
    public partial class ButtonLanguageEdit : UserControl
    {
        public static readonly RoutedEvent myClickEvent =
          EventManager.RegisterRoutedEvent("myClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ButtonLanguageEdit));

        public event RoutedEventHandler myClick
        {
            add { AddHandler(myClickEvent, value); }
            remove { RemoveHandler(myClickEvent, value); }
        }

        public ButtonLanguageEdit()
        {
            InitializeComponent();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // The button's own Click goes no further: inside a list's column header it would
            // also sort the list.
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(myClickEvent, this));
        }
    }
}
