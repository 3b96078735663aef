/*
 * Shows a scrollable shift overview for a period of whole months, either per organisational group
 * or per department and employee. CalcZeitraum fills the shared Monate, Kalenderwochen and Tage
 * collections from Zieldatum and the month count. The time-scale grids, the group grids, the
 * DataGrid columns, FuelleAbteilungen and the Excel export all place a day by its index in Tage,
 * at ZELLENBREITE pixels per day, so their columns line up. The navigation, refresh and filter
 * handlers change the look-back months or the settings, then call BerichtsOptionDialogAnzeigen,
 * which rebuilds the whole view for the selected mode.
 */
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs.Tools;
using QuavaTor.Schichten;
using QuavaTor.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Color = System.Drawing.Color;
using MediaColor = System.Windows.Media.Color;


namespace QuavaTor.Schichten
{
    /// <summary>
    /// Interaktionslogik für WndSchichtenUebersicht.xaml
    /// </summary>
    public partial class WndSchichtenUebersicht : Window, IEvrolorWindow
    {
        #region Konstanten
        /// <summary>
        /// Breite in Pixel einer Tages und Monats Zelle.
        /// </summary>
        private const int ZELLENBREITE = 16;

        /// <summary>
        /// Zeilenhöhe in der Zeitskala, Gruppen und Schichten
        /// </summary>
        private const int ZELLENHOEHE = 18;

        /// <summary>
        /// Wert für die Monate den die Uebersicht bei Anzeigestart lädt.
        /// </summary>
        private const int LADEZEITRAUM_GES_MONATE_INITIAL = 3;

        /// <summary>
        /// Wert für die Rückblicksmonate den die Uebersicht bei Anzeigestart lädt.
        /// </summary>
        private const int LADEZEITRAUM_RUECKBLICK_MONATE_INITIAL = 1;

        /// <summary>
        /// Anzeigeart der Schichtübersicht, mit Gruppen oder Abteilungen und Mitabeiter
        /// </summary>
        private const SchichtuebersichtArt SCHICHTUEBRSICHT_ART_INITIAL
            = SchichtuebersichtArt.AbteilungenMitarbeiter;
        #endregion

        #region Member
        /// <summary>
        /// Wird true wenn einer Änderung an einem Mitarbeiter gemacht wurde.
        /// </summary>
        public bool IsSomethingChanged { get; private set; }

        /// <summary>
        /// Datum welches den Ladezeitraum von der Uebersicht darstellt, 
        /// für den führend die Anzahl an Monaten gilt. Zeitpunkt wird ohne Zeitanteil
        /// gesetzt, also auch Stunde, Minute, Sekunde.
        /// </summary>
        public DateTime LadezeitraumVon { get; set; }

        /// <summary>
        /// Datum welches den Ladezeitraum von der Uebersicht darstellt, 
        /// für den führend die Anzahl an Monaten gilt. Zeitpunkt wird ohne Zeitanteil
        /// gesetzt, also auch Stunde, Minute, Sekunde.
        /// </summary>
        public DateTime LadezeitraumBis { get; set; }

        /// <summary>
        /// Monatsjahres Datum worum herum der Ladezeitraum von der Übersicht ist.
        /// </summary>
        public DateTime Zieldatum { get; set; } = DateTime.Now;

        /// <summary>
        /// Anzahl der Monate die die Übersicht geladen hat bzw. laden wird.
        /// </summary>
        private int ladezeitraumGesamtMonate = LADEZEITRAUM_GES_MONATE_INITIAL;

        /// <summary>
        /// Anzahl der Rückblicksmonate ab jetzt
        /// </summary>
        private int ladezeitraumRueckblickMonate
            = LADEZEITRAUM_RUECKBLICK_MONATE_INITIAL;

        /// <summary>
        /// Liste der Monate im aktualen geladen Zeitraum als Monatsanfang.
        /// </summary>
        public ObservableCollection<DateTime> Monate { get; set; }
            = new ObservableCollection<DateTime>();

        /// <summary>
        /// Liste der Kalenderwochen des aktualen geladen Zeitraum als Datum vom KW Montag.
        /// </summary>
        public ObservableCollection<DateTime> Kalenderwochen { get; set; }
            = new ObservableCollection<DateTime>();

        /// <summary>
        /// Liste der Tage im aktualen geladen Zeitraum als Tagesdatum.
        /// </summary>
        public ObservableCollection<DateTime> Tage { get; set; }
            = new ObservableCollection<DateTime>();

        /// <summary>
        /// Spalten von den DataGrid für die Abteilung / Mitarbeiter
        /// </summary>
        public ObservableCollection<DataGridColumn> SpaltenAbteilungenMitarbeiter { get; private set; }
            = new ObservableCollection<DataGridColumn>();

        /// <summary>
        /// Zeilen für die AbteilungenMitarbeiter
        /// </summary>
        public ObservableCollection<AbtMitarbeiter> AbtMitarbeiter { get; set; }
            = new ObservableCollection<AbtMitarbeiter>();

        /// <summary>
        /// Schichten Spalten von den DataGrid <see cref="grdSchichtenDataGrid"/>
        /// </summary>
        public ObservableCollection<DataGridColumn> SpaltenSchichten { get; private set; }
            = new ObservableCollection<DataGridColumn>();

        /// <summary>
        /// Zeilen für die Zeitskala
        /// </summary>
        public ObservableCollection<UebersichtZeile> Zeilen { get; set; }
            = new ObservableCollection<UebersichtZeile>();


        /// <summary>
        /// Die ausgewählten Abteilungen zum anzeigen - wenn null dann alle,
        /// nur bei Art <see cref="SchichtuebersichtArt.AbteilungenMitarbeiter"/>
        /// </summary>
        private List<Abteilung> selectetUnitsId { get; set; }

