/*
 * A text-entry dialog shows a text box under a given title. Confirming by button or by the Return
 * key raises onSaveText with the text and closes the dialog with DialogResult true. The optional
 * bntSprechenUnd button confirms the same way, but first sets IsBtnbntSprechenClicked, which the
 * caller can read afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Net.Mail;
using Evrolor.Suite.Core.Services;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndTextHinzufugen.xaml
    /// </summary>
    public partial class WndTextHinzufugen : Window
    {
        public WndTextHinzufugen()
        {
            InitializeComponent();
        }

        public WndTextHinzufugen(string title, string text)
        {
            this.InitializeComponent();
            this.Title = title;
            this.txtText.Text = text;
        }
        /// <summary>
        /// The third argument decides whether the extra bntSprechenUnd button is shown or
        /// collapsed.
        /// </summary>
        public WndTextHinzufugen(string title, string text, bool BtnbntSprechenUndVisible)
        {
            this.InitializeComponent();
            this.Title = title;
            this.txtText.Text = text;
            if (BtnbntSprechenUndVisible)
            {
                this.bntSprechenUnd.Visibility = Visibility.Visible;
            }
            else
            {
                this.bntSprechenUnd.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Raised with the entered text as the sender and null event args.
        /// </summary>
        public event System.Windows.Controls.SelectionChangedEventHandler onSaveText;
        public bool IsBtnbntSprechenClicked { get; set; }
        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            Sprechen();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Return confirms on key release.
        /// </summary>
        private void txtText_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                Sprechen();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtText.Focus();
        }

        private void bntSprechenUnd_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before confirming, and any exception from the handler or from
            // closing is caught and ignored.
            try
            {
                IsBtnbntSprechenClicked = true;
                Sprechen();
            }
            catch 
            {                
            }
           
        }
        private void Sprechen()
        {
            // An empty box does nothing and leaves the dialog open; whitespace-only text still
            // counts as entered.
            if (txtText.Text != string.Empty)
            {
                if (this.onSaveText != null)
                {
                    this.onSaveText(this.txtText.Text, null);
                }
                DialogResult =true;
                this.Close();
            }
        }

        /// <summary>
        /// Shows the extra button with the given caption, whatever the constructor decided.
        /// </summary>
        public void SetBtnbntSprechenUnd(string btnContent)
        {
            bntSprechenUnd.Content = btnContent;
            bntSprechenUnd.Visibility = Visibility.Visible;
        }
             
    }

}
