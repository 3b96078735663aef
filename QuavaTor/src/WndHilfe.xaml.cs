/*
 * Help window whose only action is closing itself when OK is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndHilfe.xaml
    /// </summary>
    public partial class WndHilfe : Window
    {
        public WndHilfe()
        {
            InitializeComponent();
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

    }
}
