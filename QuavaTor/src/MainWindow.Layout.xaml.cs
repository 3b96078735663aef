using Evrolor.Common;
using Evrolor.WPF.Controls;
using ClosedXML.Excel;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace QuavaTor
{
    public partial class MainWindow : RibbonWindow
    {
        #region --> Layout <--
        internal MainWindow _this;
        internal Grid TopDockPanel;
        /// <summary>
        /// Kept as a field so logout can put the logo column back to the 225 width it starts with.
        /// </summary>
        internal ColumnDefinition kundenLogoColumnDefinition;
        internal Ribbon RibbonMenu;
        internal RibbonTab RTabDatei;
        internal RibbonGroup MenuDatei;
        internal RibbonButton MenuLogout;
        internal RibbonButton MenuBeenden;
        internal RibbonTab RTabQuavaTor;
        internal RibbonGroup RGroupSuitEinstellungen;
        internal RibbonButton RibbonBtnAdminPasswort;
        internal RibbonButton BtnLizenzen;
        internal RibbonGroup RGroupDatenbank;
        internal RibbonButton RibbonBtnDatenbankverbindung;
        internal RibbonButton RibbonBtnDatenbankBackup;
        internal RibbonGroup RBroupMeinEinstellungen;
        internal RibbonComboBox RcomboStartDialog;
        internal RibbonGallery galleryStartDialogs;
        internal RibbonGalleryCategory galleryCategoryStartDialogs;
        internal RibbonGroup RGroupSuitSyncServices;
        internal RibbonButton BtnTabQuavaTorSyncDienste;
        internal RibbonGroup RGroupLogs;
        internal RibbonButton BtnDialogLogs;
        internal RibbonButton BtnSend10DaysOfLogs;
        internal RibbonButton BtnSendAllLogs;
        internal RibbonGroup RGroupSuitAdministration;
        internal RibbonButton BtnTabQuavaTorAdministration;
        internal RibbonGroup RGroupSuitInformationen;
        internal RibbonButton BtnTabQuavaTorInformationen;
        internal RibbonTab RTabPersonalPlanung;
        internal RibbonGroup RGroupAbteilungenResourcen;
        internal RibbonButton BtnTabAbteilungenRessourcen;
        internal RibbonButton RibbonBtnMitarbeiterNeu;
        internal RibbonButton RibbonBtnAbteilungNeu;
        internal RibbonGroup RGroupGruppen;
        internal RibbonButton RibbonBtnGruppen;
        internal RibbonGroup RGroupGruppen1;
        internal YesNoControl sbtnAusgeblendete;
        internal RibbonGroup RGroupPPInformationen;
        internal RibbonButton BtnTabPPInformationen;
        internal RibbonTab RTabUrlaubsManager;
        internal RibbonGroup RGroupUM;
        internal RibbonButton BtnTabUM;
        internal RibbonButton RibbonBtnMessages;
        internal RibbonButton RibbonBtnEintragNeu;
        internal RibbonTextBox ribbonTextUMSearch;
        internal Border ribbonBorderUMSearch;
        internal RibbonButton btnSearch;
        internal RibbonButton btnSearchClear;
        internal Expander expandePropertyView;
        internal StackPanel stackPropertyFilterOnlyOne;
        internal RibbonButton btnSyncNow;
        internal RibbonGroup RGroupUMBerichte;
        internal RibbonButton RibbonBtnBerichte;
        internal RibbonButton RibbonBtnBerichtePlanung;
        internal RibbonGroup RGroupImport;
        internal RibbonButton RibbonBtnImporteAU;
        internal RibbonGroup RGroupUMAdministration;
        internal RibbonButton RibbonBtnGlobaleEinstellungenPP;
        internal RibbonButton RibbonBtnAbwesenheitenKonfigurieren;
        internal RibbonButton RibbonBtnFeiertageKonfigurieren;
        internal RibbonGroup RGroupUMEinstellungen;
        internal RibbonButton BtnLokalEinstellungen;
        internal RibbonGroup RGroupUMInformationen;
        internal RibbonButton BtnTabUMInformationen;
        internal RibbonTab RTabZeiterfassung;
        internal RibbonGroup RBroupStarten;
        internal RibbonButton BtnRunInfoBoard;
        internal RibbonButton BtnRunZeiterfassung;
        internal RibbonGroup RBroupZEEinstellungen;
        internal RibbonButton RibbonBtnZEEinstellungenZE;
        internal RibbonButton RibbonBtnAllgemeinEinstellungenZE;
        internal RibbonButton RibbonBtnMeineEinstellungenZE;
        internal RibbonButton BtnProjectsTypes;
        internal RibbonButton BtnPMonatAbschluss;
        internal RibbonGroup RGroupSchichten;
        internal RibbonButton BtnTabZeitProfile;
        internal RibbonButton BtnTabSchichten;
        internal RibbonButton BtnTabZEEinstellungen;
        internal RibbonButton BtnTabSchichtenuebersicht;
        internal RibbonGroup RGroupZEUpdate;
        internal RibbonButton BtnTabZEUpdate;
        internal RibbonGroup RGroupZEInformationen;
        internal RibbonButton BtnTabZEInformationen;
        internal RibbonTab RTabHilfe;
        internal RibbonGroup RGroubMenuSozialeMedien;
        internal RibbonButton MenuTwitter;
        internal RibbonButton MenuLinkedIn;
        internal RibbonButton MenuYouTube;
        internal RibbonButton MenuFacebook;
        internal RibbonButton MenuSupport;
        internal RibbonButton MenuUeber;
        internal Border PanelForLogo;
        internal Image imgLogo;
        internal ContextMenu pbPhotoContext;
        internal MenuItem logoMenuItem;
        internal TextBlock txtStatusMessage;
        internal SpinningProgressControl spiningControl;
        internal TextBlock txtSpiningControl;
        /// <summary>
        /// Qualified because both System.IO and System.Windows.Shapes are imported and each defines
        /// a Path type, so a bare Path would not compile.
        /// </summary>
        internal System.Windows.Shapes.Path IDInformation;
        internal TextBlock lblServer;
        internal TextBlock lblDatenbank;
        internal MWTabs.Tools.ControlListOfUsers toolsControlListUser;
        internal MWTabs.Tools.ControlSelectUnit toolsControlListUnit;
        internal Button BtnTabQuavaTor;
        internal Image imgSuiteLogo;
        internal Button BtnTabPersonalplanung;
        internal Button BtnTabUrlaubsmanager;
        internal Button BtnTabZeiterfassung;
        internal Button BtnTabWarenwirtschaft;
        internal Button BtnTabProjektManager;
        /// <summary>
        /// All view grids are children of this single-cell Grid and sit on top of each other. Which
        /// one the user sees depends only on the Visibility values the ribbon handlers set.
        /// </summary>
        internal Grid TabsQuavaTor;
        /// <summary>
        /// Added before the view grids, so by default it is drawn beneath them.
        /// </summary>
        internal Canvas canvasPropertyFilter;
        internal StackPanel stackPropertyFilter;
        internal Grid TabQuavaTorLogin;
        internal MWTabs.TabAnmeldung tabAnmeldung;
        internal Grid TabQuavaTorSyncDienste;
        internal MWTabs.TabSyncServicesEinstellungen tabSyncServicesEinstellungen;
        internal Grid TabQuavaTorInformationen;
        internal MWTabs.TabInformationen tabInformationen;
        internal Grid TabQuavaTorAdministration;
        internal MWTabs.TabSuiteEinstellungen tabSuiteEinstellungen;
        internal Grid TabZEUpdate;
        internal MWTabs.TabZeiterfassungUpdate tabZeiterfassungUpdate;
        internal Grid TabPPInformationen;
        internal MWTabs.TabPPInformationen tabPPInformationen;
        internal Grid TabGruppen;
        internal MWTabs.TabGruppen tabGruppen;
        internal Grid TabAbteilungenRessourcen;
        internal MWTabs.TabAbteilungenRessourcen tabAbteilungenRessourcen;
        internal Grid TabUM;
        internal DataFlexGrid.MasterTabUM masterTabUM;
        internal Grid TabUMInformationen;
        internal MWTabs.TabUMInformationen tabUMInformationen;
        internal Grid TabZEInformationen;
        internal MWTabs.TabZEInformationen tabZEInformationen;
        internal Grid TabZEEinstellungen;
        internal MWTabs.TabZEEinstellungen tabZEEinstellungen;
        internal Grid TabZeitProfile;
        internal MWTabs.TabZeitProfile tabZeitProfile;
        internal Grid TabSchichten;
        internal MWTabs.TabSchichten tabSchichten;
        internal Grid TabZEMeineEinstelung;
        internal ZEDialoge.ucSettingsMy tabUcSettingsMy;
        internal Grid TabZEAllgemeinEinstellungen;
        internal ZEDialoge.ucSettingsUpdate tabUcSettingsUpdate;
        internal Grid TabZEGlobaleEinstellungenLoaded;
        internal MWTabs.ucZeGlobaleEinstellungen tabUcZeGlobaleEinstellungen;
        internal Grid TabZEProjectsTypes;
        internal ZEDialoge.ucSettingsZuweisung tabUcSettingsZuweisung;
        internal Grid TabWarenwirtschaft1;
        internal Image imgAdwertWaWi1;
        internal Image imgAdwertWaWi2;
        internal Button btnWAWIKaufen;

        /// <summary>
        /// Builds the whole visual tree in code. The top Grid and the status StackPanel are docked
        /// before mainGrid, which is added last without a dock so it takes the remaining space
        /// (DockPanel fills with its last child by default). Adding another undocked child after
        /// mainGrid would change which element fills. Every RibbonButton with a Command relies on a
        /// matching CommandBinding registered at the top of this method.
        /// </summary>
        private void InitializeComponent()
        {
            _this = this;
            _this.Loaded += Window_Loaded;
            _this.ContentRendered += Window_ContentRendered;
            _this.PreviewKeyDown += Window_PreviewKeyDown;
            _this.KeyDown += RibbonWindow_KeyDown;
            _this.Closed += RibbonWindow_Closed;

            CommandBindings.Add(new CommandBinding(RibbonCommands.RibbonBtnShowUMTab, RibbonBtnShowUMTab_Executed, RibbonBtnShowUMTab_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.RibbonBtnTerminLeisten, RibbonBtnTerminLeisten_Executed, RibbonBtnTerminLeisten_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.RibbonBtnMessages, RibbonBtnMessages_Executed, RibbonBtnMessages_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.RibbonBtnSyncNow, RibbonBtnSyncNow_Executed, RibbonBtnSyncNow_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.MitarbeiterHinzufuegenRibbon, MitarbeiterHinzufuegenRibbon_Executed, MitarbeiterHinzufuegenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.AbteilungenRessourcenRibbon, AbteilungenRessourcenRibbon_Executed, AbteilungenRessourcenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.GlobaleEinstellungenRibbon, GlobaleEinstellungenRibbon_Executed, GlobaleEinstellungenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZEEinstellungenRibbon, ZEEinstellungenRibbon_Executed, ZEEinstellungenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZEMeineEinstellungenRibbonCommand, ZEMeineEinstellungenRibbonCommand_Executed, ZEMeineEinstellungenRibbonCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZEGeneralEinstellungenRibbonCommand, ZEGeneralEinstellungenRibbonCommand_Executed, ZEGeneralEinstellungenRibbonCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZEProjektAndTatigkeit, ZEProjektAndTatigkeit_Executed, ZEProjektAndTatigkeit_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZEMonatAbschluss, ZEMonatAbschluss_Executed, ZEMonatAbschluss_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.AdminPasswortRibbon, AdminPasswortRibbon_Executed, AdminPasswortRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.GruppenRibbon, GruppenRibbon_Executed, GruppenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.BerichteRibbon, BerichteRibbon_Executed, BerichteRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.BerichtePlanungRibbonCommand, BerichtePlanungRibbonCommand_Executed, BerichtePlanungRibbonCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.AbwesenheitenKonfigurierenRibbon, AbwesenheitenKonfigurierenRibbon_Executed, AbwesenheitenKonfigurierenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.FeiertageKonfigurierenRibbon, FeiertageKonfigurierenRibbon_Executed, FeiertageKonfigurierenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.AntragNeuRibbon, AntragNeuRibbon_Executed, AntragNeuRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZeiterfassungRibbon, ZeiterfassungRibbon_Executed, ZeiterfassungRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.InfoBoardRibbonCommand, InfoBoardRibbonCommand_Executed, InfoBoardRibbonCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ZeitprofileRibbon, ZeitprofileRibbon_Executed, ZeitprofileRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.SchichtenRibbon, SchichtenRibbon_Executed, SchichtenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.SchichtenuebersichtRibbon, SchichtenuebersichtRibbon_Executed, SchichtenuebersichtRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.EigeneEinstellungenRibbon, EigeneEinstellungenRibbon_Executed, EigeneEinstellungenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.AbteilungHinzufuegenRibbon, AbteilungHinzufuegenRibbon_Executed, AbteilungHinzufuegenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.SchichtenEinstellungenRibbon, SchichtenEinstellungenRibbon_Executed, SchichtenEinstellungenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.SyncDiensteRibbon, SyncDiensteRibbon_Executed, SyncDiensteRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.UpdateRibbon, UpdateRibbon_Executed, UpdateRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.UpdateZERibbonCommand, UpdateZERibbonCommand_Executed, UpdateZERibbonCommand_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.LizenzenRibbon, LizenzenRibbon_Executed, LizenzenRibbon_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.DatenbankverbindungSehen, DatenbankverbindungSehen_Executed, DatenbankverbindungSehen_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.DatenbankSichern, DatenbankSichern_Executed, DatenbankSichern_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.DialogLogsShow, DialogLogsShow_Executed, DialogLogsShow_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.Send10DaysOfLogs, Send10DaysOfLogs_Executed, Send10DaysOfLogs_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.SendAllLogs, SendAllLogs_Executed, SendAllLogs_CanExecute));
            CommandBindings.Add(new CommandBinding(RibbonCommands.ImporteAURibbonCommand, ImporteAURibbonCommand_Executed, ImporteAURibbonCommand_CanExecute));

            DockPanel rootPanel = new DockPanel();
            Content = rootPanel;

            // Kopfbereich mit Ribbon und Kundenlogo
            TopDockPanel = new Grid();
            TopDockPanel.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            kundenLogoColumnDefinition = new ColumnDefinition { Width = new GridLength(225) };
            TopDockPanel.ColumnDefinitions.Add(kundenLogoColumnDefinition);
            DockPanel.SetDock(TopDockPanel, Dock.Top);
            rootPanel.Children.Add(TopDockPanel);

            RibbonMenu = new Ribbon();
            RibbonMenu.SelectionChanged += RibbonMenu_SelectionChanged;
            Grid.SetColumn(RibbonMenu, 0);
            TopDockPanel.Children.Add(RibbonMenu);

            // Datei
            RTabDatei = new RibbonTab();
            RibbonMenu.Items.Add(RTabDatei);
            MenuDatei = new RibbonGroup();
            RTabDatei.Items.Add(MenuDatei);
            MenuLogout = new RibbonButton();
            MenuLogout.Click += MenuLogout_Click;
            MenuDatei.Items.Add(MenuLogout);
            MenuBeenden = new RibbonButton();
            MenuBeenden.Click += MenuBeenden_Click;
            MenuDatei.Items.Add(MenuBeenden);

            // Suite
            RTabQuavaTor = new RibbonTab();
            RibbonMenu.Items.Add(RTabQuavaTor);
            RGroupSuitEinstellungen = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupSuitEinstellungen);
            RibbonBtnAdminPasswort = new RibbonButton { Command = RibbonCommands.AdminPasswortRibbon };
            RGroupSuitEinstellungen.Items.Add(RibbonBtnAdminPasswort);
            BtnLizenzen = new RibbonButton { Command = RibbonCommands.LizenzenRibbon };
            RGroupSuitEinstellungen.Items.Add(BtnLizenzen);

            RGroupDatenbank = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupDatenbank);
            RibbonBtnDatenbankverbindung = new RibbonButton { Command = RibbonCommands.DatenbankverbindungSehen };
            RGroupDatenbank.Items.Add(RibbonBtnDatenbankverbindung);
            RibbonBtnDatenbankBackup = new RibbonButton { Command = RibbonCommands.DatenbankSichern };
            RGroupDatenbank.Items.Add(RibbonBtnDatenbankBackup);

            RBroupMeinEinstellungen = new RibbonGroup();
            RTabQuavaTor.Items.Add(RBroupMeinEinstellungen);
            RcomboStartDialog = new RibbonComboBox();
            RBroupMeinEinstellungen.Items.Add(RcomboStartDialog);
            galleryStartDialogs = new RibbonGallery();
            galleryStartDialogs.SelectionChanged += galleryStartDialogs_SelectionChanged;
            RcomboStartDialog.Items.Add(galleryStartDialogs);
            galleryCategoryStartDialogs = new RibbonGalleryCategory();
            galleryStartDialogs.Items.Add(galleryCategoryStartDialogs);
            galleryStartDialogs.DisplayMemberPath = galleryCategoryStartDialogs.DisplayMemberPath = "name";
            RcomboStartDialog.IsVisibleChanged += (sender, e) => BindStartDialogs();

            RGroupSuitSyncServices = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupSuitSyncServices);
            BtnTabQuavaTorSyncDienste = new RibbonButton { Command = RibbonCommands.SyncDiensteRibbon };
            BtnTabQuavaTorSyncDienste.IsEnabledChanged += BtnTabQuavaTorSyncDienste_IsEnabledChanged;
            RGroupSuitSyncServices.Items.Add(BtnTabQuavaTorSyncDienste);

            RGroupLogs = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupLogs);
            BtnDialogLogs = new RibbonButton { Command = RibbonCommands.DialogLogsShow };
            RGroupLogs.Items.Add(BtnDialogLogs);
            BtnSend10DaysOfLogs = new RibbonButton { Command = RibbonCommands.Send10DaysOfLogs };
            RGroupLogs.Items.Add(BtnSend10DaysOfLogs);
            BtnSendAllLogs = new RibbonButton { Command = RibbonCommands.SendAllLogs };
            RGroupLogs.Items.Add(BtnSendAllLogs);

            RGroupSuitAdministration = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupSuitAdministration);
            BtnTabQuavaTorAdministration = new RibbonButton { Command = RibbonCommands.UpdateRibbon };
            RGroupSuitAdministration.Items.Add(BtnTabQuavaTorAdministration);

            RGroupSuitInformationen = new RibbonGroup();
            RTabQuavaTor.Items.Add(RGroupSuitInformationen);
            BtnTabQuavaTorInformationen = new RibbonButton();
            BtnTabQuavaTorInformationen.Click += BtnTabQuavaTorInformationen_Click;
            RGroupSuitInformationen.Items.Add(BtnTabQuavaTorInformationen);

            // Personalplanung
            RTabPersonalPlanung = new RibbonTab();
            RibbonMenu.Items.Add(RTabPersonalPlanung);
            RGroupAbteilungenResourcen = new RibbonGroup();
            RTabPersonalPlanung.Items.Add(RGroupAbteilungenResourcen);
            BtnTabAbteilungenRessourcen = new RibbonButton { Command = RibbonCommands.AbteilungenRessourcenRibbon };
            RGroupAbteilungenResourcen.Items.Add(BtnTabAbteilungenRessourcen);
            RibbonBtnMitarbeiterNeu = new RibbonButton { Command = RibbonCommands.MitarbeiterHinzufuegenRibbon };
            RGroupAbteilungenResourcen.Items.Add(RibbonBtnMitarbeiterNeu);
            RibbonBtnAbteilungNeu = new RibbonButton { Command = RibbonCommands.AbteilungHinzufuegenRibbon };
            RGroupAbteilungenResourcen.Items.Add(RibbonBtnAbteilungNeu);

            RGroupGruppen = new RibbonGroup();
            RTabPersonalPlanung.Items.Add(RGroupGruppen);
            RibbonBtnGruppen = new RibbonButton { Command = RibbonCommands.GruppenRibbon };
            RGroupGruppen.Items.Add(RibbonBtnGruppen);

            RGroupGruppen1 = new RibbonGroup();
            RTabPersonalPlanung.Items.Add(RGroupGruppen1);
            sbtnAusgeblendete = new YesNoControl();
            sbtnAusgeblendete.ValueChanged += SbtnAusgeblendete_ValueChanged;
            RGroupGruppen1.Items.Add(sbtnAusgeblendete);

            RGroupPPInformationen = new RibbonGroup();
            RTabPersonalPlanung.Items.Add(RGroupPPInformationen);
            BtnTabPPInformationen = new RibbonButton();
            BtnTabPPInformationen.Click += BtnTabPPInformationen_Click;
            RGroupPPInformationen.Items.Add(BtnTabPPInformationen);

            // Urlaubsmanager
            RTabUrlaubsManager = new RibbonTab();
            RibbonMenu.Items.Add(RTabUrlaubsManager);
            RGroupUM = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupUM);
            BtnTabUM = new RibbonButton { Command = RibbonCommands.RibbonBtnShowUMTab };
            RGroupUM.Items.Add(BtnTabUM);
            RibbonBtnMessages = new RibbonButton { Command = RibbonCommands.RibbonBtnMessages };
            RGroupUM.Items.Add(RibbonBtnMessages);
            RibbonBtnEintragNeu = new RibbonButton { Command = RibbonCommands.AntragNeuRibbon };
            RGroupUM.Items.Add(RibbonBtnEintragNeu);
            ribbonTextUMSearch = new RibbonTextBox();
            ribbonTextUMSearch.TextChanged += RibbonTextBox_TextChanged;
            ribbonTextUMSearch.GotFocus += RibbonTextBox_GotFocus;
            ribbonTextUMSearch.LostFocus += RibbonTextBox_LostFocus;
            RGroupUM.Items.Add(ribbonTextUMSearch);
            ribbonBorderUMSearch = new Border();
            RGroupUM.Items.Add(ribbonBorderUMSearch);
            StackPanel searchButtonsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            ribbonBorderUMSearch.Child = searchButtonsPanel;
            btnSearch = new RibbonButton();
            btnSearch.Click += btnSearch_Click;
            searchButtonsPanel.Children.Add(btnSearch);
            btnSearchClear = new RibbonButton();
            btnSearchClear.Click += btnSearchClear_Click;
            searchButtonsPanel.Children.Add(btnSearchClear);
            expandePropertyView = new Expander();
            expandePropertyView.Expanded += expandePropertyView_Expanded;
            expandePropertyView.Collapsed += expandePropertyView_Collapsed;
            RGroupUM.Items.Add(expandePropertyView);
            stackPropertyFilterOnlyOne = new StackPanel();
            expandePropertyView.Content = stackPropertyFilterOnlyOne;
            btnSyncNow = new RibbonButton { Command = RibbonCommands.RibbonBtnSyncNow };
            RGroupUM.Items.Add(btnSyncNow);

            RGroupUMBerichte = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupUMBerichte);
            RibbonBtnBerichte = new RibbonButton { Command = RibbonCommands.BerichteRibbon };
            RGroupUMBerichte.Items.Add(RibbonBtnBerichte);
            RibbonBtnBerichtePlanung = new RibbonButton { Command = RibbonCommands.BerichtePlanungRibbonCommand };
            RGroupUMBerichte.Items.Add(RibbonBtnBerichtePlanung);

            RGroupImport = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupImport);
            RibbonBtnImporteAU = new RibbonButton { Command = RibbonCommands.ImporteAURibbonCommand };
            RGroupImport.Items.Add(RibbonBtnImporteAU);

            RGroupUMAdministration = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupUMAdministration);
            RibbonBtnGlobaleEinstellungenPP = new RibbonButton { Command = RibbonCommands.GlobaleEinstellungenRibbon };
            RGroupUMAdministration.Items.Add(RibbonBtnGlobaleEinstellungenPP);
            RibbonBtnAbwesenheitenKonfigurieren = new RibbonButton { Command = RibbonCommands.AbwesenheitenKonfigurierenRibbon };
            RGroupUMAdministration.Items.Add(RibbonBtnAbwesenheitenKonfigurieren);
            RibbonBtnFeiertageKonfigurieren = new RibbonButton { Command = RibbonCommands.FeiertageKonfigurierenRibbon };
            RGroupUMAdministration.Items.Add(RibbonBtnFeiertageKonfigurieren);

            RGroupUMEinstellungen = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupUMEinstellungen);
            BtnLokalEinstellungen = new RibbonButton { Command = RibbonCommands.EigeneEinstellungenRibbon };
            RGroupUMEinstellungen.Items.Add(BtnLokalEinstellungen);

            RGroupUMInformationen = new RibbonGroup();
            RTabUrlaubsManager.Items.Add(RGroupUMInformationen);
            BtnTabUMInformationen = new RibbonButton();
            BtnTabUMInformationen.Click += BtnTabUMInformationen_Click;
            RGroupUMInformationen.Items.Add(BtnTabUMInformationen);

            // Zeiterfassung
            RTabZeiterfassung = new RibbonTab();
            RibbonMenu.Items.Add(RTabZeiterfassung);
            RBroupStarten = new RibbonGroup();
            RTabZeiterfassung.Items.Add(RBroupStarten);
            BtnRunInfoBoard = new RibbonButton { Command = RibbonCommands.InfoBoardRibbonCommand };
            RBroupStarten.Items.Add(BtnRunInfoBoard);
            BtnRunZeiterfassung = new RibbonButton { Command = RibbonCommands.ZeiterfassungRibbon };
            RBroupStarten.Items.Add(BtnRunZeiterfassung);

            RBroupZEEinstellungen = new RibbonGroup();
            RTabZeiterfassung.Items.Add(RBroupZEEinstellungen);
            RibbonBtnZEEinstellungenZE = new RibbonButton { Command = RibbonCommands.ZEEinstellungenRibbon };
            RBroupZEEinstellungen.Items.Add(RibbonBtnZEEinstellungenZE);
            RibbonBtnAllgemeinEinstellungenZE = new RibbonButton { Command = RibbonCommands.ZEGeneralEinstellungenRibbonCommand };
            RBroupZEEinstellungen.Items.Add(RibbonBtnAllgemeinEinstellungenZE);
            RibbonBtnMeineEinstellungenZE = new RibbonButton { Command = RibbonCommands.ZEMeineEinstellungenRibbonCommand };
            RBroupZEEinstellungen.Items.Add(RibbonBtnMeineEinstellungenZE);
            BtnProjectsTypes = new RibbonButton { Command = RibbonCommands.ZEProjektAndTatigkeit };
            RBroupZEEinstellungen.Items.Add(BtnProjectsTypes);
            BtnPMonatAbschluss = new RibbonButton { Command = RibbonCommands.ZEMonatAbschluss };
            RBroupZEEinstellungen.Items.Add(BtnPMonatAbschluss);

            RGroupSchichten = new RibbonGroup();
            RTabZeiterfassung.Items.Add(RGroupSchichten);
            BtnTabZeitProfile = new RibbonButton { Command = RibbonCommands.ZeitprofileRibbon };
            RGroupSchichten.Items.Add(BtnTabZeitProfile);
            BtnTabSchichten = new RibbonButton { Command = RibbonCommands.SchichtenRibbon };
            RGroupSchichten.Items.Add(BtnTabSchichten);
            BtnTabZEEinstellungen = new RibbonButton { Command = RibbonCommands.SchichtenEinstellungenRibbon };
            RGroupSchichten.Items.Add(BtnTabZEEinstellungen);
            BtnTabSchichtenuebersicht = new RibbonButton { Command = RibbonCommands.SchichtenuebersichtRibbon };
            RGroupSchichten.Items.Add(BtnTabSchichtenuebersicht);

            RGroupZEUpdate = new RibbonGroup();
            RTabZeiterfassung.Items.Add(RGroupZEUpdate);
            BtnTabZEUpdate = new RibbonButton { Command = RibbonCommands.UpdateZERibbonCommand };
            RGroupZEUpdate.Items.Add(BtnTabZEUpdate);

            RGroupZEInformationen = new RibbonGroup();
            RTabZeiterfassung.Items.Add(RGroupZEInformationen);
            BtnTabZEInformationen = new RibbonButton();
            BtnTabZEInformationen.Click += BtnTabZEInformationen_Click;
            RGroupZEInformationen.Items.Add(BtnTabZEInformationen);

            // Hilfe
            RTabHilfe = new RibbonTab();
            RibbonMenu.Items.Add(RTabHilfe);
            RGroubMenuSozialeMedien = new RibbonGroup();
            RTabHilfe.Items.Add(RGroubMenuSozialeMedien);
            MenuTwitter = new RibbonButton();
            MenuTwitter.Click += MenuTwitter_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuTwitter);
            MenuLinkedIn = new RibbonButton();
            MenuLinkedIn.Click += MenuLinkedIn_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuLinkedIn);
            MenuYouTube = new RibbonButton();
            MenuYouTube.Click += MenuYouTube_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuYouTube);
            MenuFacebook = new RibbonButton();
            MenuFacebook.Click += MenuFacebook_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuFacebook);
            MenuSupport = new RibbonButton();
            MenuSupport.Click += MenuSupport_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuSupport);
            MenuUeber = new RibbonButton();
            MenuUeber.Click += MenuUeber_Click;
            RGroubMenuSozialeMedien.Items.Add(MenuUeber);

            // Kundenlogo
            PanelForLogo = new Border();
            Grid.SetColumn(PanelForLogo, 1);
            TopDockPanel.Children.Add(PanelForLogo);
            imgLogo = new Image();
            PanelForLogo.Child = imgLogo;
            pbPhotoContext = new ContextMenu();
            logoMenuItem = new MenuItem();
            logoMenuItem.Click += pbPhotoContext_Click;
            pbPhotoContext.Items.Add(logoMenuItem);
            imgLogo.ContextMenu = pbPhotoContext;

            // Statusleiste
            StackPanel statusPanel = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(statusPanel, Dock.Bottom);
            rootPanel.Children.Add(statusPanel);
            txtStatusMessage = new TextBlock();
            statusPanel.Children.Add(txtStatusMessage);
            spiningControl = new SpinningProgressControl();
            statusPanel.Children.Add(spiningControl);
            txtSpiningControl = new TextBlock();
            statusPanel.Children.Add(txtSpiningControl);
            IDInformation = new System.Windows.Shapes.Path();
            statusPanel.Children.Add(IDInformation);
            lblServer = new TextBlock();
            statusPanel.Children.Add(lblServer);
            lblDatenbank = new TextBlock();
            statusPanel.Children.Add(lblDatenbank);

            // Hauptbereich
            Grid mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            rootPanel.Children.Add(mainGrid);

            Grid leftGrid = new Grid();
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            leftGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(leftGrid, 0);
            mainGrid.Children.Add(leftGrid);

            toolsControlListUser = new MWTabs.Tools.ControlListOfUsers();
            Grid.SetRow(toolsControlListUser, 0);
            leftGrid.Children.Add(toolsControlListUser);
            toolsControlListUnit = new MWTabs.Tools.ControlSelectUnit();
            Grid.SetRow(toolsControlListUnit, 1);
            leftGrid.Children.Add(toolsControlListUnit);

            StackPanel appButtonsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            Grid.SetRow(appButtonsPanel, 2);
            leftGrid.Children.Add(appButtonsPanel);
            imgSuiteLogo = new Image();
            BtnTabQuavaTor = new Button { Content = imgSuiteLogo };
            BtnTabQuavaTor.Click += BtnTabQuavaTor_Click;
            appButtonsPanel.Children.Add(BtnTabQuavaTor);
            BtnTabPersonalplanung = new Button();
            BtnTabPersonalplanung.Click += BtnTabPersonalplanung_Click;
            appButtonsPanel.Children.Add(BtnTabPersonalplanung);
            BtnTabUrlaubsmanager = new Button();
            BtnTabUrlaubsmanager.Click += BtnTabUrlaubsmanager_Click;
            appButtonsPanel.Children.Add(BtnTabUrlaubsmanager);
            BtnTabZeiterfassung = new Button();
            BtnTabZeiterfassung.Click += BtnTabZeiterfassung_Click;
            appButtonsPanel.Children.Add(BtnTabZeiterfassung);
            BtnTabWarenwirtschaft = new Button();
            BtnTabWarenwirtschaft.Click += BtnTabWarenwirtschaft_Click;
            appButtonsPanel.Children.Add(BtnTabWarenwirtschaft);
            BtnTabProjektManager = new Button();
            BtnTabProjektManager.Click += BtnTabProjektManager_Click;
            appButtonsPanel.Children.Add(BtnTabProjektManager);

            TabsQuavaTor = new Grid();
            Grid.SetColumn(TabsQuavaTor, 1);
            mainGrid.Children.Add(TabsQuavaTor);

            canvasPropertyFilter = new Canvas();
            TabsQuavaTor.Children.Add(canvasPropertyFilter);
            stackPropertyFilter = new StackPanel();
            canvasPropertyFilter.Children.Add(stackPropertyFilter);

            TabQuavaTorLogin = new Grid();
            tabAnmeldung = new MWTabs.TabAnmeldung();
            TabQuavaTorLogin.Children.Add(tabAnmeldung);
            TabsQuavaTor.Children.Add(TabQuavaTorLogin);

            TabQuavaTorSyncDienste = new Grid();
            tabSyncServicesEinstellungen = new MWTabs.TabSyncServicesEinstellungen();
            TabQuavaTorSyncDienste.Children.Add(tabSyncServicesEinstellungen);
            TabsQuavaTor.Children.Add(TabQuavaTorSyncDienste);

            TabQuavaTorInformationen = new Grid();
            tabInformationen = new MWTabs.TabInformationen();
            TabQuavaTorInformationen.Children.Add(tabInformationen);
            TabsQuavaTor.Children.Add(TabQuavaTorInformationen);

            TabQuavaTorAdministration = new Grid();
            tabSuiteEinstellungen = new MWTabs.TabSuiteEinstellungen();
            TabQuavaTorAdministration.Children.Add(tabSuiteEinstellungen);
            TabsQuavaTor.Children.Add(TabQuavaTorAdministration);

            TabZEUpdate = new Grid();
            tabZeiterfassungUpdate = new MWTabs.TabZeiterfassungUpdate();
            TabZEUpdate.Children.Add(tabZeiterfassungUpdate);
            TabsQuavaTor.Children.Add(TabZEUpdate);

            TabPPInformationen = new Grid();
            tabPPInformationen = new MWTabs.TabPPInformationen();
            TabPPInformationen.Children.Add(tabPPInformationen);
            TabsQuavaTor.Children.Add(TabPPInformationen);

            TabGruppen = new Grid();
            tabGruppen = new MWTabs.TabGruppen();
            TabGruppen.Children.Add(tabGruppen);
            TabsQuavaTor.Children.Add(TabGruppen);

            TabAbteilungenRessourcen = new Grid();
            tabAbteilungenRessourcen = new MWTabs.TabAbteilungenRessourcen();
            TabAbteilungenRessourcen.Children.Add(tabAbteilungenRessourcen);
            TabsQuavaTor.Children.Add(TabAbteilungenRessourcen);

            TabUM = new Grid();
            masterTabUM = new DataFlexGrid.MasterTabUM();
            TabUM.Children.Add(masterTabUM);
            TabsQuavaTor.Children.Add(TabUM);

            TabUMInformationen = new Grid();
            tabUMInformationen = new MWTabs.TabUMInformationen();
            TabUMInformationen.Children.Add(tabUMInformationen);
            TabsQuavaTor.Children.Add(TabUMInformationen);

            TabZEInformationen = new Grid();
            tabZEInformationen = new MWTabs.TabZEInformationen();
            TabZEInformationen.Children.Add(tabZEInformationen);
            TabsQuavaTor.Children.Add(TabZEInformationen);

            TabZEEinstellungen = new Grid();
            tabZEEinstellungen = new MWTabs.TabZEEinstellungen();
            TabZEEinstellungen.Children.Add(tabZEEinstellungen);
            TabsQuavaTor.Children.Add(TabZEEinstellungen);

            TabZeitProfile = new Grid();
            tabZeitProfile = new MWTabs.TabZeitProfile();
            TabZeitProfile.Children.Add(tabZeitProfile);
            TabsQuavaTor.Children.Add(TabZeitProfile);

            TabSchichten = new Grid();
            tabSchichten = new MWTabs.TabSchichten();
            TabSchichten.Children.Add(tabSchichten);
            TabsQuavaTor.Children.Add(TabSchichten);

            TabZEMeineEinstelung = new Grid();
            tabUcSettingsMy = new ZEDialoge.ucSettingsMy();
            TabZEMeineEinstelung.Children.Add(tabUcSettingsMy);
            TabsQuavaTor.Children.Add(TabZEMeineEinstelung);

            TabZEAllgemeinEinstellungen = new Grid();
            tabUcSettingsUpdate = new ZEDialoge.ucSettingsUpdate();
            TabZEAllgemeinEinstellungen.Children.Add(tabUcSettingsUpdate);
            TabsQuavaTor.Children.Add(TabZEAllgemeinEinstellungen);

            TabZEGlobaleEinstellungenLoaded = new Grid();
            tabUcZeGlobaleEinstellungen = new MWTabs.ucZeGlobaleEinstellungen();
            TabZEGlobaleEinstellungenLoaded.Children.Add(tabUcZeGlobaleEinstellungen);
            TabsQuavaTor.Children.Add(TabZEGlobaleEinstellungenLoaded);

            TabZEProjectsTypes = new Grid();
            tabUcSettingsZuweisung = new ZEDialoge.ucSettingsZuweisung();
            TabZEProjectsTypes.Children.Add(tabUcSettingsZuweisung);
            TabsQuavaTor.Children.Add(TabZEProjectsTypes);

            TabWarenwirtschaft1 = new Grid();
            TabsQuavaTor.Children.Add(TabWarenwirtschaft1);
            StackPanel warenwirtschaftPanel = new StackPanel();
            TabWarenwirtschaft1.Children.Add(warenwirtschaftPanel);
            imgAdwertWaWi1 = new Image();
            warenwirtschaftPanel.Children.Add(imgAdwertWaWi1);
            imgAdwertWaWi2 = new Image();
            warenwirtschaftPanel.Children.Add(imgAdwertWaWi2);
            btnWAWIKaufen = new Button();
            btnWAWIKaufen.Click += btnWAWIKaufen_Click;
            warenwirtschaftPanel.Children.Add(btnWAWIKaufen);
        }

        /// <summary>
        /// Fills the start-dialog gallery from ersteDialog and binds its selection to
        /// SelectedErsteDialog, which galleryStartDialogs_SelectionChanged saves. UserIsLogged
        /// replaces ersteDialog, so the box binds again when it is shown with another instance.
        /// </summary>
        private void BindStartDialogs()
        {
            if (BindingOperations.GetBinding(galleryStartDialogs, RibbonGallery.SelectedItemProperty)?.Source == ersteDialog)
                return;
            galleryCategoryStartDialogs.ItemsSource = ersteDialog.ErsteDialogList;
            BindingOperations.SetBinding(galleryStartDialogs, RibbonGallery.SelectedItemProperty,
                new Binding(nameof(Core.ErsteDialoge.SelectedErsteDialog)) { Source = ersteDialog, Mode = BindingMode.TwoWay });
        }
        #endregion  --> Ende Layout <--

        // Another version's copies of the handlers that MainWindow.Laden/.RibbonUndMenue/.RibbonZEUndProtokoll.xaml.cs and MainWindow.g.cs hold (built from there), with their helpers.
