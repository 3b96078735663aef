/*
 * Asks one question in a modal window and reports the choice through Answer. The caller passes the
 * caption and message to the constructor, then chooses the buttons with the four write-only
 * Is…Visible setters before showing the window. Each button handler stores its answer and closes
 * the window.
 */
using System.Windows;

namespace QuavaTor
{
    /// <summary>
    /// A question with the answers OK, "all OK" (the same answer for the following questions),
    /// No and Cancel; the caller chooses the buttons shown. Closing without a button answers
    /// Cancel.
    /// </summary>
    public partial class QuestionsBox : Window
    {
        /// <summary>
        /// The initial Cancel is the answer that stays when the window closes without any button.
        /// </summary>
        public AnswerQuestions Answer { get; private set; } = AnswerQuestions.Cancel;

        public QuestionsBox(string caption, string message)
        {
            InitializeComponent();
            Title = caption;
            txtMessage.Text = message;
        }

        /// <summary>
        /// Write-only. False collapses the button rather than hiding it, so it takes no layout
        /// space; the other three setters work the same way.
        /// </summary>
        public bool IsOkVisible
        {
            set { btnOk.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsAllOkVisible
        {
            set { btnAllOk.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsNoVisible
        {
            set { btnNo.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool IsCancelVisible
        {
            set { btnCancel.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Answer is set before Close, so it already holds the choice when the closing events
            // run and ShowDialog returns.
            Answer = AnswerQuestions.OK;
            Close();
        }

        private void btnAllOk_Click(object sender, RoutedEventArgs e)
        {
            Answer = AnswerQuestions.AllOK;
            Close();
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Answer = AnswerQuestions.NO;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Answer = AnswerQuestions.Cancel;
            Close();
        }
    }
}
