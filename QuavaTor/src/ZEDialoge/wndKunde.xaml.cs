/*
 * Dialog for creating or editing one Kunde. With no argument the inputs start empty and applying
 * inserts a new record. With an existing Kunde the inputs are prefilled and applying updates that
 * Kunde's record. On apply, BuildKunde makes a fresh object from the inputs, the facade's
 * permission check runs, and WawiSyncDB writes the record.
 */
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Database.SyncWawi;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaktionslogik für wndKunde.xaml
    /// </summary>
    public partial class wndKunde : Window
    {
        private MainWindow mainWindow;
        /// <summary>
        /// Kunde passed to the constructor; null selects insert mode, otherwise its ID is reused
        /// for the update.
        /// </summary>
        private Kunde currentKunde;

        #region Construction

        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="editKunde">Zu ändernder Kunde</param>
        public wndKunde(Kunde editKunde = null)
        {
            this.InitializeComponent();
            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            this.Title = this.Title;
            this.currentKunde = editKunde;

            if (this.currentKunde != null)
            {
                this.EditKunde();
            }            

            this.btnApply.Visibility = Visibility.Visible;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Erstellt einen Kunden aus den Eingaben
        /// </summary>
        private Kunde BuildKunde()
        {
            Kunde kunde = new Kunde();

            kunde.Bezeichnung = this.txtTypeName.Text.Trim();

            // IsChecked is a nullable bool: only an explicit false gives Aktiv true, while checked
            // or indeterminate (null) both give Aktiv false.
            if (this.checkDisableType.IsChecked == false)
            {
                kunde.Aktiv = true;
            }
            else
            {
                kunde.Aktiv = false;
            }

            // Every built Kunde carries WawiID 0; the text in txtWaWiID is not read back here.
            kunde.WawiID = 0;

            return kunde;
        }

        private void EditKunde()
        {
            this.txtTypeName.Text = this.currentKunde.Bezeichnung;
            // A WawiID of 0 is shown as an empty field, e.g. 0 gives "" and 17 gives "17".
            this.txtWaWiID.Text = (this.currentKunde.WawiID == 0) ? "" : this.currentKunde.WawiID.ToString();
            // The checkbox is the inverse of Aktiv, matching how BuildKunde reads it back.
            this.checkDisableType.IsChecked = !this.currentKunde.Aktiv;
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Übernehmen-Schaltfläche wurde gedrückt
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            Kunde kunde = this.BuildKunde();
            List<Kunde> kunden = new List<Kunde>();

            // Saving needs the facade instance, a non-null li on the main window and project-admin
            // rights; otherwise only the permission message appears.
            if (SingletonBusinessFacade.Instance != null && this.mainWindow.li != null &&
                SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
            {
                try
                {
                    if (this.currentKunde == null)
                    {
                        // neu hinzufügen
                        kunden.Add(kunde);
                        WawiSyncDB.InsertKunden(kunden);
                    }
                    else
                    {
                        // BuildKunde returns a new object, so the existing ID is copied over to
                        // target the stored record.
                        kunde.ID = this.currentKunde.ID;
                        kunden.Add(kunde);
                        WawiSyncDB.UpdateKundenOhneWaWi(kunden);
                        // Runs only on the update path, after the Kunde itself has been written.
                        SyncManager.UpdateZEProjektZuweisung(0, this.mainWindow.loggedUser.ID);
                    }

                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("MsgUserHasNoPermission"));
            }

            // Reached on every path, including refusal and caught exceptions, so the dialog closes
            // with a true result in each case.
            this.DialogResult = true;
        }

        /// <summary>
        /// Abbruch-Schaltfläche wurde gedrückt
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion
    }
}
