/*
 * Shows a progress window that, once its content is rendered, starts a background worker whose
 * work handler does nothing.
 */
using QuavaTor.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.Progress
{
    /// <summary>
    /// Interaktionslogik für WndSimpleProgress.xaml
    /// </summary>
    public partial class WndSimpleProgress : Window
    {
        #region Constructors (1) 
        /// <summary>
        /// WndSimpleProgress constructor
        /// </summary>
        public WndSimpleProgress()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Methods (3) 

        /// <summary>
        /// Window_ContentRendered event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_ContentRendered(object sender, System.EventArgs e)
        {
            // The worker is a local variable, reports no progress and has no completion handler,
            // so nothing here moves the bar or closes the window.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Empty, so the worker finishes right after it starts.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
        }

        /// <summary>
        /// progress_ValueChanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void progress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        #endregion Methods 
    }
}
