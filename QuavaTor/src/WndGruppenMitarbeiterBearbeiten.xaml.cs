/*
 * Dialog for editing how long one staff member belongs to a group, or for adding a new one. The
 * constructor taking an existing object edits it. The other constructor creates an object with ID
 * 0, which Window_Loaded treats as new and fills with today's date and an open end. An embedded
 * selector picks the person, and the date and radio handlers mark the dialog as changed. Saving
 * writes the dates into the object and raises IsSaveGruppenMitarbeiter. Closing with unsaved
 * changes asks whether to save first.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Evrolor.Common.Core;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndGruppenMitarbeiterBearbeiten.xaml
    /// </summary>
    public partial class WndGruppenMitarbeiterBearbeiten : Window
    {
        MainWindow mainWindow = null;

        /// <summary>
        /// Set by the radio, name and date handlers, cleared after loading and after a successful
        /// save, and read by Window_Closing to decide whether to ask about saving.
        /// </summary>
        private bool IsSomethingChanged = false;
        /// <summary>
        /// Handed to the person selector. The caller's list itself is stored, not a copy.
        /// </summary>
        private List<ulong> BusyUserIDList = new List<ulong>();

        /// <summary>
        /// Gruppen-Mitarbeiter
        /// </summary>
        public GruppenMitarbeiter gruppenMitarbeiter = null;              

        /// <summary>
        /// Konstruktor
        /// </summary>
        public WndGruppenMitarbeiterBearbeiten(GruppenMitarbeiter gruppenMitarbeiter, List<ulong> busyUserIDList)
        {
            // If InitializeComponent throws, the error is only logged and the assignments below
            // are skipped.
            try
            {
                InitializeComponent();

                this.gruppenMitarbeiter = gruppenMitarbeiter;
                this.BusyUserIDList = busyUserIDList;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Konstruktor für neuen 
        /// </summary>
        public WndGruppenMitarbeiterBearbeiten(List<ulong> busyUserIDList)
        {
            try
            {
                InitializeComponent();

                gruppenMitarbeiter = new GruppenMitarbeiter();
                // ID 0 marks a new entry; Window_Loaded uses it to choose between showing the
                // object's data and setting defaults.
                gruppenMitarbeiter.ID = 0;

                this.BusyUserIDList = busyUserIDList;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Raised with null arguments only after both dates have been checked and written;
        /// subscribers read the result from the public gruppenMitarbeiter field.
        /// </summary>
        public event RoutedEventHandler IsSaveGruppenMitarbeiter;


        /// <summary>
        /// Returns false and opens the missing date's dropdown when a required date is empty,
        /// leaving IsSomethingChanged set. GueltigVon is already written when the end-date check
        /// fails.
        /// </summary>
        private bool SaveGruppenMitarbeiter()
        {
            //Ist Gueltig von gesetzt
            if (dateVon.SelectedDate.HasValue)
            {
                // The DateTimeOffset constructor gives a Local or Unspecified date the local time
                // zone offset.
                gruppenMitarbeiter.GueltigVon = new DateTimeOffset(dateVon.SelectedDate.Value);
            }
            else
            {
                dateVon.IsDropDownOpen = true;
                return false;
            }

            //Ist Gueltig bis gesetzt
            if (rbtnDatumBis.IsChecked == true)
            {
                if (dateBis.SelectedDate.HasValue)
                {
                    gruppenMitarbeiter.GueltigBis = new DateTimeOffset(dateBis.SelectedDate.Value);
                }
                else
                {
                    dateBis.IsDropDownOpen = true;
                    return false;
                }
            }
            else
            {
                // The open-ended choice clears any end date stored earlier.
                gruppenMitarbeiter.GueltigBis = null;
            }

            if (IsSaveGruppenMitarbeiter != null)
                IsSaveGruppenMitarbeiter(this, null);

            IsSomethingChanged = false;

            return true;
        }

      

        private void SetWindowTitle()
        {
            // The resource text is a format string; the shown name is inserted as argument 0.
            this.Title = string.Format(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogGruppenMitarbeiterBearbeitenTitle"), this.txtGruppenMitarbeiterName.Text);
        }

        #region Events

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {

            //ist etwas geändert worden
            if (IsSomethingChanged && this.txtGruppenMitarbeiterName.Text != String.Empty)
            {
                MessageBoxResult result = MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgAenderungenSpeichern"), Evrolor.Suite.Core.Services.SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // A failed save cancels closing, so the window stays open with the empty
                    // date's dropdown shown.
                    if (SaveGruppenMitarbeiter())
                    {
                        e.Cancel = false;
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else if (result == MessageBoxResult.No)
                {
                    e.Cancel = false;
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    // Closing the message box with its close button also yields Cancel, which
                    // keeps the dialog open.
                    e.Cancel = true;
                }
            }
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //ist im Designer -> beenden
                if (System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
                    return;

            mainWindow = Application.Current.MainWindow as MainWindow;

            // A nonzero ID means an existing entry, so its person data and dates are shown.
            if (gruppenMitarbeiter.ID != 0)
            {
                this.txtGruppenMitarbeiterName.Text = gruppenMitarbeiter.FullName;
                this.txtGruppenMitarbeiterPersolanNummer.Text = gruppenMitarbeiter.PersonnelNumber;
                this.txtGruppenMitarbeiterAbteilung.Text = gruppenMitarbeiter.OrgUnit.Name;

                // LocalDateTime turns the stored offset into local clock time for the picker.
                this.dateVon.SelectedDate = gruppenMitarbeiter.GueltigVon.LocalDateTime;

                if (gruppenMitarbeiter.GueltigBis != null)
                {
                    this.rbtnDatumBis.IsChecked = true;
                    this.dateBis.SelectedDate = gruppenMitarbeiter.GueltigBis.Value.LocalDateTime;
                }
                else
                {
                    this.rbtnDatumBisNull.IsChecked = true;
                }
            }
            else
            {
                this.txtGruppenMitarbeiterName.Text = String.Empty;
                this.txtGruppenMitarbeiterPersolanNummer.Text = String.Empty;
                this.txtGruppenMitarbeiterAbteilung.Text = String.Empty;

                // A new entry starts today, both in the picker and in the object, and has no end
                // date.
                this.dateVon.SelectedDate = DateTime.Now;
                gruppenMitarbeiter.GueltigVon = DateTimeOffset.Now;

                rbtnDatumBisNull.IsChecked = true;
            }

            QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);

            // Setting the radio buttons, dates and name above fires their change handlers, which
            // set the flag. Resetting it here keeps an unchanged dialog from asking to save.
            IsSomethingChanged = false;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {

            if (SaveGruppenMitarbeiter())
            {
                this.Close();
            }
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void btnSelectMitarbeiter_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // The Apply and Cancel buttons stay disabled while the selector is visible;
                // toolsSelectMitarbeiter_ListUserIsSet enables them again.
                this.toolsSelectMitarbeiter.BusyUserIDList = BusyUserIDList;
                this.toolsSelectMitarbeiter.Visibility = Visibility.Visible;

                this.btnUebernehmen.IsEnabled = false;
                this.btnCancel.IsEnabled = false;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void toolsSelectMitarbeiter_ListUserIsSet(object sender, RoutedEventArgs e)
        {
            try
            {

            if (toolsSelectMitarbeiter.SelectedUser != null)
            {
                this.txtGruppenMitarbeiterName.Text = toolsSelectMitarbeiter.SelectedUser.FullName;
                this.txtGruppenMitarbeiterPersolanNummer.Text = toolsSelectMitarbeiter.SelectedUser.PersonnelNumber;
                this.txtGruppenMitarbeiterAbteilung.Text = toolsSelectMitarbeiter.SelectedUser.OrgUnit.Name;

                // Replaces the edited object with one built from the chosen user. Dates typed
                // before this live only in the pickers and reach the new object on save.
                this.gruppenMitarbeiter = new GruppenMitarbeiter(toolsSelectMitarbeiter.SelectedUser);
            }

            this.toolsSelectMitarbeiter.Visibility = Visibility.Hidden;

            // If the selection was left without any person ever chosen, the name stays empty and
            // Apply stays disabled.
            this.btnUebernehmen.IsEnabled = this.txtGruppenMitarbeiterName.Text != String.Empty;
            this.btnCancel.IsEnabled = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void rbtnDatumBisNull_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

            // Guards against the handler running before dateBis has been assigned while the
            // window's controls are still being set up.
            if (this.dateBis != null)
            {
                this.dateBis.IsEnabled = false;
            }
            IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void rbtnDatumBis_Checked(object sender, RoutedEventArgs e)
        {
            try
            {

            if (this.dateBis != null)
            {
                this.dateBis.IsEnabled = true;
            }
            IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void txtGruppenMitarbeiterName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {

            // Clearing the name neither disables Apply nor marks a change.
            if (this.txtGruppenMitarbeiterName.Text != String.Empty)
            {
                SetWindowTitle();
                this.btnUebernehmen.IsEnabled = true;
                IsSomethingChanged = true;
            }
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }

        private void dateVon_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

            if (this.dateVon.SelectedDate != null)
            {
                // The end date may start at the day after the start date. For example, with a
                // start on the 10th, an end of the 10th or earlier is moved to the 11th. An empty
                // end date compares as not less than or equal, so it stays empty.
                this.dateBis.DisplayDateStart = dateVon.SelectedDate.Value.AddDays(1);

                if (this.dateBis.SelectedDate <= dateVon.SelectedDate)
                {
                    this.dateBis.SelectedDate = dateVon.SelectedDate.Value.AddDays(1);
                }

                IsSomethingChanged = true;
            }
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }            
        }

        private void dateBis_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

            IsSomethingChanged = true;
            }
            catch (Exception ex)
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error(ex);
            }
        }
    }
}
