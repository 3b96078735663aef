/*
 * A WPF dialog that edits a Datelist held in editDateList: its name, text and background colours,
 * country/region code, and its list of date ranges. The constructor keeps the list, and
 * Window_Loaded fills the controls from it. The range buttons open WndCalendarDateRange dialogs on
 * editDateList; when a dialog returns true, rangeList is re-read from editDateList.Ranges and the
 * list view is rebound. btnSpeichern_Click writes the name, colours and region code back into the
 * same object. It saves through Facade.Instance.SetDateList only if asked, then closes with
 * DialogResult true. Most edit handlers set the public isSomethingChanged flag.
 */
using System;
using System.Windows;
using System.Windows.Media;
using EvroLor.Utils;
using QuavaTor.Businnes;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;
using Evrolor.Suite.Core.Services;
using CalendarDateRange = EvroLor.Utils.CalendarDateRange;

namespace QuavaTor
{
    public partial class WndTerminleistenBearbeiten : Window
    {
        #region MemberVars
        /// <summary>
        /// The Datelist passed in by the caller; btnSpeichern_Click writes the edited values into
        /// this same object.
        /// </summary>
        Datelist editDateList;
        bool isNewDateList;
        /// <summary>
        /// Collection bound to the list view; it is reassigned from editDateList.Ranges after each
        /// range dialog that returns true.
        /// </summary>
        CalendarDateRangeList rangeList;
        /// <summary>
        /// Public change flag, set by the edit handlers and readable by the caller after the dialog
        /// closes.
        /// </summary>
        public bool isSomethingChanged;
        /// <summary>
        /// When true, btnSpeichern_Click persists the list through the facade before closing;
        /// otherwise the edits are only held in editDateList.
        /// </summary>
        bool hierSofortSpeichern = false;
        /// <summary>
        /// Countries shown in cboLandList; the last entry serves as the user-defined choice and is
        /// relabelled in Window_Loaded.
        /// </summary>
        readonly Laendercodeliste laenderCodeListe = new Laendercodeliste();
        #endregion
        /// <summary>
        /// IsNewDateList only decides whether the name box starts empty; hierSofortSpeichern
        /// defaults to false.
        /// </summary>
        public WndTerminleistenBearbeiten(Datelist dl, bool IsNewDateList, bool hierSofortSpeichern = false)
        {
            InitializeComponent();
            this.editDateList = dl;
            this.rangeList = this.editDateList.Ranges;
            this.isNewDateList= IsNewDateList;
            this.hierSofortSpeichern = hierSofortSpeichern;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            if (isNewDateList)
            {
                txtDateBarName.Text = string.Empty;
            }
            else
            {
                this.txtDateBarName.Text = this.editDateList.DateListName;
            }

            // Colours are stored as packed ARGB integers; System.Drawing.Color.FromArgb splits
            // them into A, R, G, B bytes for a WPF Color, e.g. 0xFF0000FF becomes A 255, R 0, G 0,
            // B 255.
            System.Windows.Media.Color c = new System.Windows.Media.Color();
            System.Drawing.Color dc = System.Drawing.Color.FromArgb(this.editDateList.ForeColor);
            c = System.Windows.Media.Color.FromArgb(dc.A, dc.R, dc.G, dc.B);
            cpTextColour.CurrentColor = new SolidColorBrush(c);
            dc = System.Drawing.Color.FromArgb(this.editDateList.BackColor);
            c = System.Windows.Media.Color.FromArgb(dc.A, dc.R, dc.G, dc.B);
            cpBGColour.CurrentColor = new SolidColorBrush(c);

            // The preview reads the name box and both pickers, so it must run after they are
            // filled.
            SetPreviewLabel();
            SetDateBarItemsList();

            // The last country and its first region get the localized user-defined label; this
            // needs at least one country, and that country needs at least one region.
            this.laenderCodeListe.Lands[this.laenderCodeListe.Lands.Count - 1].LandName = SuiteI18N.Res("DialogWndTerminleistenBearbeitenLblBenutzerdefiniert");
            laenderCodeListe.Lands[laenderCodeListe.Lands.Count - 1].Regions[0].RegionName = SuiteI18N.Res("DialogWndTerminleistenBearbeitenLblBenutzerdefiniert");
            cboLandList.ItemsSource = this.laenderCodeListe.Lands;
            // Without a stored code, the user-defined entry is selected and the rest is skipped;
            // the selection handler is still attached, so it fills the region box and sets
            // isSomethingChanged.
            if (string.IsNullOrWhiteSpace(this.editDateList.LaenderRegionCode))
            {
                this.cboLandList.SelectedIndex = this.laenderCodeListe.Lands.Count - 1;
                return;
            }
            // The handler is detached while the stored selection is restored, so it neither resets
            // the region to index 0 nor marks the list as changed.
            cboLandList.SelectionChanged -= cboLandList_SelectionChanged;
            bool found = false;
            // The country part is the text before the first '-', e.g. "AB-CD" gives "AB"; the full
            // code is then matched against the region codes.
            string landCode = this.editDateList.LaenderRegionCode.Split('-')[0];
            foreach (Land land in this.laenderCodeListe.Lands)
            {
                if (land.LandCode == landCode)
                {
                    this.cboLandList.SelectedItem = land;
                    this.cboregionList.ItemsSource = land.Regions;
                    foreach (Region region in land.Regions)
                    {
                        if (region.RegionCode == this.editDateList.LaenderRegionCode)
                        {
                            this.cboregionList.SelectedItem = region;
                            break;
                        }
                    }
                    found = true;
                    break;
                }
            }
            cboLandList.SelectionChanged += cboLandList_SelectionChanged;
            // An unknown country code falls back to the user-defined entry; the handler is
            // attached again by now, so this selection fills the region box with its first region.
            if (found == false)
            {
                this.cboLandList.SelectedIndex = this.laenderCodeListe.Lands.Count - 1;
            }
        }
        /// <summary>
        /// Copies the name and both picker brushes to the preview label; runs on load and on each
        /// name or colour change.
        /// </summary>
        private void SetPreviewLabel()
        {
            this.lblPreview.Text = this.txtDateBarName.Text;
            this.lblPreview.Background = this.cpBGColour.CurrentColor;
            this.lblPreview.Foreground = this.cpTextColour.CurrentColor;
        }
        private void cpTextColour_ColorChanged(object sender, EventArgs e)
        {
            this.SetPreviewLabel();
            this.isSomethingChanged = true;
        }