        /// <summary>
        /// Sichtbarkeit der Sprachbearbeitungs-Buttons. Gelesen wird der Wert des
        /// Hauptfensters, gesetzt wird er auf alle Sprachbearbeitungs-Buttons des Fensters.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            // Reading always returns the main window's value. The setter does not store the value:
            // it only pushes it to every ButtonLanguageEdit found among this window's logical
            // children.
            get => mainWindow.IsLanguageEditMode;
            set
            {
                foreach (var editLanguageElement in GUIServices
                    .GetLogicalChildCollection<ButtonLanguageEdit>(this))
                {
                    editLanguageElement.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Aktuelle ausgewählte Art der Scheichtübersicht.
        /// </summary>
        private SchichtuebersichtArt schichtuebersichtArt = SCHICHTUEBRSICHT_ART_INITIAL;

        /// <summary>
        /// Hauptfenster
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Die Cursorobjekt
        /// </summary>
        private System.Windows.Input.Cursor _previousCursor;

        /// <summary>
        /// Zwischenspeicher
        /// </summary>
        private int dtiRueckblikMonateOldYear;

        /// <summary>
        /// Zwischenspeicher
        /// </summary>
        private int vorherigeAnzahlZellen;

        /// <summary>
        ///Zwischenspeicher
        /// </summary>
        private int colsDataGrid;

        /// <summary>
        ///Zwischenspeicher
        /// </summary>
        private int rowsDataGrid;

        /// <summary>
        /// Wahr, wenn im linken Kopf ein Mitarbeiter (keine Abteilung) ausgewählt ist.
        /// </summary>
        private bool isSelectedMitarbeiterLeftHeader;
        #endregion

        #region Konstruktoren
        /// <summary>
        /// CTOR
        /// </summary>
        public WndSchichtenUebersicht()
        {
            InitializeComponent();

            mainWindow = Application.Current.MainWindow as MainWindow;
            // Passing the main window's value through the setter makes the language edit buttons
            // match it from the start. The as-cast above gives null when the application's main
            // window is not a MainWindow, and then this line throws.
            IsLanguageEditMode = mainWindow.IsLanguageEditMode;
        }
        #endregion

        #region Private Methoden
        /// <summary>
        /// Gui-Texe 
        /// </summary>
        private void Localize()
        {
            Title = SuiteI18N.Res("DialogSchichtenuebersichtTitle");
        }

        /// <summary>
        /// Filter initial einstellen.
        /// </summary>
        private void FilterEinstellen()
        {
            // The date picker uses the current UI culture, so its month and day names match the
            // rest of the interface.
            dpFilterMonat.Language =
                System.Windows.Markup.XmlLanguage
                .GetLanguage(System.Globalization
                .CultureInfo.CurrentUICulture.IetfLanguageTag);

            // When the calendar opens it is switched to year view, and closing removes that hook
            // again. Together with dpFilterMonat_DisplayModeChanged this turns the picker into a
            // month picker.
            dpFilterMonat.CalendarOpened += new RoutedEventHandler(this.dpFilterMonat_CalendarOpened);
            dpFilterMonat.CalendarClosed += new RoutedEventHandler(this.dpFilterMonat_CalendarClosed);
            // This first date set is the one dpFilterMonat_SelectedDateChanged skips, because
            // dtiRueckblikMonateOldYear is still 0 at that point.
            dpFilterMonat.SelectedDate = Zieldatum;
            dpFilterMonat.DataContext = null;
            // The calendar can only show dates from five years before to five years after the
            // moment the window is set up.
            dpFilterMonat.DisplayDateStart = DateTime.Now.AddYears(-5);
            dpFilterMonat.DisplayDateEnd = DateTime.Now.AddYears(5);

            // Shows the current month count. User changes come back through
            // numericGesamtMonate_ValueChanged and take effect on the next rebuild.
            numericGesamtMonate.Value = ladezeitraumGesamtMonate;
        }


        private void FilterAktualisieren()
        {
        }

        /// <summary>
        /// Den Cursor auf "Beschäftigt" stellen um anzuzeigen, dass eine Arbeit geschieht.
        /// </summary>
        public void WaitCursor()
        {
            // Only one earlier cursor is kept. Call this once and then ResetCursor: a second call
            // in between would save the wait cursor itself as the one to restore.
            this._previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        /// <summary>
        /// Den Cursor zurücksetzen.
        /// </summary>
        public void ResetCursor()
        {
            Mouse.OverrideCursor = this._previousCursor;
        }

        /// <summary>
        /// Überprüft ob an diem entsprechendem Tag eine Schicht gelegt ist.
        /// </summary>
        /// <param name="schicht">Schicht</param>
        /// <param name="tag">Der zu überprüfende Tag</param>
        /// <returns>Wahr wenn eine entsprechende Schicht </returns>
        private bool IstSchichtAmTagGueltig(Evrolor.Common.Core.Schicht schicht, DateTime tag)
        {
            // The facade first decides whether the shift applies on that date at all. Only then is
            // the working time for that weekday checked, so a date the facade rejects gives false
            // even when the weekday's AZ entry is valid.
            var schichtgueltig = Facade.Instance.IstSchichtGueltigAmTag(schicht, tag);
            bool returnvalue = false;
            if (schichtgueltig)
            {
                if (tag.DayOfWeek == DayOfWeek.Monday && schicht.AZMontag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Tuesday && schicht.AZDienstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Wednesday && schicht.AZMittwoch.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Thursday && schicht.AZDonnerstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Friday && schicht.AZFreitag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Saturday && schicht.AZSamstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Sunday
                    && schicht.AZSonntag.IstGueltig()
                    && !schicht.VorrangSonntag)
                {
                    // On Sundays this method also requires VorrangSonntag to be false.
                    // TagMitSchichten makes the same weekday checks without that extra condition.
                    returnvalue = true;
                }
            }

            return returnvalue;
        }

        /// <summary>
        /// Baut die Zeitskala für den Ladezeitraum auf.
        /// </summary>
        private void BuildZeitskala()
        {
            //Der WaitCursor wird über IDisposable zurückgesetzt,
            //sobald der Block verlassen wird
            using (new WaitCursor())
            {
                // The period starts on the first day of Zieldatum's month and ends at the end of
                // the month ladezeitraumGesamtMonate - 1 months later. With 3 months and a
                // Zieldatum in month 5, it runs from the start of month 5 to the end of month 7.
                LadezeitraumVon
                    = Evrolor.Common.DateTimeUtil.GetFirstDayOfMonth(Zieldatum);
                LadezeitraumBis
                    = Evrolor.Common.DateTimeUtil.GetEndOfMonth(
                       LadezeitraumVon.AddMonths(ladezeitraumGesamtMonate - 1));

                // The order matters: CalcZeitraum must fill Monate, Kalenderwochen and Tage before
                // the three builders read them to lay out their columns.
                CalcZeitraum(LadezeitraumVon, LadezeitraumBis);
                ZeitskalaMonateBuild();
                ZeitskalaWochenBuild(LadezeitraumBis);
                ZeitskalaTageBuild();
            }
        }

        /// <summary>
        /// Ermittelt die Tage für den gegebenen Zeitraum.
        /// </summary>
        private void ZeitskalaTageBuild()
        {
            // The day scale gets one ZELLENBREITE-wide column per entry of Tage, plus one closing
            // column, in a single row. This matches the day columns of the grids below.
            var grd = grdZeitskalaTageGruppen;
            grd.ColumnDefinitions.Clear();
            grd.RowDefinitions.Clear();
            grd.Children.Clear();

            foreach (DateTime tag in Tage)
            {
                ColumnDefinition colDef = new ColumnDefinition()
                {
                    Width = new GridLength(ZELLENBREITE),
                };
                grd.ColumnDefinitions.Add(colDef);
            }
            //Abschlusszelle, so entsteht kein Resizedingens am rechten Rand
            ColumnDefinition lastColumn = new ColumnDefinition()
            {
                Width = new GridLength(ZELLENBREITE)
            };
            grd.ColumnDefinitions.Add(lastColumn);

            RowDefinition rowDef = new RowDefinition();
            grd.RowDefinitions.Add(rowDef);

            var columnCounter = 0;
            // All day cells share one context menu. MenuItemZeitskalaTage_Click finds out which
            // day was clicked from the menu's PlacementTarget.
            var cellContextMenu = new ContextMenu();
            var tageViewMenuItem = new MenuItem();
            tageViewMenuItem.Margin = new Thickness(-15, 0, 0, 0);
            tageViewMenuItem.Header = SuiteI18N.Res("DialogSchichtenuebersichtCtxMenuTagesplan");
            tageViewMenuItem.ToolTip = SuiteI18N.Res("DialogSchichtenuebersichtCtxMenuTooltipTagesplann");
            tageViewMenuItem.Icon = new Image()
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri($@"/Images/{ImageNames.ContextMenu_Tageslan.Description()}",
                    UriKind.Relative))
            };
            tageViewMenuItem.Click += MenuItemZeitskalaTage_Click;

            cellContextMenu.Items.Add(tageViewMenuItem);
            foreach (var tag in Tage)
            {
                var tbOneDay = GetStandardTextBlock();
                var bdState = GetStandardBorderForDataGrid();
                tbOneDay.Text = tag.Day.ToString() ?? "";
                // Year, month and day are compared separately, so the time of day does not matter,
                // and only today's cell is shaded Gainsboro.
                if (tag.Year == DateTime.Now.Year)
                    if (tag.Month == DateTime.Now.Month)
                        if (tag.Day == DateTime.Now.Day)
                        {
                            tbOneDay.Background = new SolidColorBrush(Colors.Gainsboro);
                            bdState.Background = new SolidColorBrush(Colors.Gainsboro);
                        }
                tbOneDay.Width = ZELLENBREITE - 2;
                bdState.Child = tbOneDay;
                // MenuItemZeitskalaTage_Click casts the PlacementTarget to Border and reads its
                // Tag as DateTime, so both the context menu and the date must stay on this Border.
                bdState.Tag = tag;
                bdState.ContextMenu = cellContextMenu;
                Grid.SetRow(bdState, 0);
                Grid.SetColumn(bdState, columnCounter);
                grd.Children.Add(bdState);
                columnCounter++;
            }
            // The closing cell goes into the extra column at index Tage.Count.
            AbschlusszelleHorizontal(grd, columnCounter);
        }

        /// <summary>
        /// Schliesst die Zeitskala rechts ab
        /// </summary>
        /// <param name="grd">Das Zielgrid</param>
        /// <param name="columnCounter">Aktueller Spaltenindex nach last</param>
        private void AbschlusszelleHorizontal(Grid grd, int columnCounter)
        {
            // The closing cell has only a left border line, which draws the right edge of the last
            // day. It has no top line and no text.
            var tb = GetStandardTextBlock();
            var bd = GetStandardBorder();
            bd.BorderThickness = new Thickness(1, 0, 0, 0);
            tb.Text = "";
            tb.Width = ZELLENBREITE - 2;
            bd.Child = tb;
            Grid.SetRow(bd, 0);
            Grid.SetColumn(bd, columnCounter);
            grd.Children.Add(bd);
        }

        /// <summary>
        /// Schliesst die Zeitskala unten ab
        /// </summary>
        /// <param name="grd"></param>
        /// <param name="row"></param>
        private void AbschlusszelleVertical(ref Grid grd, int row)
        {
            //Column für die anzeige der Daten
            RowDefinition tailColumn = new RowDefinition();
            // Adds one 18-pixel row to the grid. Its only cell, in column 0 of the given row,
            // draws a top line in the left header border colour, closing the group list at the
            // bottom.
            tailColumn.Height = new GridLength(18);
            grd.RowDefinitions.Add(tailColumn);

            //Tail
            var block = new TextBlock();
            block.Text = "";
            block.VerticalAlignment = VerticalAlignment.Stretch;
            var border = new Border();
            border.Background = new SolidColorBrush(Colors.Transparent);
            border.BorderBrush = new SolidColorBrush((MediaColor)FindResource("DataGridLeftHederdBorderBrush"));
            border.BorderThickness = new Thickness(0, 1, 0, 0);
            border.Child = block;
            Grid.SetRow(border, row);
            Grid.SetColumn(border, 0);
            grd.Children.Add(border);
        }

        /// <summary>
        /// Ein Standard aussehen einer Border.
        /// </summary>
        /// <returns></returns>
        private Border GetStandardBorder()
        {
            // Cells get a gray line only on their top and left edges, so neighbouring cells
            // together draw the grid lines. The 1-pixel left padding plus the 1-pixel left border
            // plus the 14-pixel text block add up to ZELLENBREITE, which is 16.
            return new Border()
            {
                Padding = new Thickness(1, 0, 0, 0),
                BorderThickness = new Thickness(1, 1, 0, 0),
                BorderBrush = new SolidColorBrush(Colors.Gray),
                Width = ZELLENBREITE,
            };
        }

        /// <summary>
        /// Ein Standard aussehen einer Border.
        /// </summary>
        /// <returns></returns>
        private Border GetStandardBorderForDataGrid()
        {
            // This variant has no border brush or thickness, because the DataGrid draws its own
            // cell layout around it.
            return new Border()
            {
                Padding = new Thickness(1, 0, 0, 0),
                Width = ZELLENBREITE,
            };
        }

        /// <summary>
        /// Ein Standardaussehen eines TextBloch
        /// </summary>
        /// <returns></returns>
        private TextBlock GetStandardTextBlock()
        {
            // The width is ZELLENBREITE - 2, which leaves room for the border's left line and
            // padding. Font size 11 keeps a two-digit day number or a short shift code inside 14
            // pixels.
            return new TextBlock()
            {
                Width = ZELLENBREITE - 2,
                FontSize = 11,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Stretch
            };
        }

        /// <summary>
        /// Toolip setzen für den Abteilungsfilter mit den gewählten Units
        /// bzw. wenn alle Abteil ngen gewählt werden alles
        /// </summary>
        private void SetAbteilungenFilterButtonToolTip()
        {
            // A null selection stands for all departments. Once the selection control has
            // confirmed a choice, selectetUnitsId is a list and never becomes null again.
            if (selectetUnitsId == null)
            {
                btnAbtailungFilter.ToolTip =
                    SuiteI18N.Res("DialogSchichtenuebersichtBtnAbteilungFilterAllesToolTip");
            }
            else
            {
                var toolTip = new StackPanel();
                toolTip.Orientation = Orientation.Vertical;

                foreach (Abteilung oneUnit in this.selectetUnitsId)
                {
                    var tbkAbteilung = new TextBlock();
                    tbkAbteilung.Text = oneUnit.Bezeichnung;
                    toolTip.Children.Add(tbkAbteilung);
                }
                btnAbtailungFilter.ToolTip = toolTip;
            }
        }

        /// <summary>
        /// Label für den Abteilungsfilter setzen
        /// </summary>
        private void SetAbteilungenFilterLabel()
        {
            //Wenn alle gewählt sind dann Alles bei den Abteilungen restaurieren
            if (selectetUnitsId == null)
            {
                // The same localized format string receives either the "all" text or the number of
                // selected departments.
                txtAbteilungFilter.Text =
                    string.Format(
                        SuiteI18N.Res("DialogSchichtenuebersichtLblAbteilungFilter"),
                        SuiteI18N.Res("DialogSchichtenuebersichtLblAbteilungFilterLblAlles"));
            }
            else
            {
                txtAbteilungFilter.Text =
                    string.Format(
                        SuiteI18N.Res("DialogSchichtenuebersichtLblAbteilungFilter"),
                        selectetUnitsId.Count);
            }
        }


        /// <summary>
        /// Ermittelt die Wochen für den gegebenen Zeitraum.
        /// </summary>
        /// <param name="LadezeitraumBis"></param>
        private void ZeitskalaWochenBuild(DateTime LadezeitraumBis)
        {
            // Each week column is as wide as the days of that week that lie inside the period, so
            // week borders line up with the day scale below.
            var grd = grdZeitskalaWochenGruppen;
            grd.ColumnDefinitions.Clear();
            grd.RowDefinitions.Clear();
            grd.Children.Clear();

            for (int i = 0; i < Kalenderwochen.Count; i++)
            {
                DateTime? current = null;
                if (i > 0)
                {
                    current = Kalenderwochen[i];
                }
                DateTime tag = Kalenderwochen[i];
                DateTime? next = null;
                if (i + 1 < Kalenderwochen.Count)
                {
                    next = Kalenderwochen[i + 1];
                }

                int differenceToNextKW = 0;
                if (!current.HasValue)
                {
                    // The first entry of Kalenderwochen is the period start, not necessarily the
                    // start of a week. Its width is the number of days until the next entry: a
                    // period starting two days before a new week gives 2 × 16 = 32 pixels.
                    differenceToNextKW = Convert.ToInt32((Kalenderwochen[1] - Kalenderwochen[0]).TotalDays);
                    ColumnDefinition colDef = new ColumnDefinition()
                    {
                        Width = new GridLength(differenceToNextKW * ZELLENBREITE),
                    };
                    grd.ColumnDefinitions.Add(colDef);
                }
                //Letzte Woche
                else if (!next.HasValue)
                {
                    // The last week runs from its start to LadezeitraumBis. Convert.ToInt32 rounds
                    // the day difference to the nearest whole number.
                    differenceToNextKW = Convert.ToInt32(
                        (LadezeitraumBis - Kalenderwochen[Kalenderwochen.Count - 1]).TotalDays);
                    ColumnDefinition colDef = new ColumnDefinition()
                    {
                        Width = new GridLength(differenceToNextKW * ZELLENBREITE),
                    };
                    grd.ColumnDefinitions.Add(colDef);
                }
                //Wochen der Mitte
                else
                {
                    // Weeks in the middle are always 7 days apart, so they are 7 × 16 = 112 pixels
                    // wide.
                    differenceToNextKW = Convert.ToInt32((next.Value - tag).TotalDays);
                    ColumnDefinition colDef = new ColumnDefinition()
                    {
                        Width = new GridLength(differenceToNextKW * ZELLENBREITE),
                    };
                    grd.ColumnDefinitions.Add(colDef);
                }
            }
            //Abschlusszelle sit nicht intergiert Resizedinges am Rand.
            ColumnDefinition lastColDef = new ColumnDefinition()
            {
                Width = new GridLength(ZELLENBREITE),
            };
            // One more column for the closing cell, placed at index Kalenderwochen.Count.
            grd.ColumnDefinitions.Add(lastColDef);

            RowDefinition rowDef = new RowDefinition();
            grd.RowDefinitions.Add(rowDef);

            var cellContextMenu = new ContextMenu();
            var planViewMenuItem = new MenuItem();
            planViewMenuItem.Header = SuiteI18N.Res("DialogSchichtenuebersichtCtxMenuWochenplan");
            planViewMenuItem.ToolTip = SuiteI18N.Res("DialogSchichtenuebersichtCtxMenuTooltipWochenplan");
            planViewMenuItem.Icon = new Image()
            {
                Source = new System.Windows.Media.Imaging.BitmapImage(
                    new Uri($@"/Images/{ImageNames.ContextMenu_WochenPlan.Description()}",
                    UriKind.Relative))
            };
            planViewMenuItem.Click += MenuItemZeitskalaWoche_Click;
            cellContextMenu.Items.Add(planViewMenuItem);

            var columnCounter = 0;
            for (int i = 0; i < Kalenderwochen.Count; i++)
            {
                DateTime? current = null;
                if (i > 0)
                {
                    current = Kalenderwochen[i];
                }
                DateTime tag = Kalenderwochen[i];
                DateTime? next = null;
                if (i + 1 < Kalenderwochen.Count)
                {
                    next = Kalenderwochen[i + 1];
                }


                TextBlock block = new TextBlock();
                // A week number of 53 is shown as 1.
                var kw = Evrolor.Common.DateTimeUtil.GetCalendarWeek(tag);
                if (kw == 53)
                {
                    kw = 1;
                }

                int differenceToNextKW = 0;
                if (!current.HasValue)
                {
                    differenceToNextKW = Convert.ToInt32((Kalenderwochen[1] - Kalenderwochen[0]).TotalDays);
                }
                //Letzte Woche
                else if (!next.HasValue)
                {
                    differenceToNextKW = Convert.ToInt32(
                        (LadezeitraumBis - Kalenderwochen[Kalenderwochen.Count - 1]).TotalDays);
                }
                //Wochen der Mitte
                else
                {
                    differenceToNextKW = Convert.ToInt32((next.Value - tag).TotalDays);
                }

                // Weeks of fewer than 3 days in the period are too narrow for the label, so they
                // stay empty.
                if (differenceToNextKW < 3)
                {
                    block.Text = "";
                }
                else
                {
                    block.Text = SuiteI18N.Res("DialogAuswertungMitarbeiterSpalteKW") + " " + kw.ToString();
                }

                block.VerticalAlignment = VerticalAlignment.Stretch;
                block.HorizontalAlignment = HorizontalAlignment.Stretch;
                block.TextAlignment = TextAlignment.Center;
                //Um das "Zeitfenster" zu ermitteln
                block.Tag = tag;


                // The menu is attached to the TextBlock, so its PlacementTarget is this TextBlock.
                // MenuItemZeitskalaWoche_Click reads the week's date from its Tag, which is set
                // just above.
                block.ContextMenu = cellContextMenu;
                Border bdWk = new Border();
                //Passt die MouseAktivität an die Größe der Zellen 16x 18y
                bdWk.HorizontalAlignment = HorizontalAlignment.Stretch;
                bdWk.Child = block;

                Grid.SetRow(bdWk, 0);
                // The week index is also the column index, because each week got exactly one
                // column definition in the first loop.
                Grid.SetColumn(bdWk, i);
                grd.Children.Add(bdWk);
                columnCounter++;
            }
            AbschlusszelleHorizontal(grd, columnCounter);
        }


        /// <summary>
        /// Ermittelt die Monate für den gegebenen Zeitraum.
        /// </summary>
        private void ZeitskalaMonateBuild()
        {
            // Each month column is DaysInMonth × ZELLENBREITE wide. A month of 29 days takes 464
            // pixels, exactly the width of its day cells below.
            var grd = grdZeitskalaMonateGruppen;
            grd.ColumnDefinitions.Clear();
            grd.RowDefinitions.Clear();
            grd.Children.Clear();

            foreach (DateTime tag in Monate)
            {
                ColumnDefinition colDef = new ColumnDefinition()
                {
                    Width = new GridLength(DateTime.DaysInMonth(tag.Year, tag.Month) * ZELLENBREITE),
                };
                grd.ColumnDefinitions.Add(colDef);
            }
            //Abschlusszelle sit nicht intergiert Resizedinges am Rand.
            ColumnDefinition lastColDef = new ColumnDefinition()
            {
                Width = new GridLength(ZELLENBREITE),
            };
            grd.ColumnDefinitions.Add(lastColDef);

            RowDefinition rowDef = new RowDefinition();
            grd.RowDefinitions.Add(rowDef);

            var columnCounter = 0;
            foreach (var tag in Monate)
            {
                TextBlock block = new TextBlock();
                // The month name comes from the current culture.
                block.Text = tag.ToString("MMMM yyyy");
                block.VerticalAlignment = VerticalAlignment.Stretch;
                //Passt die MouseAktivität an die Größe der Zellen 16x 18y
                block.HorizontalAlignment = HorizontalAlignment.Center;
                Border bd = new Border();
                bd.Child = block;

                Grid.SetRow(bd, 0);
                Grid.SetColumn(bd, columnCounter);
                grd.Children.Add(bd);
                columnCounter++;
            }
            AbschlusszelleHorizontal(grd, columnCounter);
        }

        /// <summary>
        /// Scrollt im grdSchichtenDGrd auf das übergebene Datum.
        /// </summary>
        /// <param name="zieldatum">Das Zieldatum in der Schichtenübersicht</param>
        private void ScrollenAufZieldatum(DateTime zieldatum)
        {
            // Dates outside the loaded period are ignored, and the scroll position stays
            // unchanged.
            if (LadezeitraumVon <= zieldatum && zieldatum <= LadezeitraumBis)
            {
                // The offset lies one day to the left of the target, so the day before stays
                // visible. If the target is day index 10 of the period, the offset is 10 × 16 − 16
                // = 144 pixels. Convert.ToInt32 rounds the day difference, so a time of day after
                // noon counts as the next day.
                var scrollX = (Convert.ToInt32((zieldatum - LadezeitraumVon).TotalDays)
                     * ZELLENBREITE) - ZELLENBREITE;
                scrRechts.ScrollToHorizontalOffset(scrollX);
                scrRechts.Visibility = Visibility.Hidden;
                scrRechts.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Scrollt im grdSchichtenDGrd auf das Tagesdatum.
        /// </summary>
        private void ScrollenAufHeute()
        {
            ScrollenAufZieldatum(DateTime.Now);
        }

        /// <summary>
        /// Kalkuliert den Zeitraum und setzt den zugehörigen Anzeige Text.
        /// </summary>
        /// <param name="LadezeitraumVon"></param>
        /// <param name="LadezeitraumBis"></param>
        private void CalcZeitraum(DateTime LadezeitraumVon, DateTime LadezeitraumBis)
        {
            // Only the header text and the three collections are set here. The time-scale grids
            // are built from the collections afterwards.
            txtVonBis.Text = LadezeitraumVon.ToString("MMMM yyyy") + " - "
                + LadezeitraumBis.ToString("MMMM yyyy");
            //Die Monate ermitteln
            Monate.Clear();
            Kalenderwochen.Clear();
            Tage.Clear();

            // One entry per month, each the first of its month, because LadezeitraumVon is a month
            // start. A three-month period gives three entries.
            for (var i = LadezeitraumVon; i <= LadezeitraumBis; i = i.AddMonths(1))
            {
                Monate.Add(i);
            }

            //Die erste KW im Anzeigezeitraum
            DateTime montagErsteKW = Evrolor.Common.DateTimeUtil.GetFirstDayOfWeek(LadezeitraumVon);
            DateTime tempKW = montagErsteKW;
            for (; tempKW < LadezeitraumVon; tempKW = tempKW.AddDays(1)) { }
            Kalenderwochen.Add(tempKW);

            // Later entries are the starts of the following weeks, counted from the week start
            // before the period, in steps of 7 days while they are on or before LadezeitraumBis.
            for (DateTime tempKW2 = montagErsteKW.AddDays(7); tempKW2 <= LadezeitraumBis; tempKW2 = tempKW2.AddDays(7))
            {
                Kalenderwochen.Add(tempKW2);
            }

            // Tage holds every calendar day of the period, one entry per day. Its index is the
            // column index used by every day grid, by the DataGrid columns and by the Excel
            // export.
            for (var i = LadezeitraumVon; i <= LadezeitraumBis; i = i.AddDays(1))
            {
                Tage.Add(i);
            }
        }

        /// <summary>
        /// Füllt die Gruppen ein.
        /// </summary>
        /// <param name="gruppen">Alle Gruppen welche angezeigt werden sollen</param>
        private void FuelleGruppen(ObservableCollection<Evrolor.Common.Core.Gruppe> gruppen)
        {
            // The group names get a single column that stretches to the available width, and one
            // row per active group.
            grdGruppen.Children.Clear();
            grdGruppen.ColumnDefinitions.Clear();
            grdGruppen.RowDefinitions.Clear();

            ColumnDefinition colDefHeader = new ColumnDefinition()
            {
                //Spalte auf volle Breite strecken
                Width = new GridLength(1, GridUnitType.Star),
            };
            grdGruppen.ColumnDefinitions.Add(colDefHeader);

            int rowCounter = 0;
            foreach (var gruppe in gruppen)
            {
                // Only active groups get a row. FuelleSchichten skips the same groups, so both
                // lists keep matching row indexes.
                if (gruppe.Aktiv)
                {
                    //Column für die anzeige der Daten
                    RowDefinition rowDef = new RowDefinition();
                    rowDef.Height = new GridLength(ZELLENHOEHE);
                    grdGruppen.RowDefinitions.Add(rowDef);
                    
                    // LinkeHeaderFuellen adds another 18-pixel row to grdGruppen. Each active
                    // group therefore adds two row definitions, while the names go into rows 0, 1,
                    // 2 and so on, one after another.
                    LinkeHeaderFuellen(gruppe.Bezeichnung,
                        ref grdGruppen, rowCounter, 0, FontWeights.Normal);
                    rowCounter++;
                }
            }

            //Letzte Zeile fehlt da der Trick beim Resizing der Zeilen von oben
            AbschlusszelleVertical(ref grdGruppen, rowCounter);
        }

        /// <summary>
        /// Linker Header für die Abteilungen und Gruppen.
        /// </summary>
        /// <param name="text">Anzuzeigender Text</param>
        /// <param name="grid">Das Zielgrid</param>
        /// <param name="row">Die zu zeichnende Zeile</param>
        /// <param name="column">Die zu zeichnenden Spalte</param>
        /// <param name="fontWeight">Schriftstärke</param>
        private void LinkeHeaderFuellen(
            string text, ref Grid grid, int row, int column, FontWeight fontWeight)
        {
            //Column für die anzeige der Daten
            RowDefinition columnHeader = new RowDefinition();
            columnHeader.Height = new GridLength(ZELLENHOEHE);
            // The row is always added to grdGruppen, whatever grid was passed in. The text itself
            // goes into the grid passed in as argument.
            grdGruppen.RowDefinitions.Add(columnHeader);

            var block = new TextBlock();
            // A null text is shown as an empty cell.
            block.Text = text ?? "";
            block.VerticalAlignment = VerticalAlignment.Stretch;
            block.FontWeight = fontWeight;
            var border = new Border();
            border.Child = block;
            Grid.SetRow(border, row);
            Grid.SetColumn(border, column);
            grid.Children.Add(border);
        }

        /// <summary>
        /// Leerzeile welche in gruppen Schichten eingefügt wird um ein Mitarbeiter
        /// von Gruppen einen Abstad zu den Schichten zu bieten.
        /// </summary>
        /// <param name="grid">Targett Ziel</param>
        /// <param name="row">zu zeichnende Zeile</param>
        private void BildetEineLeereReiheGruppen(ref Grid grid, int row)
        {
            // Draws one empty bordered cell per day in the given row, so days without a shift
            // still show the grid lines. Shift cells drawn later into the same row lie on top of
            // these.
            RowDefinition rowDef = new RowDefinition();
            rowDef.Height = new GridLength(ZELLENHOEHE);
            var colIndex = 0;
            for (int i = 0; i < Tage.Count; i++)
            {
                var block = new TextBlock();
                block.VerticalAlignment = VerticalAlignment.Stretch;
                //Passt die MouseAktivität an die Größe der Zellen 16x 18y
                block.HorizontalAlignment = HorizontalAlignment.Center;


                Border lastColBorder = new Border();
                lastColBorder.BorderThickness = new Thickness(1, 1, 0, 0);
                lastColBorder.Child = block;
                Grid.SetRow(lastColBorder, row);
                Grid.SetColumn(lastColBorder, colIndex);
                grid.Children.Add(lastColBorder);
                colIndex++;
            }
            grid.RowDefinitions.Add(rowDef);
        }

        /// <summary>
        /// Passt die Schichten Tabelle an
        /// </summary>
        /// <param name="gruppen">Die anzuzeigenden Gruppen</param>
        private void FuelleSchichten(ObservableCollection<Evrolor.Common.Core.Gruppe> gruppen)
        {
            // The shift grid has one column per day and no closing column. Rows come from
            // BildetEineLeereReiheGruppen, one per active group.
            grdSchichtenGruppen.Children.Clear();
            grdSchichtenGruppen.ColumnDefinitions.Clear();
            grdSchichtenGruppen.RowDefinitions.Clear();

            foreach (DateTime tag in Tage)
            {
                ColumnDefinition colDef = new ColumnDefinition()
                {
                    Width = new GridLength(ZELLENBREITE),
                };
                grdSchichtenGruppen.ColumnDefinitions.Add(colDef);
            }


            int rowCounter = 0;
            foreach (var gruppe in gruppen)
            {
                if (gruppe.Aktiv)
                {
                    // The empty row comes first, so shift cells for the same row and column are
                    // added after it and drawn over it.
                    BildetEineLeereReiheGruppen(ref grdSchichtenGruppen, rowCounter);
                    // Shifts are fetched once per group and then checked against every day. Only
                    // active shifts are drawn.
                    var schichten = Facade.Instance.SchichtenErmitteln(gruppe.Id);

                    var colIndex = 0;
                    //Die Schichten der Gruppe für den Anzeigezeitraum ermmitteln
                    foreach (DateTime tag in Tage)
                    {
                        if (schichten.Count > 0)
                        {
                            // When several shifts of a group are valid on the same day, each adds
                            // its own cell at the same position, and the last one added is the one
                            // on top.
                            foreach (var eine_schicht in schichten)
                            {
                                if (eine_schicht.Aktiv)
                                {
                                    TagMitSchichten(
                                        eine_schicht,
                                        tag,
                                        ref grdSchichtenGruppen,
                                        rowCounter,
                                        colIndex);
                                }
                            }
                        }

                        colIndex++;
                    }
                    rowCounter++;
                }
            }
        }

        /// <summary>
        /// Überprüft für den gegebenen Tag, ob die Schicht an diesem Tag gilt, und zeichnet sie.
        /// </summary>
        /// <param name="schicht">Die Schicht</param>
        /// <param name="tag">Zu prüfender Tag</param>
        /// <param name="grid">Zeichnen</param>
        /// <param name="row">Zeichen</param>
        /// <param name="column">Zeichen</param>
        /// <returns>Wahr wenn die Schicht an dem Tag gilt</returns>
        private bool TagMitSchichten(
            Evrolor.Common.Core.Schicht schicht, DateTime tag,
            ref Grid grid, int row, int column)
        {
            // The check matches IstSchichtAmTagGueltig, except that here Sunday depends only on
            // the AZSonntag working time.
            var schichtgueltig = Facade.Instance.IstSchichtGueltigAmTag(schicht, tag);
            bool returnvalue = false;
            if (schichtgueltig)
            {
                if (tag.DayOfWeek == DayOfWeek.Monday && schicht.AZMontag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Tuesday && schicht.AZDienstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Wednesday && schicht.AZMittwoch.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Thursday && schicht.AZDonnerstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Friday && schicht.AZFreitag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Saturday && schicht.AZSamstag.IstGueltig())
                {
                    returnvalue = true;
                }
                else if (tag.DayOfWeek == DayOfWeek.Sunday && schicht.AZSonntag.IstGueltig())
                {
                    returnvalue = true;
                }
            }



            // Only valid days get a cell, filled with the shift colour or red when no colour is
            // set. Other days keep the empty cell from BildetEineLeereReiheGruppen.
            if (returnvalue)
            {
                var block = new TextBlock();
                block.Background = new SolidColorBrush(Colors.Red);
                if (schicht.hFarbe.HasValue)
                {
                    // hFarbe holds a 32-bit ARGB value, which is split through
                    // System.Drawing.Color into the channels of a WPF colour. The value
                    // 0xFF00FF00, as a signed int, becomes opaque green.
                    Color farbe = Color.FromArgb((int)schicht.hFarbe);
                    MediaColor mediaColor = MediaColor.FromArgb(farbe.A, farbe.R, farbe.G, farbe.B);

                    block.Background = new SolidColorBrush(mediaColor);
                }
                block.Text = schicht.Kurzbezeichnung ?? "";
                block.VerticalAlignment = VerticalAlignment.Stretch;
                block.HorizontalAlignment = HorizontalAlignment.Center;


                Border bdMonat = new Border();
                bdMonat.Background = new SolidColorBrush(Colors.Red);
                if (schicht.hFarbe.HasValue)
                {
                    Color farbe = Color.FromArgb((int)schicht.hFarbe);
                    MediaColor mediaColor = MediaColor.FromArgb(farbe.A, farbe.R, farbe.G, farbe.B);
                    bdMonat.Background = new SolidColorBrush(mediaColor);
                }
                bdMonat.BorderThickness = new Thickness(1, 1, 0, 0);
                bdMonat.Child = block;
                Grid.SetRow(bdMonat, row);
                Grid.SetColumn(bdMonat, column);
                grid.Children.Add(bdMonat);
            }
            return returnvalue;
        }

        /// <summary>
        /// Zeichnet eine Zelle ohne Inhalt.
        /// </summary>
        private void ZelleOhneInhalt(ref Grid grid, int row, int column)
        {
            // Draws an empty cell with top and left border lines at the given row and column.
            var block = new TextBlock();
            //Passt die MouseAktivität an die Größe der Zellen 16x 18y
            block.VerticalAlignment = VerticalAlignment.Stretch;
            block.HorizontalAlignment = HorizontalAlignment.Center;


            Border bdMonat = new Border();
            bdMonat.BorderThickness = new Thickness(1, 1, 0, 0);
            bdMonat.Child = block;
            Grid.SetRow(bdMonat, row);
            Grid.SetColumn(bdMonat, column);
            grid.Children.Add(bdMonat);
        }

        /// <summary>
        /// Zeigt die Übersicht je nach gewählter Art an.
        /// </summary>
        private void BerichtsOptionDialogAnzeigen()
        {
            // Switches which pair of grids is visible and rebuilds that view. The mode comes from
            // switchUebersicht, so a radio button change shows only after the next rebuild.
            switch (schichtuebersichtArt)
            {
                case SchichtuebersichtArt.Gruppen:
                    // Export is disabled in group mode because ExcelExportMitClosedXML reads only
                    // the department rows.
                    btnBericht.IsEnabled = false;
                    grdAbteilungenMitarbeiter.Visibility = Visibility.Collapsed;
                    grdSchichtenDataGrid.Visibility = Visibility.Collapsed;
                    grdGruppen.Visibility = Visibility.Visible;
                    grdSchichtenGruppen.Visibility = Visibility.Visible;
                    ArbeitenMitGruppen();
                    break;

                case SchichtuebersichtArt.AbteilungenMitarbeiter:
                    btnBericht.IsEnabled = true;
                    // The cursor is reset in SchichtenDataGridStatusChanged once the DataGrid has
                    // created its row containers, not at the end of this method.
                    WaitCursor();
                    grdAbteilungenMitarbeiter.Visibility = Visibility.Visible;
                    grdSchichtenDataGrid.Visibility = Visibility.Visible;
                    grdGruppen.Visibility = Visibility.Collapsed;
                    grdSchichtenGruppen.Visibility = Visibility.Collapsed;
                    ArbeitenMitAbteilungen();
                    break;
            }
        }

        /// <summary>
        /// Prüft ob Excel installiert ist
        /// </summary>
        /// <returns></returns>
        private bool IsExcelInstalled()
        {
            bool returnValue = false;
            // Type.GetTypeFromProgID returns null when no COM class is registered under that
            // ProgID. Window_Loaded uses the result only to show or hide the export button.
            if (Type.GetTypeFromProgID("Excel.Application") != null)
            {
                returnValue = true;
            }
            return returnValue;
        }

        /// <summary>
        /// Schichten werden anhand organisatorischer Gruppen zugeordnert, alle Schichten
        /// </summary>
        private void ArbeitenMitGruppen()
        {
            GruppenSuchkriterien Suchkriterien = new GruppenSuchkriterien();
            // Empty search criteria are passed, together with false as the second argument.
            var gruppenComplete = Facade.Instance.ErmittleGruppen(Suchkriterien, false);

            // SetNeuZieldatum must run before BuildZeitskala, because the period is derived from
            // Zieldatum. FuelleSchichten comes after it because it iterates Tage.
            SetNeuZieldatum();

            FuelleGruppen(gruppenComplete);
            BuildZeitskala();
            FuelleSchichten(gruppenComplete);

            // After every rebuild, the view scrolls to today when today lies in the loaded period.
            ScrollenAufHeute();
        }

        /// <summary>
        /// Schichten werden anhand der Mitarbeiter in Abteilungen zugeordnert,
        /// nure soweit Mitarbeiter
        /// </summary>
        private void ArbeitenMitAbteilungen()
        {
            grdGruppen.Visibility = Visibility.Collapsed;
            grdSchichtenGruppen.Visibility = Visibility.Collapsed;
            grdAbteilungenMitarbeiter.Visibility = Visibility.Visible;
            grdSchichtenDataGrid.Visibility = Visibility.Visible;

            // Both lists and both ItemsSource bindings are cleared before the period is
            // recalculated, so the grids never show rows built for the previous day count.
            AbtMitarbeiter.Clear();
            Zeilen.Clear();

            grdAbteilungenMitarbeiter.ItemsSource = null;
            grdSchichtenDataGrid.ItemsSource = null;

            //Neuer Zeitraum
            SetNeuZieldatum();

            //neu berechnen
            BuildZeitskala();

            // The handler removes itself when the containers are generated, so each rebuild
            // subscribes again here.
            grdSchichtenDataGrid.ItemContainerGenerator.StatusChanged += SchichtenDataGridStatusChanged;

            var abteilungenMitArbeiter = Facade.Instance
                .ErmittleAlleAbteilungenUndAlleMitarbeiter();

            //Spalten nur neu anlegen, wenn sich die Anzahl der Tage geändert hat
            if (vorherigeAnzahlZellen != Tage.Count)
            {
                // vorherigeAnzahlZellen starts at 0, so the first build always creates the
                // columns. Later builds keep the existing columns as long as the period has the
                // same number of days.
                ClearGridData();
                vorherigeAnzahlZellen = Tage.Count;
            }


            // This fills AbtMitarbeiter and Zeilen, always in pairs, and sets rowsDataGrid for the
            // Excel export.
            FuelleAbteilungen(abteilungenMitArbeiter);

            //Hier neu binden
            DataGridColumnsBehavior.SetBindableColumns(grdSchichtenDataGrid, SpaltenSchichten);

            // ItemsSource is set only after the rows are complete and the day columns are bound.
            grdAbteilungenMitarbeiter.ItemsSource = AbtMitarbeiter;
            grdSchichtenDataGrid.ItemsSource = Zeilen;

            ScrollenAufHeute();
        }

        /// <summary>
        /// Spalten werden gelöscht und neu angelegt.
        /// </summary>
        private void ClearGridData()
        {
            // The left grid gets a single 300-pixel column for the row texts. The shift grid gets
            // one template column per day, with the day number as header. CellLoaded picks each
            // cell's UebersichtZelle by the column's display index.
            SpaltenAbteilungenMitarbeiter.Clear();
            SpaltenSchichten.Clear();

            var abtMitarbeiterColumn = new DataGridTemplateColumn();
            abtMitarbeiterColumn.Header = "";
            abtMitarbeiterColumn.Width = new DataGridLength(300, DataGridLengthUnitType.Pixel);
            SpaltenAbteilungenMitarbeiter.Add(abtMitarbeiterColumn);

            DataGridColumn dataGridColumn = null;
            foreach (var tag in Tage)
            {
                dataGridColumn = new DataGridTemplateColumn();
                dataGridColumn.Header = tag.Day;
                dataGridColumn.Width = new DataGridLength(ZELLENBREITE);
                dataGridColumn.MinWidth = ZELLENBREITE;

                SpaltenSchichten.Add(dataGridColumn);
            }
        }

        /// <summary>
        /// Setzt den Cursor zurück, sobald die Zeilen im DataGrid erzeugt sind.
        /// </summary>
        private void SchichtenDataGridStatusChanged(object sender, EventArgs e)
        {
            // The cursor is reset only once the generator reports ContainersGenerated. Then the
            // handler unsubscribes, so it runs once per rebuild.
            if (grdSchichtenDataGrid.ItemContainerGenerator.Status
                == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                grdSchichtenDataGrid.ItemContainerGenerator.StatusChanged -= SchichtenDataGridStatusChanged;
                ResetCursor();
            }
        }

        /// <summary>
        /// Füllt die Abteilungen ein.
        /// </summary>
        /// <param name="abteilungen">Alle Abteilungen welche angezeigt werden sollen</param>
        private void FuelleAbteilungen(List<Abteilung> abteilungen)
        {
            // The colour for shifts overridden by a holiday comes from a global setting stored as
            // an ARGB integer. If the setting does not parse as an int, the colour #FFFA92 is
            // used.
            var colorString = Facade.Instance
                .GetGlobalParameter(UM4GlobaleEinstellung.ZESchichUeberhol_HG.Description(), true);
            MediaColor ueberholtFarbe = (MediaColor)ColorConverter
                .ConvertFromString("#FFFA92");
            int color = 0;
            if (int.TryParse(colorString, out color))
            {
                Color farbe = Color.FromArgb((int)color);
                ueberholtFarbe = MediaColor.FromArgb(farbe.A, farbe.R, farbe.G, farbe.B);
            }
            var txt = Facade.Instance
                .GetGlobalParameter(UM4GlobaleEinstellung.ZESchichUeberhol_TXT.Description(), true);
            // A blank setting gives an empty text in the overridden cells.
            if (string.IsNullOrWhiteSpace(txt))
            {
                txt = string.Empty;
            }



            int row = 0;
            AbtMitarbeiter item = null;
            foreach (Abteilung abteilung in abteilungen)
            {
                // A department with ID 0 and no employees is skipped. The non-short-circuit &
                // evaluates both sides, so Mitarbeiter is read even when the ID is not 0.
                if ((abteilung.ID == 0) & (abteilung.Mitarbeiter.Count == 0))
                {
                    continue;
                }

                // With a selection, only listed department IDs are kept. An empty list is not the
                // same as null here: it filters out every department.
                if (selectetUnitsId != null)
                {
                    var sw = false;
                    foreach (var id in selectetUnitsId)
                    {
                        if (id.ID == abteilung.ID)
                        {
                            sw = true;
                            break;
                        }
                    }
                    if (sw == false)
                    {
                        continue;
                    }
                }

                item = new AbtMitarbeiter();
                // Each department starts with a header row showing its full organisational path,
                // with an all-empty row of day cells in Zeilen.
                item.Bezeichnung = Facade.Instance.GetFullOrgUnitPath(abteilung.ID);
                item.IsAbteilung = true;
                // The row height 17 appears as the result of 19 - 2.
                item.Hoehe = 17;//19-2
                AbtMitarbeiter.Add(item);

                var row1 = new UebersichtZeile();
                foreach (var tag in Tage)
                {
                    var cell1 = new UebersichtZelle();
                    cell1.MitSchichtVerbunden = false;
                    row1.Zellen.Add(cell1);
                }
                Zeilen.Add(row1);


                foreach (Evrolor.Zeiterfassung.Data.Mitarbeiter mit in abteilung.Mitarbeiter)
                {
                    // An employee gets one row per group membership. Employees without any group
                    // fall through to the single empty row further below.
                    var listGruppenMitarbeiter = Facade.Instance.ErmittleGruppenDesMitarbeiters(mit);
                    if (listGruppenMitarbeiter.Count > 0)
                    {
                        int tempRow = 0;
                        foreach (var gm in listGruppenMitarbeiter)
                        {
                            // row counts every row added to Zeilen, so in the end it equals the
                            // number of rows, which is also the number of AbtMitarbeiter entries.
                            row++;
                            var gruppe = Facade.Instance.GetGruppe(gm.GruppeId);

                            tempRow++;
                            item = new AbtMitarbeiter();
                            if (tempRow > 1)
                            {
                                //!!Wichtig wegen Darstellung Schichten in Spalten und nicht Zeilen!!
                                item.Bezeichnung = "     ~  (" + gruppe.Bezeichnung + ")";
                            }
                            else
                            {
                                // The first membership row shows the employee name and group.
                                // Further memberships show only the group after a tilde, because
                                // each membership needs its own line of day cells.
                                item.Bezeichnung = "   " + mit.FullName + " (" + gruppe.Bezeichnung + ")";
                            }

                            item.IsAbteilung = false;
                            item.Hoehe = 17;//19-2
                            item.MitarbeiterId = mit.ID;
                            AbtMitarbeiter.Add(item);

                            var row2 = new UebersichtZeile();
                            // The shifts are those of the membership's group, fetched once per
                            // membership row.
                            var schichten = Facade.Instance.SchichtenErmitteln(gm.GruppeId);

                            int column = 0;
                            foreach (var tag in Tage)
                            {
                                //Zeit durch den GruppenMitarbeiter beeinflusst
                                DateTimeOffset tempZeit = new DateTimeOffset(tag, gm.GueltigVon.Offset);

                                UebersichtZelle cell2 = new UebersichtZelle();
                                // tempZeit is the day at midnight with the offset of the
                                // membership's GueltigVon, so it can be compared with GueltigVon
                                // below. Holidays are looked up for that moment.
                                var holidaysList = Facade.Instance.GetHolidaysOfUser(mit.ID, tempZeit);
                                EvroLor.Utils.CalendarEntryList events = new EvroLor.Utils.CalendarEntryList();
                                // Calendar entries are only fetched when the checkbox is checked.
                                // Otherwise the list stays empty and the shift logic decides the
                                // cell.
                                if (chkUMEintraegeAnzeigen.IsChecked.HasValue)
                                {
                                    if (chkUMEintraegeAnzeigen.IsChecked.Value)
                                    {
                                        events = Facade.Instance.GetCalendarEntriesOfUser(
                                            mit.ID, tag, tag, true, true, false);
                                    }
                                }
                                // A completed calendar entry takes priority over any shift. Only
                                // the last entry of the day is checked, and it supplies the colour
                                // and the short name.
                                if (events.Count > 0 && events[events.Count - 1].IsCompleted)
                                {
                                    var eventlast = events[events.Count - 1];
                                    var colorCalendarEntry = Color.FromArgb(eventlast.Type.BackColor);
                                    var convertedColorCalendarEntry = MediaColor
                                        .FromArgb(colorCalendarEntry.A, colorCalendarEntry.R, colorCalendarEntry.G,
                                        colorCalendarEntry.B);

                                    cell2.Background = new SolidColorBrush(convertedColorCalendarEntry);
                                    cell2.Text = eventlast.Type.ShortName;
                                }

                                else if (schichten.Count > 0 && tempZeit >= gm.GueltigVon)
                                {
                                    //In einer Schicht an einem Tag (erster Prio)
                                    WorktimeInfo infos = Facade
                                            .Instance.GetWorktime(tag, mit);

                                    // This path applies only when the group has shifts and the day
                                    // is on or after the membership's start. Earlier days keep an
                                    // empty cell. Only the first shift the facade returns for the
                                    // day is used.
                                    if (infos.Worktime != null && infos.Schichten.Count > 0)
                                    {
                                        var schicht = infos.Schichten[0];
                                        // A shift that gives way to holidays shows the configured
                                        // colour and text instead of its own on a holiday. The
                                        // holiday's name becomes the tooltip, and Feiertag makes
                                        // CellLoaded attach it.
                                        if (schicht.VorrangFeiertage
                                        && holidaysList.Count > 0)
                                        {
                                            var holidayEntry = holidaysList[0];
                                            cell2.Background
                                                = new SolidColorBrush(ueberholtFarbe);
                                            cell2.Text = txt;
                                            cell2.Tooltip = holidayEntry.Name;
                                            cell2.Arbeitszeit = false;
                                            cell2.Feiertag = true;
                                        }
                                        else
                                        {
                                            // Without hFarbe the cell has no background, and
                                            // CellLoaded paints it with the empty-cell resource
                                            // colour.
                                            if (schicht.hFarbe.HasValue)
                                            {
                                                Color farbe = Color.FromArgb((int)schicht.hFarbe);
                                                MediaColor mediaColor = MediaColor.
                                                FromArgb(farbe.A, farbe.R, farbe.G, farbe.B);
                                                cell2.Background = new SolidColorBrush(mediaColor);
                                            }
                                            cell2.Text = schicht.Kurzbezeichnung;
                                            // Arbeitszeit is only ever cleared here, never set.
                                            if (!schicht.Arbeitszeit)
                                            {
                                                cell2.Arbeitszeit = false;
                                            }
                                        }
                                    }
                                    //Keine Arbeitszeit: leere Zelle
                                    else
                                    {
                                        // A day without working time gets a fresh, empty cell.
                                        cell2 = new UebersichtZelle();
                                    }
                                }
                                row2.Zellen.Add(cell2);
                                column++;
                            }
                            Zeilen.Add(row2);
                        }
                        // An employee with groups skips the single-row branch below, because all
                        // of their rows were added above.
                        continue;
                    }
                    // An employee without group memberships gets one row with only their name and
                    // no shift cells filled.
                    row++;

                    item = new AbtMitarbeiter();
                    item.Bezeichnung = "   " + mit.FullName;
                    item.IsAbteilung = false;
                    item.Hoehe = 17;//19-2
                    item.MitarbeiterId = mit.ID;
                    AbtMitarbeiter.Add(item);

                    var row11 = new UebersichtZeile();
                    foreach (var tag in Tage)
                    {
                        var cell11 = new UebersichtZelle();
                        cell11.MitSchichtVerbunden = false;
                        row11.Zellen.Add(cell11);
                    }
                    Zeilen.Add(row11);
                }
                // This counts the department's own header row.
                row++;
            }

            // The row count is stored for ExcelExportMitClosedXML, which sizes its styled ranges
            // from it.
            rowsDataGrid = row;
        }

        /// <summary>
        /// Wechselt die Art der Übersicht anhand der Radiobuttons.
        /// </summary>
        private void switchUebersicht()
        {
            // Only the mode and the department filter button change here. The view is rebuilt on
            // the next call to BerichtsOptionDialogAnzeigen.
            if (rbtnAbteilungen.IsChecked.HasValue)
            {
                if (rbtnAbteilungen.IsChecked.Value
                    == true && schichtuebersichtArt != SchichtuebersichtArt.AbteilungenMitarbeiter)
                {
                    schichtuebersichtArt = SchichtuebersichtArt.AbteilungenMitarbeiter;
                    btnAbtailungFilter.IsEnabled = true;
                    return;
                }
            }
            // Gruppen mode ignores the department selection, so the filter button is disabled
            // there.
            if (rbtnGruppen.IsChecked.HasValue)
            {
                if (rbtnGruppen.IsChecked.Value == true
                    && schichtuebersichtArt != SchichtuebersichtArt.Gruppen)
                {
                    schichtuebersichtArt
                        = SchichtuebersichtArt.Gruppen;
                    btnAbtailungFilter.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Setzt den neuen Zeitraum für die Anzeige, möglicherweise auch rückblickend
        /// </summary>
        /// <param name="rueckblick">Defaulf auf "0"</param>
        private void SetNeuZieldatum(int rueckblick = 0)
        {
            // Subtracting moves the start: forward steps are positive and shrink the look-back. It
            // starts at 1, so the period begins with last month. A step of 1 makes it 0, the
            // current month. A step of -3 from there makes it 3.
            ladezeitraumRueckblickMonate -= rueckblick;
            this.Zieldatum = DateTime.Now.AddMonths(-ladezeitraumRueckblickMonate);

            // The picker shows the new target month. Its change handler recalculates the look-back
            // from the picker date.
            dpFilterMonat.SelectedDate = Zieldatum;
        }

        #endregion

        #region GUI-Methoden
        /// <summary>
        /// Fenster neu geladen.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window is its own DataContext, so the XAML bindings reach its collections
                // and properties.
                this.DataContext = this;

                Localize();

                // The export button is shown only when Excel is registered, because the export
                // opens the file with the default application.
                btnBericht.Visibility = IsExcelInstalled() ?
                        Visibility.Visible : Visibility.Collapsed;

                // FilterEinstellen runs before the first build, so the picker and the month count
                // are set when SetNeuZieldatum writes Zieldatum into the picker.
                FilterEinstellen();

                //Anzeige erzeugen
                BerichtsOptionDialogAnzeigen();
                SetAbteilungenFilterLabel();
                SetAbteilungenFilterButtonToolTip();


                //bei kleinen Bildschirmen verkleinern
                WpfScreen.SettingToSmallScreen(this);
            }
            catch (Exception fex)
            {
                // Errors during loading are logged, and the window stays open with whatever was
                // built.
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Exportiert die Schichtenübersicht nach Excel und öffnet die Datei.
        /// </summary>
        private void Excel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The temporary name gets .xlsx appended, so the default application can tell the
                // file type when it opens the file.
                var filename = System.IO.Path.GetTempFileName() + ".xlsx";
                filename = ExcelExportMitClosedXML(filename);
                EvroLor.Utils.FileUtil.DefaultLaunch(filename);
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        private void rbtnAbteilungen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only the mode is switched. The grids change on the next refresh or navigation.
                switchUebersicht();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        private void rbtnGruppen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switchUebersicht();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Öffnet die Bearbeitung des Sprachtextes.
        /// </summary>
        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The language editor opens only when that user setting is 0. Otherwise a message
                // is shown. The button's Tag is passed to the editor as its text key.
                if (Evrolor.Common.Core.Zeiterfassung.UserSettings.onloneEditLanguagWnd == 0)
                {
                    var edi = new BearbeitenSprache((sender as ButtonLanguageEdit).Tag as string);
                    edi.ShowDialog();
                }
                else
                {
                    System.Windows.MessageBox.Show
                        (SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"),
                        SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Zeichnet eine Zelle im grdSchichtenDataGrid
        /// </summary>
        private void CellLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every DataGrid cell is redrawn here as it loads, so a rebuild shows the current
                // Zeilen data without changing the column templates.
                DataGridCell myCell = sender as DataGridCell;
                myCell.BorderThickness = new Thickness(0, 0, 0, 0);
                myCell.Height = ZELLENHOEHE;

                UebersichtZeile zeile = null;
                //Fokusverlust weil oft etwas (Tage) ändern
                try
                {
                    // Only rows of the shift grid are drawn. Errors in the inner block are
                    // discarded, and the cell keeps its default look.
                    if (myCell.DataContext.GetType() == (typeof(UebersichtZeile)))
                    {
                        zeile = myCell.DataContext as UebersichtZeile;
                        // A column index beyond the row's cells leaves the cell as the DataGrid
                        // made it. This happens when rows hold fewer day cells than there are
                        // columns.
                        if (myCell.Column.DisplayIndex >= zeile.Zellen.Count)
                            return;

                        // Columns are added in the order of Tage, so the display index is the day
                        // index and selects the matching UebersichtZelle.
                        var zelle = zeile.Zellen[myCell.Column.DisplayIndex];

                        TextBlock block = GetStandardTextBlock();
                        var bd = GetStandardBorder();
                        block.Text = zelle.Text;
                        // Only holiday-override cells from FuelleAbteilungen carry Feiertag, so
                        // only they get a tooltip, showing the holiday's name.
                        if (zelle.Feiertag)
                        {
                            var toolTip = new ToolTip();
                            var tooltipTxt = new TextBlock();
                            tooltipTxt.Text = zelle.Tooltip;
                            toolTip.Content = tooltipTxt;
                            bd.ToolTip = toolTip;
                        }

                        block.FontWeight = zelle.fontWeight;
                        // Cells without a background get the empty-cell colour from the resources,
                        // on both the border and the text block.
                        if (zelle.Background != null)
                        {
                            block.Background = zelle.Background;
                            bd.Background = zelle.Background;
                        }
                        else
                        {
                            bd.Background = new SolidColorBrush
                                ((MediaColor)this.FindResource("DataGridEmptyCellBackground"));
                            block.Background = new SolidColorBrush
                                ((MediaColor)this.FindResource("DataGridEmptyCellBackground"));
                        }
                        bd.Child = block;
                        myCell.Content = bd;
                    }
                }
                catch (Exception)
                {
                    //nothing
                }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Update der grdZeitskalaWochen und grdZeitskalaMonate horizontal 
        /// und grdGruppen vertikal
        /// </summary>
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            try
            {
                // The right-hand viewer drives the others: its vertical offset goes to the left
                // header and its horizontal offset to the time scale, so rows and days stay
                // aligned while scrolling.
                scrLinks.ScrollToVerticalOffset(e.VerticalOffset);
                scrOben.ScrollToHorizontalOffset(e.HorizontalOffset);
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Zurück benutzt monate rückwärts neu berechnen
        /// </summary>   
        private void btnMonateZurueck_Click(object sender, RoutedEventArgs e)
        {
            // SetNeuZieldatum(-1) raises the look-back by one month, so the period starts one
            // month earlier. The view for the current mode is then rebuilt.
            try
            {
                //Neuer Zeitraum
                SetNeuZieldatum(-1);

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Zeit weiterstellen
        /// 1
        /// </summary>
        private void btnMonateVorwaerts_Click(object sender, RoutedEventArgs e)
        {
            // SetNeuZieldatum(1) lowers the look-back by one month, so the period starts one month
            // later.
            try
            {
                //Neuer Zeitraum
                SetNeuZieldatum(1);

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Aktualieren
        /// </summary>
        private void btnAktualisieren_Click(object sender, RoutedEventArgs e)
        {
            // There is no SetNeuZieldatum call here, but both build paths call it with 0, so
            // Zieldatum is recomputed from today and the current look-back. This picks up a month
            // chosen in the picker.
            try
            {

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Aktualieren mit dem Filter
        /// </summary>
        private void btnFilterAktualisieren_Click(object sender, RoutedEventArgs e)
        {
            // SetNeuZieldatum() without a step only recomputes Zieldatum from the look-back set by
            // the picker. The build path calls it a second time with the same result.
            try
            {
                //Neuer Zeitraum
                SetNeuZieldatum();

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Zurück
        /// 3
        /// </summary>
        private void btnMonateZurueckSpeed_Click(object sender, RoutedEventArgs e)
        {
            // A step of -3 moves the period start three months back.
            try
            {
                //Neuer Zeitraum
                SetNeuZieldatum(-3);

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Zeit weiterstellen
        /// 3
        /// </summary>
        private void btnMonateVorwaertsSpeed_Click(object sender, RoutedEventArgs e)
        {
            // A step of 3 moves the period start three months forward.
            try
            {
                //Neuer Zeitraum
                SetNeuZieldatum(3);

                //neu berechnen
                BerichtsOptionDialogAnzeigen();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Schliesst das Fenster
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Schichtfilter über gesamt anzuzeigende Monate
        /// </summary>
        private void numericGesamtMonate_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The value is only stored. The period uses it at the next BuildZeitskala. A null
                // value throws here and is logged.
                ladezeitraumGesamtMonate
                    = (int)numericGesamtMonate.Value.Value;
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Kalender in der Jahresansicht öffnen.
        /// </summary>
        private void dpFilterMonat_CalendarOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                var datePicker = sender as DatePicker;
                if (datePicker != null)
                {
                    // The calendar inside the picker is found by the template part PART_Popup. It
                    // opens in year view, and the mode-change handler is attached for the choice
                    // of month.
                    System.Windows.Controls.Primitives.Popup popup =
                        datePicker.Template.FindName(
                        "PART_Popup", datePicker) as System.Windows.Controls.Primitives.Popup;
                    if (popup != null)
                        if (popup.Child is Calendar)
                        {
                            ((Calendar)popup.Child).DisplayMode = CalendarMode.Year;
                            ((Calendar)popup.Child).DisplayModeChanged
                                += new EventHandler<CalendarModeChangedEventArgs>
                                    (this.dpFilterMonat_DisplayModeChanged);
                        }
                }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        private void dpFilterMonat_CalendarClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                var datePicker = sender as DatePicker;
                // A new delegate for the same method and target removes the handler attached in
                // dpFilterMonat_CalendarOpened. The calendar is set back to year view for the next
                // opening.
                System.Windows.Controls.Primitives.Popup popup =
                    datePicker.Template.FindName("PART_Popup", datePicker)
                    as System.Windows.Controls.Primitives.Popup;
                if (popup != null)
                    if (popup.Child is Calendar)
                    {
                        ((Calendar)popup.Child).DisplayModeChanged
                            -= new EventHandler<CalendarModeChangedEventArgs>
                                (this.dpFilterMonat_DisplayModeChanged);
                        ((Calendar)popup.Child).DisplayMode = CalendarMode.Year;
                    }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Übernimmt den gewählten Monat und schließt den Kalender.
        /// </summary>
        private void dpFilterMonat_DisplayModeChanged(object sender, CalendarModeChangedEventArgs e)
        {
            try
            {
                // Going from year view to month view means a month was clicked. Its DisplayDate
                // becomes the selected date, and the popup is closed before a day has to be
                // chosen.
                if (e.OldMode == CalendarMode.Year && e.NewMode == CalendarMode.Month)
                {
                    var calendar = sender as Calendar;
                    if (calendar != null)
                    {
                        dpFilterMonat.SelectedDate = calendar.DisplayDate;
                        dpFilterMonat.IsDropDownOpen = false;
                    }
                }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Berechnet die Rückblicksmonate aus dem gewählten Monat.
        /// </summary>
        private void dpFilterMonat_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                //Nicht beim ersten Setzen des Datums
                if (dtiRueckblikMonateOldYear != 0)
                {
                    // Look-back is the number of whole months from the display month to today.
                    // Example: today in month 3 and display month 11 of the previous year give 12
                    // + (3 - 11) = 4. This is skipped only for the first date set in
                    // FilterEinstellen, and the value takes effect on the next refresh.
                    ladezeitraumRueckblickMonate
                        = (DateTime.Now.Year - dpFilterMonat.DisplayDate.Year) * 12
                        + (DateTime.Now.Month - dpFilterMonat.DisplayDate.Month);
                }
                // Every real year is non-zero, so only the very first call skips the look-back
                // calculation.
                dtiRueckblikMonateOldYear = dpFilterMonat.DisplayDate.Year;
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Scrollt mit dem Mausrad vertikal
        /// </summary>
        private void scrRechts_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                ScrollViewer scrHorizontal = (ScrollViewer)sender;

                // One notch usually gives a Delta of 120, so the rows move 120 units up or down.
                // Handled stops the ScrollViewer's own wheel scrolling, so it runs only once.
                scrHorizontal.ScrollToVerticalOffset
                    (scrHorizontal.VerticalOffset - (e.Delta));
                e.Handled = true;
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }
        #endregion

        #region COmmands und HilfsMethoden der Command Methoden
        /// <summary>
        /// Die Jahresübersicht kann nur für einen ausgewählten Mitarbeiter geöffnet werden.
        /// </summary>
        private void OpenDialogJahrSchichtenUebersicht_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The flag comes from grdAbteilungenMitarbeiter_SelectedCellsChanged, so
                // department header rows cannot open the year view.
                e.CanExecute = isSelectedMitarbeiterLeftHeader;
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Öffnet die Jahresübersicht der Schichten für den ausgewählten Mitarbeiter.
        /// </summary>
        private void OpenDialogJahrSchichtenUebersicht_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The selected row's MitarbeiterId opens the year overview. Without a selected
                // AbtMitarbeiter the cast gives null, and the exception is logged.
                var fQX = new JahrSchichtenUebersicht(
                    (grdAbteilungenMitarbeiter.SelectedItem as AbtMitarbeiter).MitarbeiterId);
                fQX.Show();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Bei Änderung der Selektion im DatenGrid (grdAbteilungenMitarbeiter)
        /// merken, ob ein Mitarbeiter ausgewählt ist.
        /// </summary>
        private void grdAbteilungenMitarbeiter_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            try
            {
                // Only employee rows set the flag. Department rows or an empty selection clear it.
                var fromAU = grdAbteilungenMitarbeiter.SelectedItem as AbtMitarbeiter;
                if (fromAU != null && fromAU.IsAbteilung == false)
                {
                    isSelectedMitarbeiterLeftHeader = true;
                }
                else
                {
                    isSelectedMitarbeiterLeftHeader = false;
                }
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Doppelklick auf einen Mitarbeiter öffnet die Jahresübersicht der Schichten.
        /// </summary>
        private void grdAbteilungenMitarbeiter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The double-click uses the same routed command as the menu, so its CanExecute
                // binding applies here too.
                CustomCommands.OpenDialogJahrSchichtenUebersicht.Execute(sender, this);
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Öffnet die Tagesübersicht der Schichten für den Tag aus dem Tabellenkopf.
        /// </summary>
        private void MenuItemZeitskalaTage_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The menu's PlacementTarget is the day Border from ZeitskalaTageBuild, whose Tag
                // holds the date. The day view gets the current department selection, where null
                // means all.
                var tag = (DateTime)((Border)((sender as MenuItem).Parent as ContextMenu).PlacementTarget).Tag;
                var fQX = new TageSchichtenUebersicht(tag,
                    selectetUnitsId, SchichtuebersichtArt.TageSchichten);
                fQX.Show();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Öffnet die Wochenübersicht der Schichten für die Woche aus dem Tabellenkopf.
        /// </summary>
        private void MenuItemZeitskalaWoche_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Here the PlacementTarget is the week TextBlock from ZeitskalaWochenBuild. Its
                // Tag is the week's start date, or the period start for the first week.
                var kw = (DateTime)((sender as MenuItem).Parent as ContextMenu).PlacementTarget.GetValue(TextBlock.TagProperty);
                var fQX = new TageSchichtenUebersicht(kw,
                    selectetUnitsId, SchichtuebersichtArt.WocheSchichten);
                fQX.Show();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Öffnet die Auswahl der Abteilungen
        /// </summary>
        private void btnAbtailungFilter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection control starts with the current departments. The filter area and
                // the export stay disabled until toolsControlSelectedUnits_ListUserIsSet accepts a
                // choice.
                toolsControlSelectedUnits.Visibility = Visibility.Visible;
                toolsControlSelectedUnits.SetForUnitsSelectUse(this.selectetUnitsId);
                gridFilter.IsEnabled = false;
                btnBericht.IsEnabled = false;
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }

        /// <summary>
        /// Übernimmt die ausgewählten Abteilungen und schließt die Auswahl
        /// </summary>
        private void toolsControlSelectedUnits_ListUserIsSet(object sender, RoutedEventArgs e)
        {
            try
            {
                // The list is filled with copies of the control's entries, so later changes inside
                // the control do not alter this selection. It is no longer null after this point.
                if (this.selectetUnitsId == null)
                {
                    this.selectetUnitsId = new List<Abteilung>();
                }
                this.selectetUnitsId.Clear();
                foreach (Abteilung id in toolsControlSelectedUnits.selectetUnitsId)
                {
                    this.selectetUnitsId.Add(id);
                }

                // Only the label and tooltip are updated. FuelleAbteilungen applies the new
                // selection at the next rebuild.
                toolsControlSelectedUnits.Visibility = Visibility.Hidden;
                gridFilter.IsEnabled = true;
                btnBericht.IsEnabled = true;

                SetAbteilungenFilterLabel();
                SetAbteilungenFilterButtonToolTip();
            }
            catch (Exception fex)
            {
                AppLogManager.Error(fex, LogAppModul.QuavaTor);
            }
        }
        #endregion
    }
}
