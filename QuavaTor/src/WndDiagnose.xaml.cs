using System.Windows;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndDiagnose.xaml
    /// </summary>
    public partial class WndDiagnose : Window
    {
        /// <summary>
        /// No close handler: the IsCancel button closes this window only when it is opened with
        /// ShowDialog.
        /// </summary>
        public WndDiagnose()
        {
            this.InitializeComponent();
        }
    }
}