#if DUPLICATE_OF_MainWindow_Laden_RibbonUndMenue_RibbonZEUndProtokoll_g
        private void RibbonBtnShowUMTab_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Each view handler hides grids from its own explicit list. A grid not named in a handler
        /// keeps whatever visibility it had before, so a newly added view grid must be added to
        /// every list that should hide it.
        /// </summary>
        private void RibbonBtnShowUMTab_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the Urlaubsmanager ribbon tab stays enabled after this. The other four ribbon
            // tabs stay disabled until some other code enables them again.
            selTab = 2;
            RTabUrlaubsManager.IsEnabled = true;
            RTabZeiterfassung.IsEnabled = false;
            RTabQuavaTor.IsEnabled = false;
            RTabHilfe.IsEnabled = false;
            RTabPersonalPlanung.IsEnabled = false;

            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabPPInformationen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Visible;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;
        }

        private void RibbonBtnTerminLeisten_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void RibbonBtnTerminLeisten_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void RibbonBtnMessages_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private async void RibbonBtnMessages_Executed(object sender, ExecutedRoutedEventArgs e)
        {           
            await DisplayInfoBoard();
        }

        private void RibbonBtnSyncNow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is requeried whenever WPF suggests a requery, so this check and the icon
            // swap run repeatedly, not only on a click. When Exchange is unavailable, e.CanExecute
            // keeps its default of false.
            if (Global.CheckExchangeIsAvailable(Global.quavaTorUser, true))
            {
                e.CanExecute = Global.quavaTorUser.CloudSyncIsEnabled;
                btnSyncNow.LargeImageSource = new IconExtension("Icons/cloudsync/syncnow.png").Image;
            }
            else
            {
                btnSyncNow.LargeImageSource = new IconExtension("Icons/cloudsync/syncoffline.png").Image;
            }
        }

        private async void RibbonBtnSyncNow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The button stays disabled until CloudSyncNow completes. The window exists only to
            // run that call and is closed right after it.
            btnSyncNow.IsEnabled = false;
      
            var syncNowWindow = new CloudSyncWindow();
            await syncNowWindow.CloudSyncNow(Global.ProjectTypeZeiterfassung);
            syncNowWindow.Close();

            btnSyncNow.IsEnabled = true;
        }

        private void MitarbeiterHinzufuegenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MitarbeiterHinzufuegenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var neuUser = new QuavaTor.Business.NeuesUser();
            neuUser.Owner = Global.MainWindow;
            // Global.selectedUnit must be set before this command runs; reading Name on null
            // throws. The unit is prefilled and locked, so a new employee always lands in the
            // currently selected unit.
            neuUser.UnitName.Text = Global.selectedUnit.Name;
            neuUser.UnitName.Background = Brushes.LightGray;
            neuUser.UnitName.IsEditable = false;
            neuUser.UnitName.IsReadOnly = true;
            neuUser.BtnSpeichern.Tag = neuUser;
            neuUser.ShowDialog();
            // The list is refreshed and the new user selected only when DialogExit is false.
            // Global.neuUserId is read after the dialog has closed.
            if (!neuUser.DialogExit)
            {
                UserListe userData = new UserListe(Program.connectDb);
                toolsControlListUser.RefreshUsers();
                toolsControlListUser.SelectUser(userData.FindUserById(Global.neuUserId));
            }
        }

        private void AbteilungenRessourcenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void AbteilungenRessourcenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabPPInformationen.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Visible;
            TabGruppen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;
        }

        private void GlobaleEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GlobaleEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Visible;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;
        }

        private void ZEEinstellungenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ZEEinstellungenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Visible;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
        }

        private void ZEMeineEinstellungenRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ZEMeineEinstellungenRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Visible;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
        }

        private async void ZEMeineEinstellungenRibbonCommand_Executed(string TabName)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Visible;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;

            // The first call only clears the flag and leaves the settings control as it is. From
            // the second call on, CollapseOnly narrows the view to TabName.
            if (LoadTabMeineEinstellungenOnce == true)
            {
                LoadTabMeineEinstellungenOnce = false;
            }
            else
            {
                tabUcSettingsMy.CollapseOnly(TabName);                
            }
        }

        private async void ZEGeneralEinstellungenRibbonCommand_Executed(string TabName)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Visible;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;

            // Same first-call rule as the personal settings overload: no CollapseOnly on the first
            // call, CollapseOnly(TabName) afterwards.
            if (LoadTabAllgemeinEinstellungenOnce == true)
            {
                LoadTabAllgemeinEinstellungenOnce = false;
            }
            else
            {
                tabUcSettingsUpdate.CollapseOnly(TabName);                
            }
        }

        private void ZEGeneralEinstellungenRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ZEGeneralEinstellungenRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Visible;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
        }

        private async void TabZEGlobaleEinstellungenLoaded_LoadAsync(string TreeTabName)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Visible;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Hidden;
            TabSchichten.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;

            // The flag is cleared only after the awaited tree build finishes. A second call that
            // arrives during the build sees true and starts another build. If the build throws,
            // the flag stays true and the next call tries again.
            if (LoadTabGlobaleEinstellungenOnce == true)
            {
                await tabUcZeGlobaleEinstellungen.LdoCreateTreeView(false, TreeTabName);
                LoadTabGlobaleEinstellungenOnce = false;
            }
            else
            {
                tabUcZeGlobaleEinstellungen.CollapseOnly(TreeTabName);                
            }
        }

        private async void TabProjectsTypes_LoadAsync(string TreeTabName)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEEinstellungen.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
            TabZEAllgemeinEinstellungen.Visibility = Visibility.Hidden;
            TabZEGlobaleEinstellungenLoaded.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabWarenwirtschaft1.Visibility = Visibility.Hidden;
            TabZEProjectsTypes.Visibility = Visibility.Visible;

            // Same once-flag rule as the global settings tree: cleared only after
            // LdoCreateTreeView completes, so calls overlapping the build also build, and a failed
            // build is retried on the next call.
            if (LoadTabZETreeEinstellungenOnce == true)
            {
                await tabUcSettingsZuweisung.LdoCreateTreeView(false, TreeTabName);
                LoadTabZETreeEinstellungenOnce = false;
            }
            else
            {
                tabUcSettingsZuweisung.CollapseOnly(TreeTabName);                
            }
        }
        private void ZEProjektAndTatigkeit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ZEProjektAndTatigkeit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.TabProjectsTypes_LoadAsync("TreeTabName");
        }

        /// <summary>
        /// A new MonatsAbschluss instance is created on every requery only to read
        /// CheckUserPermissions. Executed creates a separate instance to show.
        /// </summary>
        private void ZEMonatAbschluss_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            MonatsAbschluss monatsAbschlussWindow = new MonatsAbschluss();
            e.CanExecute = monatsAbschlussWindow.CheckUserPermissions();
            monatsAbschlussWindow.Close();
        }

        private void ZEMonatAbschluss_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MonatsAbschluss monatsAbschlussWindow = new MonatsAbschluss();
            // Shown modelessly, so each execution opens another window next to any already open.
            monatsAbschlussWindow.Show();
        }

        private void AdminPasswortRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            // The icon is also reassigned on every requery, so it follows the password state even
            // where Executed leaves it alone.
            RibbonBtnAdminPasswort.LargeImageSource = Global.PasswordDialog.GetPasswordImage();
        }

        private void AdminPasswortRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!Global.PasswordDialog.IsPasswordDialogEnabled())
            {
                string password = Global.quavaTorGlobaleEinstellungen.AdminPassword;
                if (!Global.PasswordDialog.ShowMessageBox(
                    lrm.getString("strGlobalEnterAdminPassword", Global.selectedLanguage) + ": ",
                    lrm.getString("strGlobalEnterAdminPasswordTitle", Global.selectedLanguage), password, true))
                {
                    RibbonBtnAdminPasswort.LargeImageSource = Global.PasswordDialog.GetPasswordImage();
                }
            }
            else
            {
                // While the dialog is enabled, a click schedules its disabling after
                // Global.PasswordDialogDelayInMinutes and refreshes the icon straight away.
                Global.PasswordDialog.DisablePasswordDialogAfter(Global.PasswordDialogDelayInMinutes);
                RibbonBtnAdminPasswort.LargeImageSource = Global.PasswordDialog.GetPasswordImage();
            }
        }

        private void LizenzenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void LizenzenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            new Lizenz().ShowDialog();
        }

        private void GruppenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void GruppenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TabQuavaTorLogin.Visibility = Visibility.Hidden;
            TabQuavaTorInformationen.Visibility = Visibility.Hidden;
            TabQuavaTorAdministration.Visibility = Visibility.Hidden;
            TabZEUpdate.Visibility = Visibility.Hidden;
            TabPPInformationen.Visibility = Visibility.Hidden;
            TabAbteilungenRessourcen.Visibility = Visibility.Hidden;
            TabGruppen.Visibility = Visibility.Visible;
            TabUM.Visibility = Visibility.Hidden;
            TabUMInformationen.Visibility = Visibility.Hidden;
            TabZEInformationen.Visibility = Visibility.Hidden;
            TabZEMeineEinstelung.Visibility = Visibility.Hidden;
            TabZeitProfile.Visibility = Visibility.Hidden;
        }

        private void BerichteRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void BerichteRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Berichte berichte = new Berichte();
            berichte.Owner = this;
            berichte.ShowDialog();
        }

        private void BerichtePlanungRibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void BerichtePlanungRibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            BerichtPlanung berichte = new BerichtPlanung();
            berichte.Owner = this;
            berichte.ShowDialog();
        }

        private void AbwesenheitenKonfigurierenRibbon_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void AbwesenheitenKonfigurierenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AbwesenheitenKonfigurieren abwesenheitenKonfigurieren = new AbwesenheitenKonfigurieren();
            abwesenheitenKonfigurieren.Owner = this;
            abwesenheitenKonfigurieren.ShowDialog();
            // The user list is refreshed only when the dialog ends with DialogExit false.
            if (!abwesenheitenKonfigurieren.DialogExit)
            {
                toolsControlListUser.RefreshUsers();
            }
        }

        private void ImporteAURibbonCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void ImporteAURibbonCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ImportAbsenceInactivity importAbsenceInactivity = new ImportAbsenceInactivity();
            importAbsenceInactivity.Owner = this;
            importAbsenceInactivity.ShowDialog();
            // Same rule as the absence configuration: refresh only when DialogExit is false.
            if (!importAbsenceInactivity.DialogExit)
            {
                toolsControlListUser.RefreshUsers();
            }
        }
        private void FeiertageKonfigurierenRibbon_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Captured before the dialog opens, so the value from before the dialog is what
            // UpdateTerminInfo appends afterwards.
            string zusatzInfo = Program.ribbonGlobalTerminInfo;

            Vorlagen vorlagen = new Vorlagen();
            vorlagen.Owner = this;
            vorlagen.ShowDialog();

            // Aktuelles Datum in der Ribbon-Info aktualisieren, falls ein Datum vorhanden
            UpdateTerminInfo(zusatzInfo);

            if (toolsControlListUser != null)
            {
                toolsControlListUser.RefreshUsers();
            }
        }
        /// <summary>
        /// Aktuelles Datum in der Ribbon-Info aktualisieren, falls ein Datum vorhanden
        /// </summary>
        /// <param name="zusatzInfo">Zusatzinformation</param>
        private void UpdateTerminInfo(string zusatzInfo)
        {
            // Worked numbers: a 25-character value keeps its first 14 characters and has trailing
            // spaces trimmed. It then gets " | " unless it already ends with that, and finally
            // gets zusatzInfo. A value of exactly 11 characters passes the outer check but not the
            // inner one, so it is left unchanged, as is anything shorter.
            // Program.ribbonGlobalTerminInfo must not be null here, or Length throws.
            if (Program.ribbonGlobalTerminInfo.Length >= 11)
            {
                if (Program.ribbonGlobalTerminInfo.Length > 11)
                {
                    // Zeichenziel kürzen, ggf. bleibt das voriges Datum erhalten
                    Program.ribbonGlobalTerminInfo =
                        Program.ribbonGlobalTerminInfo.Substring(0, Program.ribbonGlobalTerminInfo.Length - 11);
                    Program.ribbonGlobalTerminInfo =
                        Program.ribbonGlobalTerminInfo.TrimEnd();

                    if (!Program.ribbonGlobalTerminInfo.EndsWith(" | "))
                    {
                        Program.ribbonGlobalTerminInfo += " | ";
                    }

                    // ggf. Zusatzinformationen anhängen
                    Program.ribbonGlobalTerminInfo += zusatzInfo;
                }
            }
        }

        #region --> RibbonMenu in Menü <Datei> <--
        /// <summary>
        /// RibbonMenu - Datei - Logout: Ausloggen
        /// </summary>
        private void MenuLogout_Click(object sender, RoutedEventArgs e)
        {
            // Set first, before any of the reset steps below run.
            Global.logoutTriggered = true;

            // Daten für die Sortierung und die Filterung zurücksetzen, unabhängig vom activen Tab
            toolsControlListUser.ResetFilter();

            // Not awaited. The rest of the logout runs while the login tree builds.
            _ = tabSuiteEinstellungen.LdoCreateTreeView(false, "GroupLoginCurrentTab");
            // Index 0 is the Datei tab, the first tab added to the ribbon.
            RibbonMenu.SelectedIndex = 0;

            // A siteoforigin pack URI, so the file is loaded from the Images folder next to the
            // application at run time, not from an embedded resource.
            imgLogo.Source = new BitmapImage(new Uri("pack://siteoforigin:,,,/Images/Styles/LogoContactCenter.png"));
            PanelForLogo.Background = new SolidColorBrush(Global.GetColor("DarkGray"));
            // Matches the width set in InitializeComponent, so the logo panel returns to its
            // initial layout.
            kundenLogoColumnDefinition.Width = new GridLength(225);
            lblServer.Text = "";
            lblDatenbank.Text = "";

            toolsControlListUnit.SelectedUnitIndex = -1;

            Configuration config = new Configuration(Program.connectDb);
            // Records the logout through Program.connectDb after the UI has already been reset.
            config.SetLoggedOutUser();

            txtStatusMessage.Text = "";
            SelectTab(1);
        }

        private void MenuBeenden_Click(object sender, RoutedEventArgs e)
        {
            btnCloseWindowOn();
            CloseMainWindow();
        }
        #endregion  --> Ende MainMenu Datei <--
