/*
 * Local settings dialog for the roster view. On load it reads each per-user setting as a string
 * through Facade.Instance.GetUserSettings, parses it and fills checkboxes, radio options, color
 * pickers and numeric fields. When parsing fails it falls back to false, a default constant or a
 * global parameter. A user edit only raises isSomethingChanged plus one matching per-setting flag,
 * and nothing is written until SaveSettings runs. SaveSettings persists the flagged settings under
 * the logged-in user's ID, collects which parts of the FlexGrid need redrawing and hands that list
 * to GridReloadDispatcher in one call. Apply, save and close all route through SaveSettings, and
 * closing with pending edits asks before discarding them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Threading;
using EvroLor.Utils.Data.BL;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung;
using EvroLor.Common.Core;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.DataFlexGrid;
using QuavaTor.Services;
using QuavaTor.Themes;
using System.Windows.Input;
using System.ComponentModel;
using EvroLor.Utils.Data;
using Evrolor.Suite.Core.Services;
using QuavaTor.ZEDialoge;

namespace QuavaTor
{
    public partial class WndLokalEinstellungen : Window
    {

        #region Variablen
        /// <summary>
        /// The application's main window, captured in the constructor. The language, the theme, the
        /// sync timer, the tab controls and the grid reloaded after saving are all reached through
        /// it.
        /// </summary>
        MainWindow mainWindow;
        /// <summary>
        /// Personal-strength counting options. They have no control of their own in this window:
        /// LoadSettings fills them from the user setting or the global parameter,
        /// WndPersonalStaerkeOptionen edits them, and SaveSettings writes them together with
        /// chkPersonalStrength.
        /// </summary>
        public bool ManningCountApplications;
        public bool ManningCountHalfDays;
        /// <summary>
        /// User ID under which SaveSettings stores every setting. It is read once in the
        /// constructor and not refreshed while the window is open.
        /// </summary>
        private ulong LoggeUserId;

        //Variablen Tags
        public bool isSomethingChanged;
        /// <summary>
        /// Per-setting dirty flags. Each UI handler sets one of these together with
        /// isSomethingChanged, and SaveSettings writes a setting only while its flag is true.
        /// </summary>
        public bool IsSubstitutionsChanged;
        public bool IsRejectedEntriesChanged;
        public bool IsCanceledEntriesChanged;
        public bool IsShowProjectsChanged;
        public bool IsEntryEscapeDateChanged;
        public bool IsShowPersonalNumberChanged;
        public bool IsPersonalStrengthChanged;
        public bool IsShowCommentMarkersChanged;
        public bool IsShowEntryTextChanged;
        public bool IsMitarbeiterSortierungChanged;
        public bool IsCalendarStartChanged;

        /// <summary>
        /// Color flags. A set flag makes SaveSettings convert the matching picker's color to a
        /// signed ARGB integer and store it as text.
        /// </summary>
        public bool IsColorWorkdaysChanged;
        public bool IsColorFreeDaysChanged;
        public bool IsColorLineColorChanged;

        public bool IsColorSelectionLineChanged;
        public bool IsColorFlexGridPanelsChanged;

        /// <summary>
        /// Entry synchronization flags. Either one being set makes SaveSettings reinstall the main
        /// window's sync timer handler and start the timer after storing the values.
        /// </summary>
        public bool IsSynchronizeEntriesChanged;
        public bool IsSynchronizingEntriesIntervalChanged;

        /// <summary>
        /// Set by the month-count options. SaveSettings maps the checked option to 1, 0 or 2 and
        /// clears this flag itself.
        /// </summary>
        public bool IsMonathsNumberTypChanged;
        /// <summary>
        /// Dirty flag for chkQuickEntryDialogOpening, set by its Click handler and checked in
        /// SaveSettings.
        /// </summary>
        public bool IsQuickEntryDialogOpening;
        /// <summary>
        /// Shared by all four time-panel numeric fields, so a change to any one of them makes
        /// SaveSettings write all four values.
        /// </summary>
        public bool IsTimePanelSettingsChanged;
        public bool IsDialogSettingsChanged;

        public bool IsFullPathChanged;
        /// <summary>
        /// Language flag. SaveSettings applies the selected language file and LCID, then calls
        /// mainWindow.SaveSettings after the theme block.
        /// </summary>
        public bool IsLanguageChanged;
        public bool isAbtAuswahlChanged;
        /// <summary>
        /// Set when the language edit-mode switch changes. SaveSettings then pushes the new
        /// visibility to every open window exposing IsLanguageEditMode.
        /// </summary>
        public bool isBearbeitenSpracheChanged;
        public bool IsMitarbeiterInformationenenPanelChanged;


        /// <summary>
        /// Set by a theme selection and also by any panel-color change or reset. This means the
        /// theme refresh in SaveSettings runs whenever the panel color changes.
        /// </summary>
        public bool IsThemeChanged;
        /// <summary>
        /// Set by settings whose change affects cached roster content. When it is true,
        /// SaveSettings adds ExterneChangedVariant.All to the reload list before reloading.
        /// </summary>
        public bool needRefreshFlexGridCache;

       
        /// <summary>
        /// Theme entries built by LoadThemes, one per ThemesEnum value. They serve as comboTheme's
        /// items and are searched by SelectActiveTheme.
        /// </summary>
        private List<Theme> themes;

        #endregion Variablen

        #region =============== Lokale Einstellungen =================


        /// <summary>
        /// Captures the main window and the user ID from mainWindow.li.LoggedUser before the window
        /// is shown. The settings themselves are read later in Window_Loaded, once the controls
        /// exist.
        /// </summary>
        public WndLokalEinstellungen()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            LoggeUserId = mainWindow.li.LoggedUser.ID;

            // Standardmäßig ausgeblendet, wird erst beim Überfahren der Farbauswahl angezeigt.
            btnPanelsColorReset.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Disables and unchecks the personal-strength option when the personnel module is not
        /// active. Setting IsChecked from code does not raise Click, so no change flag is set. It
        /// runs after ResetTags in Window_Loaded.
        /// </summary>
        private void LoadAvailableModule()
        {
            //Funktion "Personalstärke"
            if (!QuavaTor.Businnes.Facade.Instance.IsPersonalModulAktiviert())
            {
                chkPersonalStrength.IsChecked = false;
                chkPersonalStrength.IsEnabled = false;
            }
        }



        /// <summary>
        /// Clears isSomethingChanged and the per-setting flags assigned below, so a later
        /// SaveSettings skips those settings until a handler sets them again. Called after loading,
        /// after Apply and after a manual sync.
        /// </summary>
        private void ResetTags()
        {
            //Variablen Tags
            isSomethingChanged = false;
            IsSubstitutionsChanged = false;
            IsRejectedEntriesChanged = false;
            IsShowProjectsChanged = false;
            IsEntryEscapeDateChanged = false;
            IsShowPersonalNumberChanged = false;
            IsPersonalStrengthChanged = false;
            IsShowCommentMarkersChanged = false;
            IsShowEntryTextChanged = false;
            IsMitarbeiterSortierungChanged = false;
            IsCalendarStartChanged = false;

            IsColorWorkdaysChanged = false;
            IsColorFreeDaysChanged = false;
            IsColorLineColorChanged = false;

            IsColorSelectionLineChanged = false;
            IsColorFlexGridPanelsChanged = false;

            IsFullPathChanged = false;
            IsLanguageChanged = false;
            isAbtAuswahlChanged = false;
            isBearbeitenSpracheChanged = false;

            IsQuickEntryDialogOpening = false;
            IsThemeChanged = false;

        }

        /// <summary>
        /// Fills the controls from stored per-user settings. Each value comes back as a string and
        /// is parsed with TryParse. On failure the control gets false, a DefaultValues constant or
        /// a FlexGridConstants default. SaveSettings writes bool? values with ToString, so a stored
        /// "True" or "False" parses back here. A null checkbox state is stored as an empty string,
        /// which fails to parse and falls back to the default.
        /// </summary>
        private void LoadSettings()
        {

            //Dienstplan Vorgaben
            bool substitutionsShow;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.Substitutions), out substitutionsShow))
            {
                chkSubstitutions.IsChecked = substitutionsShow;
            }
            else
            {
                chkSubstitutions.IsChecked = false;
            }


            bool rejectedEntriesShow;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.RejectedEntries), out rejectedEntriesShow))
            {
                chkRejectedEntries.IsChecked = rejectedEntriesShow;
            }
            else
            {
                chkRejectedEntries.IsChecked = false;
            }

            bool canceledEntriesShow;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.CanceledEntries), out canceledEntriesShow))
            {
                chkCanceledEntries.IsChecked = canceledEntriesShow;
            }
            else
            {
                chkCanceledEntries.IsChecked = false;
            }

            bool showProjects;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowProjects), out showProjects))
            {
                chkShowProjects.IsChecked = showProjects;
            }
            else
            {
                chkShowProjects.IsChecked = false;
            }

            bool showEntryEscapeDate;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowEntryEscapeDate), out showEntryEscapeDate))
            {
                chkEntryEscapeDate.IsChecked = showEntryEscapeDate;
            }
            else
            {
                chkEntryEscapeDate.IsChecked = false;
            }


            bool showPersonalNumber;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowPersonalNumber), out showPersonalNumber))
            {
                chkShowPersonalNumber.IsChecked = showPersonalNumber;
            }
            else
            {
                chkShowPersonalNumber.IsChecked = false;
            }

            //Personalstärke
            bool showPersonalStaerke;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowPersonalStaerke), out showPersonalStaerke))
            {
                chkPersonalStrength.IsChecked = showPersonalStaerke;
            }
            else
            {
                chkPersonalStrength.IsChecked = false;

            }

            // The counting options fall back to the global parameter when the user setting is
            // absent or unparsable. Only the exact string "1" counts as true, so "0", "true" or an
            // empty result all give false.
            bool ManningCountApplicationsTemp;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ManningCountApplications), out ManningCountApplicationsTemp))
            {
                ManningCountApplications = ManningCountApplicationsTemp;
            }
            else
            {
                ManningCountApplications = Facade.Instance.GetGlobalParameter(
                    UM4GlobaleEinstellung.ManningCountApplications.Description(), true) == "1";
            }


            bool ManningCountHalfDaysTemp;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ManningCountHalfDays), out ManningCountHalfDaysTemp))
            {
                ManningCountHalfDays = ManningCountHalfDaysTemp;
            }
            else
            {
                // Same fallback for half days: without a parsable user setting, only the global
                // parameter value "1" yields true.
                ManningCountHalfDays = Facade.Instance.GetGlobalParameter(
                    UM4GlobaleEinstellung.ManningCountHalfDays.Description(), true) == "1";
            }


            bool showCommentMarkers;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowCommentMarkers), out showCommentMarkers))
            {
                chkShowCommentMarkers.IsChecked = showCommentMarkers;
            }
            else
            {
                chkShowCommentMarkers.IsChecked = false;
            }

            bool showEntryText;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowEntryText), out showEntryText))
            {
                chkShowEntryText.IsChecked = showEntryText;
            }
            else
            {
                // Unlike most options here, entry text falls back to a configured default rather
                // than to false.
                chkShowEntryText.IsChecked = DefaultValues.UM4_ShowLabels;
            }

            //Mitarbeiter Sortieren
            chkSortName.IsChecked = true;

            // Sorting by last name is checked unconditionally before this. The other three sort
            // options come from the store and default to unchecked. SaveSettings still writes
            // chkSortName under UM4_SortLastName.
            bool sortedBySurname;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortSurname), out sortedBySurname))
            {
                chkSortSurname.IsChecked = sortedBySurname;
            }
            else
            {
                chkSortSurname.IsChecked = false;
            }

            bool sortedByPersNr;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortPersNr), out sortedByPersNr))
            {
                chkSortPersNr.IsChecked = sortedByPersNr;
            }
            else
            {
                chkSortPersNr.IsChecked = false;
            }

            bool sortedByPosition;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_SortPosition), out sortedByPosition))
            {
                chkSortPosition.IsChecked = sortedByPosition;
            }
            else
            {
                chkSortPosition.IsChecked = false;
            }

            //Kalendaransicht
            int calendarStart;
            // A failed parse leaves calendarStart at 0, which selects the current month. January
            // is checked first, so a stored value outside 0 to 3, such as 7, still leaves January
            // selected. The mapping is 0 current month, 1 start of business year, 2 January, 3
            // January with today, and SaveSettings uses the same numbers.
            int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.CalendarStart), out calendarStart);
            chkJanuary.IsChecked = true;
            switch (calendarStart)
            {
                case 0:
                    chkCurrentMonth.IsChecked = true;
                    break;
                case 1:
                    chkStartOfBusinessYear.IsChecked = true;
                    break;
                case 2:
                    chkJanuary.IsChecked = true;
                    break;
                case 3:
                    chkJanuaryMitHeute.IsChecked = true;
                    break;
            }

            bool fullPath;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_FullPath), out fullPath))
            {
                chkFullPath.IsChecked = fullPath;
            }
            else
            {
                chkFullPath.IsChecked = false;
            }



            //-------------------------- Farben 
            Color workdaysColor;
            // Colors are stored as the signed 32-bit ARGB integer of System.Drawing.Color and
            // converted here to a WPF Color component by component. For example, opaque red
            // 0xFFFF0000 is stored as "-65536" and comes back as A=255, R=255, G=0, B=0. An
            // unparsable value falls back to the standard color string from UIConst.
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_ColorWorkdays), out int colorWorkdaysValue))
            {
                var tempWorkdaysColor = System.Drawing.Color.FromArgb(colorWorkdaysValue);
                workdaysColor = Color.FromArgb(tempWorkdaysColor.A, tempWorkdaysColor.R, tempWorkdaysColor.G,
                    tempWorkdaysColor.B);
            }
            else
            {
                workdaysColor = (Color)ColorConverter.ConvertFromString(UIConst.STANDARD_FLEXGRID_COLOR_WORKDAYSG);
            }
            colorWorkdays.CurrentColor = new SolidColorBrush(workdaysColor);



            Color freedaysColor;
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_ColorFreedays), out int colorFreedaysValue))
            {
                var tempFreedaysColor = System.Drawing.Color.FromArgb(colorFreedaysValue);
                freedaysColor = Color.FromArgb(tempFreedaysColor.A, tempFreedaysColor.R, tempFreedaysColor.G,
                    tempFreedaysColor.B);
            }
            else
            {
                freedaysColor = (Color)ColorConverter.ConvertFromString(UIConst.STANDARD_FLEXGRID_COLOR_FREEDAYS);
            }
            colorFreeDays.CurrentColor = new SolidColorBrush(freedaysColor);


            Color lineColor;
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_ColorLineColor), out int colorLineColorValue))
            {
                var tempLineColor = System.Drawing.Color.FromArgb(colorLineColorValue);
                lineColor = Color.FromArgb(tempLineColor.A, tempLineColor.R, tempLineColor.G,
                    tempLineColor.B);
            }
            else
            {
                lineColor = (Color)ColorConverter.ConvertFromString(UIConst.STANDARD_FLEXGRID_COLOR_LINECOLOR);
            }
            colorLineColor.CurrentColor = new SolidColorBrush(lineColor);

            Color lineSelecedColor;
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_ColorSelecedLineColor), out int colorSelecedLineColor))
            {
                var tempLineSelecedColor = System.Drawing.Color.FromArgb(colorSelecedLineColor);
                lineSelecedColor = Color.FromArgb(tempLineSelecedColor.A, tempLineSelecedColor.R,
                    tempLineSelecedColor.G, tempLineSelecedColor.B);
            }
            else
            {
                lineSelecedColor = (Color)ColorConverter.ConvertFromString(UIConst.STANDARD_FLEXGRID_COLOR_SELECTION);
            }
            colorSelectionLine.CurrentColor = new SolidColorBrush(lineSelecedColor);


            Color panelsColor;
            // The panel color key carries the active theme's name, so each theme keeps its own
            // panel color. Without a stored value, the color comes from the application resource
            // FlexGridPanelsColor of the currently loaded theme.
            if (int.TryParse(Facade.Instance.GetUserSettings("ColorFlexGridPanels_" + this.mainWindow.actualTheme.ToString()), out int colorPanelsColor))
            {
                var tempcolorPanelsColor = System.Drawing.Color.FromArgb(colorPanelsColor);
                panelsColor = Color.FromArgb(tempcolorPanelsColor.A, tempcolorPanelsColor.R,
                    tempcolorPanelsColor.G, tempcolorPanelsColor.B);
            }
            else
            {
                // The resource is cast straight to Color, so that key must hold a Color value and
                // not a brush.
                panelsColor = (Color)Application.Current.Resources["FlexGridPanelsColor"];
            }
            colorFlexGridPanels.CurrentColor = new SolidColorBrush(panelsColor);


            bool ShowMitarbeiterInformationenPanel;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.ShowMitarbeiterInformationenPanel), out ShowMitarbeiterInformationenPanel))
            {
                chkMitarbeiterInformationenenPanel.IsChecked = ShowMitarbeiterInformationenPanel;
            }
            else
            {
                chkMitarbeiterInformationenenPanel.IsChecked = DefaultValues.UM4_ShowMitarbeiterInformationenenPanel;
            }

            // The sync switch and the interval fall back to Suite defaults. The interval field is
            // enabled only while the switch is on, the same rule SbtnEntrySunc_ValueChanged
            // applies on later toggles.
            bool isEntrySuncActivated;
            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.IsEntrySuncActivated), out isEntrySuncActivated))
            {
                sbtnEntrySunc.Value = isEntrySuncActivated;
            }
            else
            {
                sbtnEntrySunc.Value = DefaultValues.Suite_IsEntrySuncActivated;
            }

            int synchronizingEntriesInterval;
            if (int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.SynchronizingEntriesInterval), out synchronizingEntriesInterval))
            {
                numSynchronizingEntriesInterval.Value = synchronizingEntriesInterval;
            }
            else
            {
                numSynchronizingEntriesInterval.Value = DefaultValues.Suite_SynchronizingEntriesInterval;
            }

            if (sbtnEntrySunc.Value)
            {
                numSynchronizingEntriesInterval.IsEnabled = true;
            }
            else
            {
                numSynchronizingEntriesInterval.IsEnabled = false;
            }


            int monthNumberTyp;
            // Same pattern as the calendar start. A failed parse yields 0 and selects the
            // calculation option, while values other than 0, 1 or 2 keep the historical option
            // pre-checked. The mapping is 1 historical, 0 calculation, 2 twelve months, matching
            // SaveSettings.
            int.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.UM4_FreedayCalRest), out monthNumberTyp);
            chkHistoricalTyp.IsChecked = true;

            switch (monthNumberTyp)
            {
                case 1:
                    chkHistoricalTyp.IsChecked = true;
                    break;

                case 0:
                    chkCalculationTyp.IsChecked = true;
                    break;

                case 2:
                    chk12Month.IsChecked = true;
                    break;
            }

            if (Boolean.TryParse(Facade.Instance.GetUserSettings(UserSettingsEnum.QuickEntryDialogOpening), out bool quickEntryDialogOpening))
            {
                chkQuickEntryDialogOpening.IsChecked = quickEntryDialogOpening;
            }
            else
            {
                chkQuickEntryDialogOpening.IsChecked = DefaultValues.Suite_QuickNewGroupEntryDialog;
            }

            //----------------------Zeitpanel Einstellungen
            var timePanelFontSize = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.TimePanelFontSize);
            // GetUserSettings_Double returns a nullable double. An absent value uses the
            // FlexGridConstants default, the same defaults btnTimePanelDefault_Click restores.
            if (timePanelFontSize.HasValue)
            {
                numericTimePanelFontSize.Value = timePanelFontSize.Value;
            }
            else
            {
                numericTimePanelFontSize.Value = FlexGridConstants.fontSizeDefault;
            }

            var timePanelCellSize = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.TimePanelCellSize);
            if (timePanelCellSize.HasValue)
            {
                numericTimePanelCellSize.Value = timePanelCellSize.Value;
            }
            else
            {
                numericTimePanelCellSize.Value = FlexGridConstants.cellWidthNettoDefault;
            }

            var timePanelCellThickness = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.TimePanelCellThickness);
            if (timePanelCellThickness.HasValue)
            {
                numericTimePanelCellThickness.Value = timePanelCellThickness.Value;
            }
            else
            {
                numericTimePanelCellThickness.Value = FlexGridConstants.strokeThicknessDefault;
            }

            var timePanelLeftHeaderWidth = Facade.Instance.GetUserSettings_Double(UserSettingsEnum.TimePanelLeftHeaderWidth);
            if (timePanelLeftHeaderWidth.HasValue)
            {
                numericTimePanelLeftHeaderWidth.Value = timePanelLeftHeaderWidth.Value;
            }
            else
            {
                numericTimePanelLeftHeaderWidth.Value = FlexGridConstants.leftHeaderWidthDefault;
            }
        }

        /// <summary>
        /// Writes only the settings whose flags are set, then reloads the roster grid once. It
        /// collects ExterneChangedVariant actions in flexgridChanged along the way: header-only or
        /// panel-only settings add their specific variant, while settings that set
        /// needRefreshFlexGridCache end up adding All. The panel color is stored before the theme
        /// block updates mainWindow.actualTheme, and mainWindow.SaveSettings runs after both the
        /// language and theme blocks.
        /// </summary>
        private void SaveSettings()
        {
            // When no handler has marked a change, nothing is stored and no grid reload happens.
            if (!isSomethingChanged)
            {
                return;
            }
            // Reload actions collected by the blocks below. AddNewAction returns the list, and the
            // result is reassigned to flexgridChanged each time.
            var flexgridChanged = new List<ExterneChangedVariant>();
            if (IsSubstitutionsChanged)
            {
                // chkSubstitutions.IsChecked is a bool?, so ToString stores "True" or "False",
                // which LoadSettings parses back with Boolean.TryParse.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.Substitutions.ToString(), chkSubstitutions.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsRejectedEntriesChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.RejectedEntries.ToString(), chkRejectedEntries.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }
            if (IsCanceledEntriesChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.CanceledEntries.ToString(), chkCanceledEntries.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsShowProjectsChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowProjects.ToString(), chkShowProjects.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsEntryEscapeDateChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowEntryEscapeDate.ToString(), chkEntryEscapeDate.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }


            if (IsShowPersonalNumberChanged)
            {
                // The personnel number only changes the left header, so the header variant is
                // queued and no cache refresh is requested.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowPersonalNumber.ToString(), chkShowPersonalNumber.IsChecked.ToString());
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.LeftHeader);
                // Kein FlexGrid Cache lösch nötig.

            }

            // The two counting options are written alongside the checkbox, because the dialog that
            // edits them is opened only from this checkbox's Click handler.
            if (IsPersonalStrengthChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowPersonalStaerke.ToString(), chkPersonalStrength.IsChecked.ToString());
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ManningCountApplications.ToString(), ManningCountApplications.ToString());
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ManningCountHalfDays.ToString(), ManningCountHalfDays.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsShowCommentMarkersChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowCommentMarkers.ToString(), chkShowCommentMarkers.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsShowEntryTextChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowEntryText.ToString(), chkShowEntryText.IsChecked.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsMitarbeiterSortierungChanged)
            {
                // All four sort options are written together under one flag. SetGlobalSortBy is
                // called only after all four are stored, and the grid is told the employee sort
                // changed.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_SortSurname.ToString(), chkSortSurname.IsChecked.ToString());
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_SortLastName.ToString(), chkSortName.IsChecked.ToString());
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_SortPersNr.ToString(), chkSortPersNr.IsChecked.ToString());
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_SortPosition.ToString(), chkSortPosition.IsChecked.ToString());
                Facade.Instance.SetGlobalSortBy();

                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.MitarbeiterSortierungChanged);
                needRefreshFlexGridCache = true;
            }

            if (IsCalendarStartChanged)
            {
                // Maps the checked option back to the stored number, the inverse of the switch in
                // LoadSettings. If no option is checked, the value stays 0. The flag is cleared
                // here, so a later Apply without a new click does not write it again.
                var calendarStart = 0;
                if (chkCurrentMonth.IsChecked == true)
                {
                    calendarStart = 0;
                }
                else if (chkStartOfBusinessYear.IsChecked == true)
                {
                    calendarStart = 1;
                }
                else if (chkJanuary.IsChecked == true)
                {
                    calendarStart = 2;
                }
                else if (chkJanuaryMitHeute.IsChecked == true)
                {
                    calendarStart = 3;
                }
                // Both KalendarView and All are queued, and the cache refresh is requested as
                // well.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.CalendarStart.ToString(), calendarStart.ToString());
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.KalendarView);
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.All);
                needRefreshFlexGridCache = true;
                IsCalendarStartChanged = false;
            }

            //---------------------- Farben
            Color colorWorkdaysCurrent;
            // These locals are reused by every color block. Each block converts the picker's WPF
            // color to System.Drawing.Color and stores ToArgb as decimal text, the format
            // LoadSettings reads with int.TryParse.
            System.Drawing.Color colorWorkdaysCurrentDrawingColor;
            Int32 colorWorkdaysARGB;
            if (IsColorWorkdaysChanged)
            {
                colorWorkdaysCurrent = colorWorkdays.CurrentColor.Color;
                colorWorkdaysCurrentDrawingColor = System.Drawing.Color.FromArgb(colorWorkdaysCurrent.A, colorWorkdaysCurrent.R,
                    colorWorkdaysCurrent.G, colorWorkdaysCurrent.B);
                colorWorkdaysARGB = colorWorkdaysCurrentDrawingColor.ToArgb();
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_ColorWorkdays.ToString(), colorWorkdaysARGB.ToString());

                needRefreshFlexGridCache = true;
            }

            if (IsColorFreeDaysChanged)
            {
                colorWorkdaysCurrent = colorFreeDays.CurrentColor.Color;
                colorWorkdaysCurrentDrawingColor = System.Drawing.Color.FromArgb(colorWorkdaysCurrent.A, colorWorkdaysCurrent.R,
                colorWorkdaysCurrent.G, colorWorkdaysCurrent.B);
                colorWorkdaysARGB = colorWorkdaysCurrentDrawingColor.ToArgb();
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_ColorFreedays.ToString(), colorWorkdaysARGB.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsColorLineColorChanged)
            {
                colorWorkdaysCurrent = colorLineColor.CurrentColor.Color;
                colorWorkdaysCurrentDrawingColor = System.Drawing.Color.FromArgb(colorWorkdaysCurrent.A, colorWorkdaysCurrent.R,
                colorWorkdaysCurrent.G, colorWorkdaysCurrent.B);
                colorWorkdaysARGB = colorWorkdaysCurrentDrawingColor.ToArgb();
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_ColorLineColor.ToString(), colorWorkdaysARGB.ToString());
                needRefreshFlexGridCache = true;
            }

            if (IsColorSelectionLineChanged)
            {
                colorWorkdaysCurrent = colorSelectionLine.CurrentColor.Color;
                colorWorkdaysCurrentDrawingColor = System.Drawing.Color.FromArgb(colorWorkdaysCurrent.A, colorWorkdaysCurrent.R,
                colorWorkdaysCurrent.G, colorWorkdaysCurrent.B);
                colorWorkdaysARGB = colorWorkdaysCurrentDrawingColor.ToArgb();
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_ColorSelecedLineColor.ToString(), colorWorkdaysARGB.ToString());
                needRefreshFlexGridCache = true;
            }

            // Stored under the key for mainWindow.actualTheme as it stands before the theme block
            // below updates it. This block requests no cache refresh itself. The panel-color
            // handlers also set IsThemeChanged, which queues the Corner, TopHeader and EnryPanel
            // redraws.
            if (IsColorFlexGridPanelsChanged)
            {
                colorWorkdaysCurrent = colorFlexGridPanels.CurrentColor.Color;
                colorWorkdaysCurrentDrawingColor = System.Drawing.Color.FromArgb(colorWorkdaysCurrent.A, colorWorkdaysCurrent.R,
                colorWorkdaysCurrent.G, colorWorkdaysCurrent.B);
                colorWorkdaysARGB = colorWorkdaysCurrentDrawingColor.ToArgb();
                Facade.Instance.SetUserSettings(LoggeUserId, "ColorFlexGridPanels_" + this.mainWindow.actualTheme.ToString(), colorWorkdaysARGB.ToString());
            }


            // Like the personnel number, the full path only affects the left header, so no cache
            // refresh is requested.
            if (IsFullPathChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_FullPath.ToString(), chkFullPath.IsChecked.ToString());
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.LeftHeader);
                // Kein FlexGrid Cache lösch nötig.
            }

            if (IsMitarbeiterInformationenenPanelChanged)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ShowMitarbeiterInformationenPanel.ToString(), chkMitarbeiterInformationenenPanel.IsChecked.ToString());
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.MitarbeiterInformationenenPanel);
                // Kein FlexGrid Cache lösch nötig.
            }

            if (IsLanguageChanged)
            {
                // The language data comes as a LanguageTag in the Tag of the selected
                // ComboBoxItem. The language is applied only if the file at its sPath exists.
                LanguageTag setLanguageTag = (LanguageTag)((ComboBoxItem)comboSprachen.SelectedItem).Tag;
                //Überprüfen ob die zu ladenden Angaben korrekt sind
                if (File.Exists(setLanguageTag.sPath))
                {
                    mainWindow.SelectLanguage(setLanguageTag);
                }
                //eingestellten LCID aktualisieren

                if (comboSprachen.SelectedItem != null)
                {
                    // The LCID and the selected index are copied to the main window even when the
                    // file check above did not pass.
                    int comboLCID = ((LanguageTag)((ComboBoxItem)comboSprachen.SelectedItem).Tag).LCID;
                    mainWindow.LCID = comboLCID;
                    mainWindow.selektierteSprache = comboSprachen.SelectedIndex;
                }

                //ist noch kein LCID gesetzt, aus der Anwendung holen
                if (mainWindow.LCID == 0)
                {
                    // LCID fallback chain: the selected language first, then the current thread
                    // culture, then GlobalConstants.DEFAULT_LANGUAGE_LCDI. Each later step is used
                    // only while the earlier ones left 0.
                    mainWindow.LCID = Thread.CurrentThread.CurrentCulture.LCID;
                }

                //ist immer noch keine ID vergeben, DEFAULT_LANGUAGE_LCDI nehmen
                if (mainWindow.LCID == 0)
                {
                    mainWindow.LCID = GlobalConstants.DEFAULT_LANGUAGE_LCDI;
                }
            }

            if (isBearbeitenSpracheChanged)
            {
                // The switch value is also kept as an integer in UserSettings.bearbeitenSprache,
                // separate from the copy in the main window set at the end of this block.
                UserSettings.bearbeitenSprache = chkBearbeitenSprache.Value.ToIntOrDefault();

                Visibility isLanguageEditModePara = Visibility.Hidden;

                // Every open window is checked by reflection for an IsLanguageEditMode property.
                // That property receives Visible when the switch is on and Collapsed otherwise.
                // Each window has its own try block, so a failing setter is logged and the loop
                // moves on to the next window.
                foreach (Window win in Application.Current.Windows)
                {
                    try
                    {
                        if (chkBearbeitenSprache.Value == true)
                        {
                            isLanguageEditModePara = Visibility.Visible;
                        }
                        else
                        {
                            isLanguageEditModePara = Visibility.Collapsed;
                        }

                        PropertyInfo prop = win.GetType().GetProperty("IsLanguageEditMode");
                        if (prop != null)
                        {
                            prop.SetValue(win, isLanguageEditModePara, null);
                        }

                    }
                    catch (Exception e)
                    {
                        AppLogManager.Error(e);
                    }
                }
                // The main window keeps the switch value as well, in bearbeitenSprache.
                mainWindow.bearbeitenSprache = chkBearbeitenSprache.Value;
            }

            if (IsThemeChanged)
            {
                // The chosen theme is set on the main window first, because the stored value,
                // ThemeManager and later panel-color keys all read mainWindow.actualTheme. The
                // theme is stored as the enum's integer value.
                mainWindow.actualTheme = ((Theme)comboTheme.SelectedItem).theme;
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.ThemesEnum.ToString(), ((int)mainWindow.actualTheme).ToString());

                ThemeManager.GetTheme(mainWindow.actualTheme);
                VariousServices.ResetTheme();
                // Theme-dependent grid parts (corner, top header, entry panel) are queued for
                // redraw. No cache refresh is requested here.
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.Corner);
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.TopHeader);
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.EnryPanel);

                // Controls outside the grid are updated directly after a theme switch. The two
                // department tree selections get ChangeValue, and the four assignment-tab borders
                // get a new white brush.
                mainWindow.masterTabUM.abteilungenTreeControl.janain_AuswahlEinzeln.ChangeValue();
                mainWindow.tabAbteilungenRessourcen.abteilungenTreeControl.janain_AuswahlEinzeln.ChangeValue();

                mainWindow.tabUcSettingsZuweisung.borderKunde.Background = new SolidColorBrush(Colors.White);
                mainWindow.tabUcSettingsZuweisung.borderProjekt.Background = new SolidColorBrush(Colors.White);
                mainWindow.tabUcSettingsZuweisung.borderMitarbeiter.Background = new SolidColorBrush(Colors.White);
                mainWindow.tabUcSettingsZuweisung.borderTyp.Background = new SolidColorBrush(Colors.White);


                // Cleared here, so an Apply without another theme or panel-color change skips this
                // block.
                IsThemeChanged = false;
            }


            if (IsLanguageChanged)
            {
                // Runs after the language block has updated LCID and selektierteSprache, so the
                // main window's own save sees the new values.
                mainWindow.SaveSettings();
            }



            if (IsSynchronizeEntriesChanged)
            {
                // The switch's bool Value is stored as "True" or "False", matching
                // Boolean.TryParse in LoadSettings.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.IsEntrySuncActivated.ToString(), sbtnEntrySunc.Value.ToString());
            }

            if (IsSynchronizingEntriesIntervalChanged)
            {
                // The interval is stored in the default string form of the numeric control's value
                // and read back with int.TryParse. Text that does not parse as an integer falls
                // back to the Suite default on the next load.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.SynchronizingEntriesInterval.ToString(), numSynchronizingEntriesInterval.Value.ToString());
            }


            if (IsMonathsNumberTypChanged)
            {
                var monthNumberTyp = 0;
                if (chkHistoricalTyp.IsChecked == true)
                {
                    monthNumberTyp = 1;
                }
                else if (chkCalculationTyp.IsChecked == true)
                {
                    monthNumberTyp = 0;
                }
                else if (chk12Month.IsChecked == true)
                {
                    monthNumberTyp = 2;
                }

                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.UM4_FreedayCalRest.ToString(), monthNumberTyp.ToString());

                // Queues the same KalendarView and All actions as the calendar start, but without
                // requesting a cache refresh.
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.KalendarView);
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.All);
                IsMonathsNumberTypChanged = false;
            }

            // The timer handler is reinstalled and the timer started after both sync settings have
            // been stored, whichever of the two changed.
            if (IsSynchronizeEntriesChanged || IsSynchronizingEntriesIntervalChanged)
            {
                mainWindow.SetEntriesSyncTimerHabdler();
                mainWindow.entriesSyncTimer.Start();
            }

            if (IsQuickEntryDialogOpening)
            {
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.QuickEntryDialogOpening.ToString(), chkQuickEntryDialogOpening.IsChecked.ToString());
            }

            if (IsTimePanelSettingsChanged)
            {
                // Each time-panel value is cast to int before storing, dropping any fraction; for
                // example, 12.7 is stored as "12". LoadSettings reads it back as a double.
                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.TimePanelFontSize.ToString(), ((int)numericTimePanelFontSize.Value.Value).ToString());

                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.TimePanelCellSize.ToString(), ((int)numericTimePanelCellSize.Value.Value).ToString());

                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.TimePanelCellThickness.ToString(), ((int)numericTimePanelCellThickness.Value.Value).ToString());

                Facade.Instance.SetUserSettings(LoggeUserId, UserSettingsEnum.TimePanelLeftHeaderWidth.ToString(), ((int)numericTimePanelLeftHeaderWidth.Value.Value).ToString()); ;

                needRefreshFlexGridCache = true;
            }

            //Wenn eine Einstellung geändert wurde, die eine Refresh auf einen Dienstplan benötigt, dann wird die Anweisung über "flexgridChanged" auf "ALL" gesetzt.
            if (needRefreshFlexGridCache)
            {

                // Anything that invalidates cached roster content escalates the reload to All, on
                // top of any specific variants already queued.
                flexgridChanged = FlexGridUtil.AddNewAction(flexgridChanged, ExterneChangedVariant.All);


            }

            // The reload is issued whenever some change was flagged, even if no block queued an
            // action, as when only the sync settings changed.
            GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.LocalPropertyChanged, flexgridChanged);

        }


        #endregion

        /// <summary>
        /// Builds one Theme per ThemesEnum value, labelled with the localized text for "ThemeName"
        /// plus the enum name. It then binds the themes to comboTheme and selects the main window's
        /// current theme.
        /// </summary>
        public void LoadThemes()
        {
            themes = new List<Theme>();
            themes.Clear();

            foreach (ThemesEnum t in Enum.GetValues(typeof(ThemesEnum)))
            {
                Theme theme = new Theme(
                    SuiteI18N.Res("ThemeName" + t.ToString()), t);
                themes.Add(theme);
            }

            comboTheme.ItemsSource = themes;
            SelectActiveTheme();
        }

        /// <summary>
        /// Selects the entry matching mainWindow.actualTheme with the SelectionChanged handler
        /// detached, so the selection from code does not mark the theme as changed. If no entry
        /// matches, the selection is left as it is.
        /// </summary>
        private void SelectActiveTheme()
        {
            foreach (Theme t in themes)
            {
                if (t.theme == mainWindow.actualTheme)
                {
                    comboTheme.SelectionChanged -= comboTheme_SelectionChanged;
                    comboTheme.SelectedItem = t;
                    comboTheme.SelectionChanged += comboTheme_SelectionChanged;
                    break;

                }
            }
        }

        /// <summary>
        /// Binds the language list and the current selection from the main window, and shows the
        /// edit-mode text with the visibility the main window holds. Any change flag raised while
        /// SelectedIndex is set here is cleared by ResetTags in Window_Loaded.
        /// </summary>
        public void LoadSprachenUndAbtAuswah()
        {

            comboSprachen.ItemsSource = mainWindow.clientSprachen;
            comboSprachen.SelectedIndex = mainWindow.selektierteSprache;

            txtEditiermodusSprachen.Visibility = mainWindow.editiermodusVisibility;

        }

        #region Events

        /// <summary>
        /// Loads in a fixed order. Settings, languages and themes come first. ResetTags then clears
        /// any flags raised while controls were filled. LoadAvailableModule runs last, and its
        /// change sets no flag. Any exception is logged, and the window stays open with whatever
        /// was loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadSettings();
                LoadSprachenUndAbtAuswah();
                LoadThemes();
                ResetTags();
                LoadAvailableModule();

                WpfScreen.SettingToSmallScreen(this);

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        /// <summary>
        /// With pending changes, asks Yes/No/Cancel. Yes saves and closes, No closes without
        /// saving, and Cancel keeps the window open. Without pending changes the window closes
        /// without asking. btnSpeichern_Click clears isSomethingChanged before Close, so this
        /// prompt does not appear after an explicit save.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (isSomethingChanged)
                {
                    MessageBoxResult result = MessageBox.Show(
                        SuiteI18N.Res("MsgAenderungenSpeichern"), SuiteI18N.Res("UMTitleSuite"), 
                        MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Yes)
                    {
                        // wenn Änderungen übernommen werden sollen 
                        SaveSettings();
                        e.Cancel = false;
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        // wenn Änderungen verworfen werden sollen
                        e.Cancel = false;

                    }
                    else if (result == MessageBoxResult.Cancel)
                    {
                        // wenn der Vorgang abgebrochen werden soll
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Applies without closing, then calls ResetTags so the next Apply writes only later edits
        /// among the flags ResetTags clears.
        /// </summary>
        private void btnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSettings();
                ResetTags();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Saves, then clears the master flag before closing; otherwise Window_Closing would ask
        /// again about changes just written. If SaveSettings throws, the exception is logged and
        /// the window stays open.
        /// </summary>
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSettings();
                isSomethingChanged = false;
                this.Close();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }

        }

        //Dienstplan Vorgaben
        private void chkPersonalStrength_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Checking the option opens WndPersonalStaerkeOptionen modally with the current
                // counting options and takes back whatever values it holds when it closes.
                // Unchecking skips the dialog. Either way the change is flagged, so the checkbox
                // and both counting options are saved together.
                if (chkPersonalStrength.IsChecked == true)
                {
                    WndPersonalStaerkeOptionen wndCalc = new WndPersonalStaerkeOptionen();
                    wndCalc.AppliedEntries = ManningCountApplications;
                    wndCalc.HalfDayEntries = ManningCountHalfDays;
                    wndCalc.Owner = Window.GetWindow(this);
                    wndCalc.ShowDialog();
                    ManningCountApplications = wndCalc.AppliedEntries;
                    ManningCountHalfDays = wndCalc.HalfDayEntries;
                }
                IsPersonalStrengthChanged = true;
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        
        /// <summary>
        /// This handler and the other simple option handlers below only mark their setting and the
        /// master flag; the actual write happens in SaveSettings.
        /// </summary>
        private void chkSubstitutions_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                IsSubstitutionsChanged = true;
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkRejectedEntries_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsRejectedEntriesChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkShowProjects_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsShowProjectsChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkEntryEscapeDate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsEntryEscapeDateChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void chkShowEntryText_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsShowEntryTextChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkShowPersonalNumber_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsShowPersonalNumberChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkShowCommentMarkers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsShowCommentMarkersChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        //Mitarbeiter Sortieren
        private void optSortEmployees_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shared by all sort options. One flag covers them because SaveSettings writes the
                // four together.
                isSomethingChanged = true;
                IsMitarbeiterSortierungChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void optCalendarStart_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                // Shared by the calendar start options. SaveSettings reads which one is checked
                // and stores its number.
                IsCalendarStartChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorWorkdays_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsColorWorkdaysChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorFreeDays_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsColorFreeDaysChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorLineColor_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsColorLineColorChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorSelectionLine_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsColorSelectionLineChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void colorFlexGridPanels_ColorChanged(object sender, EventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsColorFlexGridPanelsChanged = true;
                // Also marks the theme as changed, so the theme block in SaveSettings runs too,
                // with its ThemeManager call and its header and entry-panel redraws.
                IsThemeChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkFullPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsFullPathChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void comboSprachen_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // If this is raised while the combo is filled during loading, ResetTags in
                // Window_Loaded clears the flag again.
                IsLanguageChanged = true;
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkBearbeitenSprache_ValueChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                isBearbeitenSpracheChanged = true;
                isSomethingChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void btnSynchronize_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Triggers an immediate entry-panel reload without saving anything. ResetTags
                // afterwards clears the flags it covers, so pending edits of those settings are no
                // longer written by a later save. Flags it does not touch stay set.
                var flexgridChanged = new List<ExterneChangedVariant>();
                flexgridChanged.Add(ExterneChangedVariant.EnryPanel);
                GridReloadDispatcher.ReloadFlexGridControl(mainWindow.masterTabUM, ReloadTyp.LocalPropertyChanged, flexgridChanged);
                ResetTags();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkMitarbeiterInformationenenPanel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsMitarbeiterInformationenenPanelChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void comboTheme_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsThemeChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void BtnPanelsColorReset_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                // Looks up the panel color defined for the active theme. A blank result leaves
                // everything unchanged, and a color string ColorConverter cannot read throws and
                // is logged. The change flags are set explicitly after the picker is updated from
                // code.
                var skinColor = Facade.Instance.GetThemeColor((int)mainWindow.actualTheme, ThemeKeyEnum.FlexGridPanelsColor.ToString());

                if (!String.IsNullOrWhiteSpace(skinColor))
                {
                    var flexbackcolor = (Color)ColorConverter.ConvertFromString(skinColor);
                    colorFlexGridPanels.CurrentColor = new SolidColorBrush(flexbackcolor);
                    isSomethingChanged = true;
                    IsColorFlexGridPanelsChanged = true;
                    IsThemeChanged = true;

                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ColorFlexGridPanels_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // The reset button hides again only when the pointer has left both the picker and
                // the button. Each MouseLeave handler checks the other control, so moving between
                // them keeps the button visible.
                btnPanelsColorReset.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void ColorFlexGridPanels_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (!btnPanelsColorReset.IsMouseOver) btnPanelsColorReset.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void BtnPanelsColorReset_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (!colorFlexGridPanels.IsMouseOver) btnPanelsColorReset.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        private void SbtnEntrySunc_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsSynchronizeEntriesChanged = true;
                // Keeps the interval field usable only while synchronization is on, mirroring the
                // rule in LoadSettings.
                if (sbtnEntrySunc.Value)
                {
                    numSynchronizingEntriesInterval.IsEnabled = true;
                }
                else
                {
                    numSynchronizingEntriesInterval.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void NumSynchronizingEntriesInterval_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsSynchronizingEntriesIntervalChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void optMonathsNumberTyp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsMonathsNumberTypChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkCanceledEntries_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsCanceledEntriesChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private void chkQuickEntryDialogOpening_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                isSomethingChanged = true;
                IsQuickEntryDialogOpening = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void numericTimePanelFontSize_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            // All four time-panel fields share IsTimePanelSettingsChanged, so changing one makes
            // SaveSettings write all four. These handlers have no try block because they only
            // assign flags.
            IsTimePanelSettingsChanged = true;
            isSomethingChanged = true;
        }
        private void numericTimePanelCellSize_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            IsTimePanelSettingsChanged = true;
            isSomethingChanged = true;
        }
        private void numericTimePanelCellThickness_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            IsTimePanelSettingsChanged = true;
            isSomethingChanged = true;
        }
        private void numericDialogFontSize_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            IsDialogSettingsChanged = true;
            isSomethingChanged = true;
        }

        private void numericTimePanelLeftHeaderWidth_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            IsTimePanelSettingsChanged = true;
            isSomethingChanged = true;
        }

        private void btnTimePanelDefault_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Restores the four time-panel defaults in the controls only. The values are
                // stored when SaveSettings runs with IsTimePanelSettingsChanged set.
                numericTimePanelFontSize.Value = FlexGridConstants.fontSizeDefault;
                numericTimePanelCellSize.Value = FlexGridConstants.cellWidthNettoDefault;
                numericTimePanelCellThickness.Value = FlexGridConstants.strokeThicknessDefault;
                numericTimePanelLeftHeaderWidth.Value = FlexGridConstants.leftHeaderWidthDefault;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }


        #endregion
    }
}
