using System.Windows;

namespace QuavaTor
{
    /// <summary>
    /// Asks for a comment (e.g. for a backup); IsApplied tells whether it was confirmed with OK.
    /// </summary>
    public partial class CommentInputDialog : Window
    {
        public CommentInputDialog()
        {
            InitializeComponent();
        }

        public bool IsApplied { get; private set; }

        public string Comment
        {
            get { return txtComment.Text; }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            IsApplied = true;
            Close();
        }
    }
}
