/*
 * Edits one custom field of a calendar entry type. On load it shows the field's class as one of
 * three radio buttons, along with its name, description and mandatory flag, and it turns the
 * newline-separated list values into an editable list. New values come back from a
 * WndTextHinzufugen dialog through its onSaveText event, and the delete command removes the
 * selected value. On accept the name is checked and the list is joined back into one string. All
 * inputs and the entry type ID are then written into the same CustomField object, and onSaved is
 * raised with that object as sender before the window closes.
 */
using EvroLor.AbsenceManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndBenutzerdefinierteFeld.xaml
    /// </summary>
    public partial class WndBenutzerdefinierteFeld : Window
    {
        /// <summary>
        /// Read on load to check the connection and login state before any field data is shown.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Working copy of the list values bound to lstDefaultListValues; changes reach the field
        /// only on accept.
        /// </summary>
        private ObservableCollection<string> listValues = new ObservableCollection<string>();
        private string _valuesList;

        //Properties
        private CalendarEntryType _calendarEntryType = new CalendarEntryType();
        public CalendarEntryType CalendarEntryType
        {
            set { this._calendarEntryType = value; }
            get { return this._calendarEntryType; }
        }
        /// <summary>
        /// Starts as a new field; the edit path in WndBenutzerdefinierteFelder replaces it with an
        /// existing one, which accept then changes in place.
        /// </summary>
        private CustomField _udf = new CustomField();
        public CustomField UserDefinedField
        {
            get { return _udf; }
            set { _udf = value; }
        }


        /// <summary>
        /// Raised on accept with the edited CustomField as sender and null event args.
        /// </summary>
        public event SelectionChangedEventHandler onSaved;


        public WndBenutzerdefinierteFeld()
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // In the designer, when not connected, or when not logged in, loading stops here and
            // the controls keep their markup defaults.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            if (!this.mainWindow.connected)
                return;

            if (!this.mainWindow.IsLoggedIn())
                return;

            // Werte des Feldes
            switch (_udf.UDFClass)
            {
                // An empty or unknown class leaves all three radio buttons unchecked.
                case "TEXT":
                    this.rbtnText.IsChecked = true;
                    break;
                case "NUMERIC":
                    this.rbtnNumerical.IsChecked = true;
                    break;
                case "LISTVALUE":
                    this.rbtnListValue.IsChecked = true;
                    break;
            }

            // Splitting on each character of Environment.NewLine with RemoveEmptyEntries drops the
            // empty pieces between CR and LF, so blank lines vanish too.
            foreach (string value in _udf.ListOfValues.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                this.listValues.Add(value);

            this.txtName.Text = _udf.Name;
            this.txtDescription.Text = _udf.Description;
            this.chkMandatoryField.IsChecked = _udf.IsMandatory;
            this.lstDefaultListValues.ItemsSource = this.listValues;

            WpfScreen.SettingToSmallScreen(this);
        }

        private void NewFelder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void NewFelder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The helper dialog's speak button is hidden; the entered text comes back through
            // onSaveText to AddNewItem.
            WndTextHinzufugen wndText = new WndTextHinzufugen();
            wndText.bntSprechenUnd.Visibility = Visibility.Hidden;
            wndText.Owner = System.Windows.Window.GetWindow(this);
            wndText.onSaveText += new SelectionChangedEventHandler(this.AddNewItem);
            wndText.ShowDialog();
        }

        private void AddNewItem(object sender, RoutedEventArgs e)
        {
            // The entered text arrives as the event sender.
            string newItem = sender as string;

            this.listValues.Add(newItem);
        }

        private void DeleteFelder_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (lstDefaultListValues != null && lstDefaultListValues.SelectedItem != null)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void DeleteFelder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the first value equal to the selection is removed; returning right after Remove
            // stops the enumeration of the now modified collection, which would otherwise throw.
            foreach (string item in this.listValues)
            {
                if (item == (string)lstDefaultListValues.SelectedItem)
                {
                    this.listValues.Remove(item);
                    return;
                }
            }
        }

        private void lstDefaultListValues_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {

            // An empty name or one over 50 characters shows a message and keeps the dialog open
            // without touching the field.
            if (txtName.Text == string.Empty)
            {
                MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (txtName.Text.Length > 50)
            {
                MessageBox.Show(SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Each value gets a trailing newline, then newline characters are trimmed from both
            // ends, so values a and b become a, NewLine, b.
            this._valuesList = string.Empty;
            foreach (string item in this.listValues)
                this._valuesList += item + Environment.NewLine;

            this._valuesList = _valuesList.TrimEnd(Environment.NewLine.ToCharArray());
            this._valuesList = _valuesList.TrimStart(Environment.NewLine.ToCharArray());

            _udf.CalendarEntryTypeID = this._calendarEntryType.ID;
            _udf.Name = this.txtName.Text;
            _udf.Description = this.txtDescription.Text;
            _udf.IsMandatory = (bool)chkMandatoryField.IsChecked;
            _udf.ListOfValues = _valuesList;
            // If no radio button is checked, UDFClass keeps its previous value.
            if ((bool)rbtnListValue.IsChecked)
                _udf.UDFClass = "LISTVALUE";
            else if ((bool)rbtnNumerical.IsChecked)
                _udf.UDFClass = "NUMERIC";
            else if ((bool)rbtnText.IsChecked)
                _udf.UDFClass = "TEXT";

            // The handler is copied to a local so the null check and the call see the same
            // delegate.
            SelectionChangedEventHandler handler = this.onSaved;
            if (handler != null)
                handler(_udf, null);

            this.Close();
        }


        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
