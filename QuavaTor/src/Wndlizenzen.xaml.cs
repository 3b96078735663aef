/*
 * Shows the suite's license state in two grids and lets the user import a license file or remove
 * the installed license. LoadLicense builds the rows either from per-product Facade queries for
 * the current license or from the UM4 license list, and it fills the capacity grid only in the
 * first case. After a license is added or removed, NeueBerechnungPrufen compares the stored
 * historical-module setting with the module's live activation and sets isNeedNeueBerechnung when
 * they differ. The OK button, or closing the window in any other way, then runs NeueBerechnung,
 * which recalculates the affected employees and stores the new setting.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.Licence;
using QuavaTor.Businnes;
using Evrolor.Common;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor {

    /// <summary>
    /// Interaction logic for Wndlizenzen.xaml
    /// </summary>
    public partial class WndLizenzen : Window {

        /// <summary>
        /// Cast with "as" from Application.Current.MainWindow, so it is null when the main window
        /// is not a MainWindow. It owns the progress dialog, receives the license-change
        /// notifications and supplies the tab whose grid is reloaded.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Never reassigned in this class, so Window_Loaded and both add/remove handlers always
        /// rebuild the current-license view. Only the segment button passes a different value to
        /// LoadLicense.
        /// </summary>
        private bool isCurentLicens = true;

        /// <summary>
        /// Becomes true only in btnEnde_Click, just before closing. btnOK_Click sets it to false
        /// when the active application's license has expired.
        /// </summary>
        public bool ProgrammBeenden = false;
        /// <summary>
        /// Set by NeueBerechnungPrufen and cleared at the end of NeueBerechnung. Because OK runs
        /// the recalculation before Close, Window_Closing then finds the flag cleared and does not
        /// run the work a second time.
        /// </summary>
        private bool isNeedNeueBerechnung;

        /// <summary>
        /// Passing false collapses the cancel button, so the dialog can only be left through the
        /// remaining buttons or by closing the window.
        /// </summary>
        public WndLizenzen(bool IsVisibleCancelButton = true) {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;

            if (IsVisibleCancelButton) {
                btnCancel.Visibility = Visibility.Visible;
            } else {
                btnCancel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Compares the stored "1"/"0" historical-module parameter with the live activation.
        /// Because &amp;&amp; binds tighter than ||, the test reads (stored "1" and inactive) or
        /// (stored "0" and active). Examples: stored "1" with the module inactive sets the flag;
        /// stored "0" with the module active sets it; stored "1" with the module active clears it.
        /// Any other stored text, such as "2", never sets the flag.
        /// </summary>
        private void NeueBerechnungPrufen() {
            var histGlobaleEinstellung = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.HistorischesModulEinstellung), true);
            var histActivated = Facade.Instance.IsHistorischeArbeitszeitenModulAktiviert();
            // A missing or blank parameter is treated as "1", meaning enabled.
            if (string.IsNullOrWhiteSpace(histGlobaleEinstellung)) {
                histGlobaleEinstellung = "1";
            }
            if (histGlobaleEinstellung == "1" && !histActivated || (histGlobaleEinstellung == "0" && histActivated)) {
                isNeedNeueBerechnung = true;
            } else {
                isNeedNeueBerechnung = false;
            }
        }

        /// <summary>
        /// Builds the nested map that the progress window reads. The outer map holds the work type
        /// and a Parameter map, which carries the Facade, the success text and title, the employee
        /// under "ma", and two localized progress messages. ShowDialog is modal, so each employee's
        /// shadow-table update finishes before the caller moves on to the next employee.
        /// </summary>
        private void WorkDaysShadowStart(Evrolor.Zeiterfassung.Data.Mitarbeiter mitarb, DateTime? start) {
            StringHashMap dialogData = new StringHashMap();
            dialogData.Add(Progress.Enums.ProgressUnit.Worktype, Progress.Enums.ProgressWorktype.Mitarbeiter_ShadowTableUpdate);
            StringHashMap parameterHashMap = new StringHashMap();
            parameterHashMap.Add(Progress.Enums.ProgressUnit.Facade, Facade.Instance);
            parameterHashMap.Add(Progress.Enums.ProgressUnit.MsgErfolgreich, Evrolor.Suite.Core.Services.SuiteI18N.Res("ProgressHistorischeArbeitszeitAktualisiert"));
            parameterHashMap.Add(Progress.Enums.ProgressUnit.TitleErfolgreich, Evrolor.Suite.Core.Services.SuiteI18N.Res("TxtHint"));
            parameterHashMap.Add("ma", mitarb);
            parameterHashMap.Add("DialogTimeLineSpinningProgressFillHistorische", Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogTimeLineSpinningProgressFillHistorische"));
            parameterHashMap.Add("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet", Evrolor.Suite.Core.Services.SuiteI18N.Res("ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet"));
            // The start date key is added only when a value is given; NeueBerechnung always passes
            // null.
            if (start != null) {
                parameterHashMap.Add("StartDateForCalculation", (DateTime)start);
            }
            dialogData.Add(Progress.Enums.ProgressUnit.Parameter, parameterHashMap);


            Progress.WndProgress dialogProgress = new Progress.WndProgress(dialogData);
            dialogProgress.Owner = mainWindow;
            dialogProgress.ShowDialog();
        }

        /// <summary>
        /// Does nothing unless a mismatch was detected. If GetAllMitarbeiters returns null, the
        /// method exits with the flag still set, so Window_Closing tries again. Only employees
        /// whose historical working time is active are touched. The stored parameter is then
        /// overwritten with the live activation, so the next NeueBerechnungPrufen finds the two in
        /// agreement.
        /// </summary>
        private void NeueBerechnung(bool sofort) {
            if (isNeedNeueBerechnung) {
                var mitarbeiter4Update = Facade.Instance.GetAllMitarbeiters();
                if (mitarbeiter4Update == null) {
                    return;
                }

                var histActivated = Facade.Instance.IsHistorischeArbeitszeitenModulAktiviert();
                // Clears the AM entry cache, passing 0, before any employee is recalculated.
                Facade.Instance.ResetAMEntryCache(0);
                bool hasMitarbeitermitHist = false;
                foreach (var mitarb in mitarbeiter4Update) {
                    if (Facade.Instance.IstHistorischeArbeitszeitAktiv(mitarb.ID)) {
                        // Aligns the employee's flag with the module's current activation before
                        // the shadow and monthly updates run.
                        mitarb.IstHistorischeArbeitszeitAktiv = histActivated;
                        if (GlobalCache.Instance.IsShadowTabelleAktiviert) {
                            WorkDaysShadowStart(mitarb, null);
                        }
                        if (GlobalCache.Instance.zeAktiv) {
                            var firstMonth = Facade.Instance.FindeErstenNichtAbgeschlossenenMonatStandardkonto(mitarb.ID);
                            firstMonth = Evrolor.Common.DateTimeUtil.OffsetKCorrection(firstMonth);
                            // Both year and month must match for the refresh to be skipped. For
                            // example, an open month two months back triggers the refresh of all
                            // open months, and so does the same month number in another year.
                            if (firstMonth.Year != DateTime.Now.Year || (firstMonth.Month != DateTime.Now.Month)) {
                                Facade.Instance.AktualisierungMonatzwischenstaendeAlleNichtAbgeschlMonate((long)mitarb.ID);
                            }
                        }
                        hasMitarbeitermitHist = true;
                    }
                }
                // Only the OK path passes sofort as true. The close path skips the grid reload,
                // and so does a run in which no employee had historical working time.
                if (sofort && hasMitarbeitermitHist) {
                    var list = new System.Collections.Generic.List<DataFlexGrid.ExterneChangedVariant> {
DataFlexGrid.ExterneChangedVariant.All
};
                    DataFlexGrid.GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, DataFlexGrid.ReloadTyp.ExterneEventRefresh, list);

                }
                var varString = (histActivated) ? "1" : "0";
                Facade.Instance.SetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.HistorischesModulEinstellung), varString);
                isNeedNeueBerechnung = false;
            }
        }

        /// <summary>
        /// Opens a file picker; cancelling leaves the file name empty and returns at once.
        /// Otherwise the file is read and checked with IsLicKorrekt. Code 0 uploads the file, codes
        /// 1 to 3 each show their own message, and any other code shows nothing. The sync-services
        /// tab is told about the update whenever a file was chosen and no exception occurred.
        /// Exceptions are only logged, so the dialog stays open.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e) {
            try {
                string fileName = string.Empty;
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                dlg.Title = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenLizenzdateiBezeichnung");
                dlg.Filter = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenLizenzdateiFilter");
                var result = dlg.ShowDialog();

                // ShowDialog returns a nullable bool; only an explicit true takes the chosen file.
                if (result.HasValue && (bool)result) {
                    fileName = dlg.FileName;
                }

                if (fileName.Equals(string.Empty)) {
                    return;
                }

                string xml = null;
                xml = Facade.Instance.ReadLicFile(fileName);
                int response = Facade.Instance.IsLicKorrekt(xml);

                if (response == 0) {
                    // On a successful upload, the cached license is reset before LoadLicense runs,
                    // so the grid reflects the new file. The demo validity limit and the cached
                    // global settings are then refreshed before the main window is notified.
                    if (Facade.Instance.UploadLic(fileName)) {
                        Facade.Instance.ResetLicense();
                        LoadLicense(isCurentLicens);
                        Facade.Instance.GetDemoValidityLimit(UM4GlobaleEinstellung.DemoModulValidityLimit, true);
                        GlobalCache.Instance.GlobaleEinstellungen = null;
                        mainWindow.LicenceIsChanged();
                    } else {
                        var title = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
                        MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenIstFalsch2"), title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    // Runs for every accepted file, even when the upload failed, and also updates
                    // the remove button.
                    NeueBerechnungPrufen();
                    SetRemoveButton();
                } else if (response == 1) {
                    var title = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenIstFalsch1"), title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                } else if (response == 2) {
                    var title = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenIstFalsch2"), title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                } else if (response == 3) {
                    var title = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
                    MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenIstFalsch3"), title, System.Windows.MessageBoxButton.OK, MessageBoxImage.Information);
                }
                mainWindow.tabSyncServicesEinstellungen.LizensIsUpdated();
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Asks a Yes/No question whose resource text receives Environment.NewLine as its format
        /// argument. If DeleteLicense fails, the reset, the reload and the recalculation check are
        /// skipped. The remove button and the main-window notification are still updated.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e) {
            var title = Evrolor.Suite.Core.Services.SuiteI18N.Res("Programtitle");
            if (MessageBox.Show(string.Format(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenRemoveQuestion"), Environment.NewLine), title, System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes) {
                if (DeleteLicense()) {
                    Facade.Instance.ResetLicense();
                    LoadLicense(isCurentLicens);
                    NeueBerechnungPrufen();
                }
                SetRemoveButton();
                mainWindow.LicenceIsChanged();
            }
        }

        /// <summary>
        /// The remove button is enabled only while the Facade reports at least one suite license.
        /// </summary>
        private void SetRemoveButton() {
            if (Facade.Instance.IsSuitelicensesEmpty()) {
                btnRemove.IsEnabled = false;
            } else {
                btnRemove.IsEnabled = true;
            }
        }

        /// <summary>
        /// Turns any exception from DeleteLic into a false result after logging it, so the caller
        /// can branch without its own try block.
        /// </summary>
        private bool DeleteLicense() {
            var result = false;
            try {
                Facade.Instance.DeleteLic();
                result = true;
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Opens the user overview as a modal child of this dialog.
        /// </summary>
        private void btnDetails_Click(object sender, RoutedEventArgs e) {
            var wndAktivPassivBenutzerUebersicht = new WndAktivPassivBenutzerUebersicht();
            wndAktivPassivBenutzerUebersicht.Owner = this;
            wndAktivPassivBenutzerUebersicht.ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            // The license counts as expired when it is not marked always valid and the current
            // time is past the active application's validity limit.
            if (!Facade.Instance.GetValidityAlways(Facade.Instance.GetActiveAplication()) && (DateTime.Now > Facade.Instance.GetValidityLimit(Facade.Instance.GetActiveAplication()))) {
                ProgrammBeenden = false;
            }
            // Runs any pending recalculation with a grid reload before closing.
            NeueBerechnung(true);
            Close();
        }

        /// <summary>
        /// Builds the grid, sets the remove button and adapts the window to small screens. Any
        /// exception is logged so the window still opens.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                LoadLicense(isCurentLicens);
                SetRemoveButton();
                Core.WpfScreen.SettingToSmallScreen(this);

            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }

        private void dgLicList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        private void dgLicDetails_SelectionChanged(object sender, SelectionChangedEventArgs e) {
        }

        /// <summary>
        /// isCurent true builds the view from per-product Facade queries; false builds it from
        /// GetUM4LicensList. Both branches handle UM4 and then ZEITERFASSUNG. Fresh collections are
        /// bound on each call, and the headers are set by column index, so dgLicList needs at least
        /// four columns and dgLicDetails at least five.
        /// </summary>
        private void LoadLicense(bool isCurent) {
            // Localized "none" text, shown as the valid-until value for modules without an expiry.
            string ohne = Evrolor.Suite.Core.Services.SuiteI18N.Res("LabelOhne");

            lblOrganisationNameValue.Text = Facade.Instance.GetLicensOrgName();

            ObservableCollection<LizenzElement> licList = new ObservableCollection<LizenzElement>();
            ObservableCollection<LizenzDetailElement> licDetailList = new ObservableCollection<LizenzDetailElement>();

            List<ProduktList> prodList = new List<ProduktList>();

            // Set while the ZEITERFASSUNG master row is built. In the current-license branch that
            // product is always in the list, so the flag is true by the time the detail grid is
            // built.
            bool isMasterZEKalandDebitorenUndFactoring = false;
            #region CurentLizenz
            if (isCurent) {
                prodList.Add(ProduktList.UM4);
                prodList.Add(ProduktList.ZEITERFASSUNG);
                var isfistRow = true;
                foreach (ProduktList prod in prodList) {
                    LizenzElement elMaster = new LizenzElement();
                    elMaster.Beschreibung = Facade.Instance.GetLicensTyp(prod);
                    elMaster.Produkt = Evrolor.Suite.Core.Services.SuiteI18N.Res(EnumUtil.Description(prod));
                    if (prod == ProduktList.ZEITERFASSUNG) {
                        // The time-recording master row shows "-" because no passive-user count is
                        // queried for it.
                        elMaster.AnzahlPasiveUser = "-";
                        isMasterZEKalandDebitorenUndFactoring = true;
                    } else {
                        var cnt = Facade.Instance.GetPassiveUserCount(prod);
                        elMaster.AnzahlPasiveUser = cnt.ToString();
                    }
                    elMaster.IsMasterProdukt = true;
                    // Only the first master row carries the caption texts in its valid-until and
                    // created columns; later master rows get empty strings.
                    if (isfistRow) {
                        elMaster.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenGueltigBis");
                        elMaster.ErstelltDatum = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenErstelltDatum");
                        isfistRow = false;
                    } else {
                        elMaster.GueltigBis = "";
                        elMaster.ErstelltDatum = "";
                    }
                    licList.Add(elMaster);
                    var makTuple = Facade.Instance.GetModuleMitAktiveBenutzer(prod);
                    // An active-user row is kept only when it is always valid or its limit has not
                    // yet passed. Expired rows are built but dropped.
                    foreach (LizenzModul licObj in makTuple) {
                        bool availaible = false;
                        LizenzElement el = new LizenzElement();
                        el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenAktiveBenutzer");
                        el.Beschreibung = licObj.ActiveUsers.ToString();
                        if (licObj.ValidityAlways) {
                            el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                            availaible = true;
                        } else {
                            if (licObj.ValidityLimit >= System.DateTime.Now) {
                                availaible = true;
                            }
                            el.GueltigBis = licObj.ValidityLimit.ToShortDateString();
                        }
                        // A creation date of DateTime.MinValue means none is known, and it is
                        // shown as " -".
                        if (licObj.CreateLicensDatelse == System.DateTime.MinValue) {
                            el.ErstelltDatum = " -";
                        } else {
                            el.ErstelltDatum = licObj.CreateLicensDatelse.ToShortDateString();
                        }
                        if (availaible) {
                            licList.Add(el);
                        }
                    }
                    var mpbTuple = Facade.Instance.GetModuleMitPassiveBenutzer(prod);
                    // Applies the same keep-if-still-valid rule to the passive-user rows.
                    foreach (LizenzModul licObj in mpbTuple) {
                        bool availaible = false;
                        LizenzElement el = new LizenzElement();
                        el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenPassiveBenutzer");
                        el.Beschreibung = licObj.PasiveUsers.ToString();
                        if (licObj.ValidityAlways) {
                            el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                            availaible = true;
                        } else {
                            if (licObj.ValidityLimit >= System.DateTime.Now) {
                                availaible = true;
                            }
                            el.GueltigBis = licObj.ValidityLimit.ToShortDateString();
                        }
                        if (licObj.CreateLicensDatelse == System.DateTime.MinValue) {
                            el.ErstelltDatum = " -";
                        } else {
                            el.ErstelltDatum = licObj.CreateLicensDatelse.ToShortDateString();
                        }
                        if (availaible) {
                            licList.Add(el);
                        }
                    }


                    // Module rows are added whether or not they are valid. A limit on the
                    // DateTime.MinValue date marks the module as not licensed: it shows the "none"
                    // text, the NotActive type and no creation date.
                    var lizenzen = Facade.Instance.GetModulsFrom(prod);
                    foreach (ModulList mod in lizenzen) {
                        LizenzElement el = new LizenzElement();
                        el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res(EnumUtil.Description(mod));
                        el.Beschreibung = Facade.Instance.GetLicensTyp(mod);
                        DateTime create = Facade.Instance.GetCreateDate(mod);
                        if (create == System.DateTime.MinValue) {
                            el.ErstelltDatum = " -";
                        } else {
                            el.ErstelltDatum = create.ToShortDateString();
                        }
                        if (Facade.Instance.GetValidityAlways(mod)) {
                            el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                        } else {
                            var ablaufDatum = Facade.Instance.GetValidityLimit(mod);
                            // Only year, month and day are compared, so a MinValue date with any
                            // time of day still counts.
                            if ((ablaufDatum.Year == DateTime.MinValue.Year) && (ablaufDatum.Month == DateTime.MinValue.Month) && (ablaufDatum.Day == DateTime.MinValue.Day)) {
                                el.GueltigBis = ohne;
                                el.Beschreibung = EnumUtil.Description(LicenseTypes.NotActive);
                                el.ErstelltDatum = " -";
                            } else {
                                el.GueltigBis = ablaufDatum.ToShortDateString();
                            }
                        }
                        licList.Add(el);
                    }
                }
                // The capacity grid is built only when the active application is not Zeit.
                // Otherwise dgLicDetails keeps whatever it was bound to before.
                if (Facade.Instance.GetActiveAplication() != ProduktList.Zeit) {
                    var maxUsers = Facade.Instance.GetActiveUserCount(Facade.Instance.GetActiveAplication());
                    var usedActiveUsers = Facade.Instance.GetUsedActiveUserCount();
                    var maxUsersPassive = Facade.Instance.GetPassiveUserCount(Facade.Instance.GetActiveAplication());
                    var usedUsersPassive = Facade.Instance.GetUsedPassiveUserCount();
                    // Each free active seat counts as two passive seats. Example: 10 active seats
                    // with 6 used, and 5 passive seats with 3 used, gives 4*2+5-3=10. The active
                    // remainder is min(4, 10/2)=4 and the passive remainder is 10. With 7 of 2
                    // passive seats used instead, the total is 8+2-7=3 and the active remainder
                    // becomes min(4, 3/2)=1, because integer division truncates.
                    int quatiented = (maxUsers - usedActiveUsers) * 2 + maxUsersPassive - usedUsersPassive;
                    LizenzDetailElement detEl = new LizenzDetailElement();
                    detEl.Bezeichnung = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenAktiveBenutzer");
                    detEl.Anzahl = maxUsers;
                    detEl.InBenutzung = usedActiveUsers;
                    // Keeps the smaller of the free active seats and half the pooled total, so
                    // overused passive seats reduce the active seats shown as available.
                    if ((maxUsers - usedActiveUsers) <= quatiented / 2) {
                        detEl.Rest = maxUsers - usedActiveUsers;
                    } else {
                        detEl.Rest = quatiented / 2;
                    }
                    licDetailList.Add(detEl);

                    LizenzDetailElement detEl2 = new LizenzDetailElement();
                    detEl2.Bezeichnung = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenPassiveBenutzer");
                    detEl2.Anzahl = maxUsersPassive;
                    detEl2.InBenutzung = usedUsersPassive;
                    detEl2.Rest = quatiented;
                    licDetailList.Add(detEl2);
                    if (isMasterZEKalandDebitorenUndFactoring) {
                        // The time-recording row shows licensed time-recording users minus those
                        // in use, with no pooling.
                        var maxUsersZe = Facade.Instance.GetActiveUserCount(ProduktList.ZEITERFASSUNG);
                        var usedUsersZE = Facade.Instance.GetUsedZEUserCount();
                        LizenzDetailElement detEl3 = new LizenzDetailElement();
                        detEl3.Bezeichnung = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenZEBenutzer");
                        detEl3.Anzahl = maxUsersZe;
                        detEl3.InBenutzung = usedUsersZE;
                        detEl3.Rest = maxUsersZe - usedUsersZE;
                        licDetailList.Add(detEl3);
                    }
                    dgLicDetails.ItemsSource = licDetailList;
                }
            }
            #endregion
            #region NewLicens
            else {
                // In the new-license view, a master row is shown only when the list holds a module
                // for that product. If several match, the last one wins. The capacity grid is not
                // touched here.
                prodList.Add(ProduktList.UM4);
                prodList.Add(ProduktList.ZEITERFASSUNG);

                LizenzModulListe newLic = Facade.Instance.GetUM4LicensList();
                bool isfistRow = true;
                foreach (ProduktList prod in prodList) {
                    /* Master Licence */
                    LizenzModul masterModul = null;
                    foreach (LizenzModul modul in newLic) {
                        if (modul.Product == prod) {
                            masterModul = modul;
                        }
                    }

                    if (masterModul != null) {
                        LizenzElement elMaster = new LizenzElement();
                        elMaster.Produkt = Evrolor.Suite.Core.Services.SuiteI18N.Res(EnumUtil.Description(prod));
                        elMaster.Beschreibung = masterModul.LicenseTypeString;
                        elMaster.IsMasterProdukt = true;
                        if (isfistRow) {
                            elMaster.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenGueltigBis");
                            elMaster.ErstelltDatum = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenErstelltDatum");
                            isfistRow = false;
                        } else {
                            elMaster.GueltigBis = "";
                            elMaster.ErstelltDatum = "";
                        }
                        // Overwrites the valid-until value set just above, so even the first
                        // master row shows its date instead of the caption. Its created column
                        // keeps the caption.
                        if (masterModul.ValidityAlways) {
                            elMaster.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                        } else {
                            elMaster.GueltigBis = masterModul.ValidityLimit.ToShortDateString();
                        }
                        licList.Add(elMaster);

                        /* Active Users */
                        var makTuple = Facade.Instance.GetModuleMitAktiveBenutzer(prod);
                        // Unlike the current-license view, the active and passive user rows are
                        // added here without checking whether they have expired.
                        foreach (LizenzModul licObj in makTuple) {
                            LizenzElement el = new LizenzElement();
                            el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenAktiveBenutzer");
                            el.Beschreibung = licObj.ActiveUsers.ToString();
                            if (licObj.ValidityAlways) {
                                el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                            } else {
                                el.GueltigBis = licObj.ValidityLimit.ToShortDateString();
                            }
                            if (licObj.CreateLicensDatelse == System.DateTime.MinValue) {
                                el.ErstelltDatum = " -";
                            } else {
                                el.ErstelltDatum = licObj.CreateLicensDatelse.ToShortDateString();
                            }
                            licList.Add(el);
                        }

                        /* Passivee Users */
                        var mpbTuple = Facade.Instance.GetModuleMitPassiveBenutzer(prod);
                        foreach (LizenzModul licObj in mpbTuple) {
                            LizenzElement el = new LizenzElement();
                            el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenPassiveBenutzer");
                            el.Beschreibung = licObj.PasiveUsers.ToString();
                            if (licObj.ValidityAlways) {
                                el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                            } else {
                                el.GueltigBis = licObj.ValidityLimit.ToShortDateString();
                            }
                            if (licObj.CreateLicensDatelse == System.DateTime.MinValue) {
                                el.ErstelltDatum = " -";
                            } else {
                                el.ErstelltDatum = licObj.CreateLicensDatelse.ToShortDateString();
                            }
                            licList.Add(el);
                        }

                        /* suite and subSuite */
                        var lizenzen = Facade.Instance.GetModulsFrom(prod);
                        foreach (ModulList mod in lizenzen) {
                            if (mod != ModulList.Kalender && mod != ModulList.Organisatzionseinheit) { // not visible for user
                                LizenzModul productModul = null;
                                // The last entry in the list whose Modul matches supplies the
                                // validity for the row.
                                foreach (LizenzModul modul in newLic) {
                                    if (modul.Modul == mod) {
                                        productModul = modul;
                                    }
                                }

                                LizenzElement el = new LizenzElement();
                                el.Produkt = "   " + Evrolor.Suite.Core.Services.SuiteI18N.Res(EnumUtil.Description(mod));
                                // This value is not replaced later in this branch, so every module
                                // row here shows the NotActive type.
                                el.Beschreibung = EnumUtil.Description(LicenseTypes.NotActive);
                                DateTime create = Facade.Instance.GetCreateDate(mod);
                                if (create == System.DateTime.MinValue) {
                                    el.ErstelltDatum = " -";
                                } else {
                                    el.ErstelltDatum = create.ToShortDateString();
                                }

                                // A module missing from the new license gets the "none" text and
                                // no creation date.
                                if (productModul == null) {
                                    el.GueltigBis = ohne;
                                    el.ErstelltDatum = " -";
                                } else {
                                    if (productModul.ValidityAlways) {
                                        el.GueltigBis = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenImmerGueltig");
                                    } else {
                                        var ablaufDatum = productModul.ValidityLimit;
                                        // A limit that falls on today's calendar date shows the
                                        // "none" text instead of the date.
                                        if ((ablaufDatum.Year == DateTime.Now.Year) && (ablaufDatum.Month == DateTime.Now.Month) && (ablaufDatum.Day == DateTime.Now.Day)) {
                                            el.GueltigBis = ohne;
                                        } else {
                                            el.GueltigBis = ablaufDatum.ToShortDateString();
                                        }

                                    }
                                }
                                licList.Add(el);
                            }
                        }
                    }
                }
            }
            #endregion
            // Assigning a new collection replaces all previous rows in the grid.
            dgLicList.ItemsSource = licList;

            // Headers are set by position; column 0 keeps its XAML header.
            dgLicList.Columns[1].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenProdukt");
            dgLicList.Columns[2].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenBeschreibung");
            dgLicList.Columns[2].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenGueltigBis");
            dgLicList.Columns[3].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenGueltigBis");

            dgLicDetails.Columns[1].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenLizenzuebersicht");
            dgLicDetails.Columns[2].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenAnzahl");
            dgLicDetails.Columns[3].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenVerwendet");
            dgLicDetails.Columns[4].Header = Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogLizenzenVerfuegbar");
        }

        /// <summary>
        /// Marking the event as handled stops the DataGrid's own sorting, so each master row stays
        /// above its sub-rows.
        /// </summary>
        private void dgLicDetailsOnSorting(object sender, DataGridSortingEventArgs e) {
            e.Handled = true;
        }

        /// <summary>
        /// Applies the same rule to the license list, whose indented sub-rows depend on the order
        /// in which they were built.
        /// </summary>
        private void dgLicListOnSorting(object sender, DataGridSortingEventArgs e) {
            e.Handled = true;
        }

        /// <summary>
        /// Closing still triggers Window_Closing, so a pending recalculation runs, without a grid
        /// reload.
        /// </summary>
        private void btnEnde_Click(object sender, RoutedEventArgs e) {
            ProgrammBeenden = true;
            Close();
        }

        /// <summary>
        /// SelectionChanged can fire while the XAML is loading, before dgLicList is assigned. The
        /// null check skips that call.
        /// </summary>
        private void SbtnCurentLicens_ValueChanged(object sender, SelectionChangedEventArgs e) {
            if (dgLicList == null) {
                return;
            }
            LoadLicense(sbtnCurentLicens.Value);
        }

        /// <summary>
        /// Runs a pending recalculation without a grid reload. Exceptions are logged and not
        /// rethrown, so the close goes ahead.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            try {
                if (isNeedNeueBerechnung) {
                    NeueBerechnung(false);
                }
            } catch (Exception ex) {
                AppLogManager.Error(ex);
            }
        }
    }
}