#endif
    }

    /// <summary>
    /// These instances are the identity the CommandBindings in InitializeComponent match on. A
    /// button whose command has no binding on its route reports CanExecute false and stays
    /// disabled, so each new command here needs its own binding.
    /// </summary>
    public static class RibbonCommands
    {
        public static readonly RoutedCommand RibbonBtnShowUMTab = new RoutedCommand();
        public static readonly RoutedCommand RibbonBtnTerminLeisten = new RoutedCommand();
        public static readonly RoutedCommand RibbonBtnMessages = new RoutedCommand();
        public static readonly RoutedCommand RibbonBtnSyncNow = new RoutedCommand();
        public static readonly RoutedCommand MitarbeiterHinzufuegenRibbon = new RoutedCommand();
        public static readonly RoutedCommand AbteilungenRessourcenRibbon = new RoutedCommand();
        public static readonly RoutedCommand GlobaleEinstellungenRibbon = new RoutedCommand();
        public static readonly RoutedCommand ZEEinstellungenRibbon = new RoutedCommand();
        public static readonly RoutedCommand ZEMeineEinstellungenRibbonCommand = new RoutedCommand();
        public static readonly RoutedCommand ZEGeneralEinstellungenRibbonCommand = new RoutedCommand();
        public static readonly RoutedCommand ZEProjektAndTatigkeit = new RoutedCommand();
        public static readonly RoutedCommand ZEMonatAbschluss = new RoutedCommand();
        public static readonly RoutedCommand AdminPasswortRibbon = new RoutedCommand();
        public static readonly RoutedCommand GruppenRibbon = new RoutedCommand();
        public static readonly RoutedCommand BerichteRibbon = new RoutedCommand();
        public static readonly RoutedCommand BerichtePlanungRibbonCommand = new RoutedCommand();
        public static readonly RoutedCommand AbwesenheitenKonfigurierenRibbon = new RoutedCommand();
        public static readonly RoutedCommand FeiertageKonfigurierenRibbon = new RoutedCommand();
        public static readonly RoutedCommand AntragNeuRibbon = new RoutedCommand();
        public static readonly RoutedCommand ZeiterfassungRibbon = new RoutedCommand();
        public static readonly RoutedCommand InfoBoardRibbonCommand = new RoutedCommand();
        public static readonly RoutedCommand ZeitprofileRibbon = new RoutedCommand();
        public static readonly RoutedCommand SchichtenRibbon = new RoutedCommand();
        public static readonly RoutedCommand SchichtenuebersichtRibbon = new RoutedCommand();
        public static readonly RoutedCommand EigeneEinstellungenRibbon = new RoutedCommand();
        public static readonly RoutedCommand AbteilungHinzufuegenRibbon = new RoutedCommand();
        public static readonly RoutedCommand SchichtenEinstellungenRibbon = new RoutedCommand();
        public static readonly RoutedCommand SyncDiensteRibbon = new RoutedCommand();
        public static readonly RoutedCommand UpdateRibbon = new RoutedCommand();
        public static readonly RoutedCommand UpdateZERibbonCommand = new RoutedCommand();
        public static readonly RoutedCommand LizenzenRibbon = new RoutedCommand();
        public static readonly RoutedCommand DatenbankverbindungSehen = new RoutedCommand();
        public static readonly RoutedCommand DatenbankSichern = new RoutedCommand();
        public static readonly RoutedCommand DialogLogsShow = new RoutedCommand();
        public static readonly RoutedCommand Send10DaysOfLogs = new RoutedCommand();
        public static readonly RoutedCommand SendAllLogs = new RoutedCommand();
        public static readonly RoutedCommand ImporteAURibbonCommand = new RoutedCommand();
    }
}