        private void cpBGColour_ColorChanged(object sender, EventArgs e)
        {
            this.SetPreviewLabel();
            this.isSomethingChanged = true;
        }
        /// <summary>
        /// Opens the range dialog for a new range (no range given, new flag true); only a true
        /// result rebinds the view and marks the list changed.
        /// </summary>
        private void btnNewDateBarItem_Click(object sender, RoutedEventArgs e)
        {
            bool isNewRange = true;
            WndCalendarDateRange newRange = new WndCalendarDateRange(null, this.editDateList, isNewRange, false);
            newRange.Owner = Window.GetWindow(this);
            newRange.ShowDialog();
            if (newRange.DialogResult == true)
            {

                this.rangeList = this.editDateList.Ranges;
                SetDateBarItemsList();
                this.isSomethingChanged = true;
            }
        }
         
        private void btnEditDateBarItem_Click(object sender, RoutedEventArgs e)
        {
            // With several ranges selected, only the first is edited; the button is enabled only
            // while something is selected.
            CalendarDateRange cdr = (CalendarDateRange)this.lstDateBarItems.SelectedItems[0];
            bool isNewRange = false;
            WndCalendarDateRange editRange = new WndCalendarDateRange(cdr, this.editDateList, isNewRange);
            editRange.Owner = Window.GetWindow(this);
            editRange.ShowDialog();
            if (editRange.DialogResult == true)
            {
                this.rangeList = this.editDateList.Ranges;
                SetDateBarItemsList();
                this.isSomethingChanged = editRange.isSomethingChanged;
            }
        }
        /// <summary>
        /// Removes the first range whose start date equals the given one, then every entry in
        /// editDateList.Dates between the range's start and end. Matching is by start date only, so
        /// of two ranges with the same start only the first is removed.
        /// </summary>
        public void DeleteCalendarDateRange(CalendarDateRange forDelete)
        {
            foreach (CalendarDateRange r in this.rangeList)
            {
                if (r.StartDate.DateValue == forDelete.StartDate.DateValue)
                {
                    this.rangeList.Remove(r);
                    // The loop stops right after the removal instead of continuing over the
                    // changed collection.
                    break;
                }
            }
            // Matching dates are collected first and removed afterwards, so Dates is not changed
            // while it is being enumerated.
            CalendarDateList dateList = new CalendarDateList();
            foreach (CalendarDate d in this.editDateList.Dates)
            {
                // Both ends are inclusive: for a range from the 3rd to the 5th, dates on the 3rd,
                // 4th and 5th are removed.
                if (d.DateValue >= forDelete.StartDate.DateValue && d.DateValue <= forDelete.EndDate.DateValue)
                {
                    dateList.Add(d);
                }
            }
            foreach (CalendarDate forD in dateList)
            {
                this.editDateList.Dates.Remove(forD);
            }
            
        }
        private void btnDeleteDateBarItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.lstDateBarItems.SelectedItems.Count > 0)
            {
                // Any answer other than Yes, including No and Cancel, aborts without deleting.
                if (MessageBox.Show(SuiteI18N.Res("DialogTimeLineMsgBoxTerminleistenLoeschenVer2"), SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNoCancel,MessageBoxImage.Question)!= MessageBoxResult.Yes)
                {
                    return;
                }
                foreach (CalendarDateRange cdr in this.lstDateBarItems.SelectedItems)
                {
                    DeleteCalendarDateRange(cdr);
                }
                SetDateBarItemsList();
                this.isSomethingChanged = true;
            }
        }
        /// <summary>
        /// Persists editDateList as it is; unlike btnSpeichern_Click, it does not copy the name,
        /// colours or region from the controls first.
        /// </summary>
        public void Speicher()
        {
            Facade.Instance.SetDateList(this.editDateList);
        }
        private void btnSpeichern_Click(object sender, RoutedEventArgs e)
        {
            // An empty or whitespace name blocks saving; the red border stays until the next text
            // change restores the normal one.
            if (string.IsNullOrWhiteSpace(this.txtDateBarName.Text))
            {
                this.txtDateBarName.BorderThickness = new Thickness(2);
                this.txtDateBarName.BorderBrush = Brushes.Red;
                return;
            }
            // Saving marks the list as user-defined, whatever type it had before.
            this.editDateList.DateListType = DateListType.UserDefined;
            this.editDateList.DateListName = this.txtDateBarName.Text.Trim();
            // Reverse of the conversion in Window_Loaded: the WPF colour bytes are packed back
            // into one ARGB integer with ToArgb.
            System.Windows.Media.Color c = this.cpBGColour.CurrentColor.Color;
            System.Drawing.Color dc = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
            this.editDateList.BackColor = dc.ToArgb();
            c = this.cpTextColour.CurrentColor.Color;
            dc = System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B);
            this.editDateList.ForeColor = dc.ToArgb();
            // With no region selected, the stored region code is left unchanged.
            if (this.cboregionList.SelectedItem != null)
            {
                this.editDateList.LaenderRegionCode = ((Region)this.cboregionList.SelectedItem).RegionCode;
            }
            // Persists here only when the constructor was asked to save immediately.
            if (this.hierSofortSpeichern == true)
            {
                Facade.Instance.SetDateList(this.editDateList);
            }
            DialogResult = true;
            Close();
        }

        private void lstDateBarItems_Header_Click(object sender, RoutedEventArgs e)
        {
            
        }
        /// <summary>
        /// Edit and delete are enabled only while at least one range is selected.
        /// </summary>
        private void lstDateBarItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.lstDateBarItems.SelectedItems.Count > 0)
            {
                this.btnEditDateBarItem.IsEnabled = true;
                this.btnDeleteDateBarItem.IsEnabled = true;
            }
            else
            {
                this.btnEditDateBarItem.IsEnabled = false;
                this.btnDeleteDateBarItem.IsEnabled = false;
            }
        }

        /// <summary>
        /// Each text change refreshes the preview and replaces the red error border with the
        /// style's normal border colour.
        /// </summary>
        private void txtDateBarName_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.SetPreviewLabel();
            this.txtDateBarName.BorderThickness = new Thickness(1);
            this.txtDateBarName.BorderBrush = new SolidColorBrush((System.Windows.Media.Color)FindResource("TextBoxStyleNo1BorderBrush"));
            this.isSomethingChanged = true;
        }

        private void SetDateBarItemsList()
        {
            // Clearing ItemsSource first forces a rebuild, because assigning the same collection
            // instance again would not count as a change.
            this.lstDateBarItems.ItemsSource = null;
            this.lstDateBarItems.ItemsSource = this.rangeList;
        }

        /// <summary>
        /// Opens the same range dialog as the edit button, but leaves isSomethingChanged untouched.
        /// </summary>
        private void lstDateBarItems_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.lstDateBarItems.SelectedItems.Count == 0)
            {
                return;
            }
            CalendarDateRange selectedRange = (CalendarDateRange)this.lstDateBarItems.SelectedItems[0];
            WndCalendarDateRange rangeDialog = new WndCalendarDateRange(selectedRange, this.editDateList, false, false)
            {
                Owner = Window.GetWindow(this)
            };
            rangeDialog.ShowDialog();
            if (rangeDialog.DialogResult == true)
            {
                this.rangeList = this.editDateList.Ranges;
                SetDateBarItemsList();
            }
        }

        /// <summary>
        /// Choosing a country replaces the region list with that country's regions and preselects
        /// the first one.
        /// </summary>
        private void cboLandList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cboregionList.ItemsSource = null;
            Land land = (Land)this.cboLandList.SelectedItem;
            this.cboregionList.ItemsSource = land.Regions;
            this.cboregionList.SelectedIndex = 0;
            this.isSomethingChanged = true;
        }

        private void cboregionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.isSomethingChanged = true;
        }
    }
}
