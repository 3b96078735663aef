/*
 * Three WPF user controls. IntervalPicker holds an IntervalObject through a dependency property,
 * collapses its option panels according to boolean flags when it loads, and passes the object's
 * type-change notifications on to its own listeners. ControlListOfUsers is a draggable floating
 * panel. Each time it becomes visible it loads the deleted users from Facade and filters them by
 * the search text, and it restores the checked users. It raises IsSelectedUsers when it closes,
 * with isClickApply and listRestoredDeletedUser telling the host what happened. ControlNewYearData
 * is a draggable year picker that steps over years already present in the employee window's
 * vacation data, and it reports through ListUserIsSet. Both floating controls attach their drag
 * handlers only once, on the first visibility change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq;
using System.Windows.Markup;
using System.Collections.ObjectModel;
using QuavaTor.Services;
using QuavaTor.Businnes;
using EvroLor.Utils;
using Exception = System.Exception;
using MessageBox = System.Windows.MessageBox;

namespace QuavaTor.MWTabs.Tools
{
    /// <summary>
    /// Interaction logic for IntervalPicker.xaml
    /// </summary>
    public partial class IntervalPicker : UserControl
    {
        /// <summary>
        /// Backed by IntervalProperty so it can be bound from XAML. If it is still null when Loaded
        /// fires, the control neither forwards events nor hides any panel.
        /// </summary>
        public EvroLor.Utils.IntervalObject Interval
        {
            get { return (EvroLor.Utils.IntervalObject)this.GetValue(IntervalProperty); }
            set { this.SetValue(IntervalProperty, value); }
        }

        /// <summary>
        /// Registered without metadata, so there is no default value and no change callback. A
        /// value assigned after Loaded is never subscribed to.
        /// </summary>
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(EvroLor.Utils.IntervalObject), typeof(IntervalPicker));

        /// <summary>
        /// Raised each time the bound IntervalObject raises its own IntervalTypChanged. The sender
        /// is passed through and the args are always null.
        /// </summary>
        public event SelectionChangedEventHandler IntervalTypChanged;
        /// <summary>
        /// These flags are read only inside UserControl_Loaded, so they must be set before the
        /// control loads, for example in XAML. False collapses the matching panel, and later
        /// changes have no effect.
        /// </summary>
        public bool IsSofortVisible { get; set; } = true;
        public bool IsEinmalVisible { get; set; } = true;
        public bool IsTaglichVisible { get; set; } = true;
        public bool IsWochentlichVisible { get; set; } = true;
        public bool IsMonatlichVisible { get; set; } = true;
        public bool IsJahrlichVisible { get; set; } = true;

        public IntervalPicker()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The null check comes first, so when Interval is missing the visibility flags are ignored
        /// as well as the event wiring.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (Interval == null)
                return;

            // The lambda discards the IntervalObject's own event arguments and forwards only the
            // sender.
            Interval.IntervalTypChanged += (s, args) => Interval_IntervalTypChanged(s, null);

            if (!IsSofortVisible)
                panelSofort.Visibility = Visibility.Collapsed;
            if (!IsEinmalVisible)
                panelEinmal.Visibility = Visibility.Collapsed;
            if (!IsTaglichVisible)
                panelTaglich.Visibility = Visibility.Collapsed;
            if (!IsWochentlichVisible)
                panelWochentlich.Visibility = Visibility.Collapsed;
            if (!IsMonatlichVisible)
                panelMonatlich.Visibility = Visibility.Collapsed;
            if (!IsJahrlichVisible)
                panelJahrlich.Visibility = Visibility.Collapsed;
        }

        private void Interval_IntervalTypChanged(object sender, SelectionChangedEventArgs e)
        {


            // Copying the delegate to a local before the null test means a handler that
            // unsubscribes between the test and the call cannot cause a null invocation.
            SelectionChangedEventHandler temp = IntervalTypChanged;
            if (temp != null)
                temp(sender, null);
        }
    }



    public partial class ControlListOfUsers : UserControl
    {
        /// <summary>
        /// Set in the constructor from Application.Current.MainWindow. The IsLanguageEditMode
        /// getter reads through it, so the main window must be a MainWindow when this control is
        /// created.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// FirstXPos and FirstYPos hold the pointer offset inside floatingControl at mouse-down.
        /// Subtracting them while dragging keeps the grabbed point under the cursor.
        /// </summary>
        private double FirstXPos;
        private double FirstYPos;
        private bool controlIsMoving;
        /// <summary>
        /// Set to true only by the Speichern handler and reset on every show and every reload. The
        /// host reads it after IsSelectedUsers to tell applying from cancelling.
        /// </summary>
        public bool isClickApply = false;
        /// <summary>
        /// Unfiltered result of GetDeletedUserList. It is replaced by a new collection on each
        /// reload.
        /// </summary>
        private ObservableCollection<AbsenceUser> listDeletedUserVorFiltern = new ObservableCollection<AbsenceUser>();
        /// <summary>
        /// Filtered list bound to lstUserList. The same instance is cleared and refilled by
        /// MitarbeiterListeFilter, so the ObservableCollection notifies the list box.
        /// </summary>
        private ObservableCollection<AbsenceUser> listDeletedUser = new ObservableCollection<AbsenceUser>();
        /// <summary>
        /// Users restored by the last Speichern click, taken from the filtered list.
        /// </summary>
        public List<AbsenceUser> listRestoredDeletedUser = new List<AbsenceUser>();


        /// <summary>
        /// Raised by closeControl on the apply path and on the cancel path alike, with null args.
        /// </summary>
        public event RoutedEventHandler IsSelectedUsers;

        public ControlListOfUsers()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Guards the one-time setup in UserControl_IsVisibleChanged.
        /// </summary>
        private bool onlyOneLoad = true;
        /// <summary>
        /// The first visibility change in either direction attaches the drag handlers and applies
        /// the language edit mode. Each change to visible then reloads the deleted users, reapplies
        /// the current search text and clears the previous restore result.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {

                if (onlyOneLoad == true)
                {
                    onlyOneLoad = false;
                    SetFloatingControl();
                    this.IsLanguageEditMode = mainWindow.IsLanguageEditMode;
                }
                if ((bool)e.NewValue)
                {
                    listDeletedUserVorFiltern.Clear();
                    listRestoredDeletedUser.Clear();
                    this.isClickApply = false;

                    listDeletedUserVorFiltern = Facade.Instance.GetDeletedUserList();
                    MitarbeiterListeFilter();

                    this.lstUserList.ItemsSource = listDeletedUser;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void closeControl()
        {
            RoutedEventHandler temp = IsSelectedUsers;
            if (temp != null)
                temp(this, null);
        }

        /// <summary>
        /// The getter always returns the main window's current value, not the last value set. The
        /// setter applies the visibility to every ButtonLanguageEdit among the logical children and
        /// to the two named restore buttons.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get
            {
                return mainWindow.IsLanguageEditMode;
            }
            set
            {
                foreach (var item in Services.GUIServices.GetLogicalChildCollection<Evrolor.WPF.Controls.ButtonLanguageEdit>(this))
                    item.Visibility = value;

                this.btnRestoreHiddeenUserListName.Visibility = value;
                this.btnRestoreHiddeenUserListAbteilungg.Visibility = value;
            }
        }

        /// <summary>
        /// Opens AbteilungsAuswahl with the selected user's ID and org unit ID, which requires
        /// user.OrgUnit to be non-null. Only a confirmed dialog reloads the list and selects that
        /// user again.
        /// </summary>
        private void btnAbteilungZuordnen_Click(object sender, RoutedEventArgs e)
        {

            var user = (AbsenceUser)lstUserList.SelectedItem;
            if (user == null)
                return;


            AbteilungsAuswahl abteilungsAuswahl = new AbteilungsAuswahl() { UserID = user.ID, OrgUnitID = user.OrgUnit.ID };

            abteilungsAuswahl.ShowDialog();

            if (abteilungsAuswahl.DialogResult == true)
            {
                listDeletedUserVorFiltern.Clear();
                listRestoredDeletedUser.Clear();
                this.isClickApply = false;

                listDeletedUserVorFiltern = Facade.Instance.GetDeletedUserList();
                MitarbeiterListeFilter();

                this.lstUserList.ItemsSource = listDeletedUser;

                // The user is located again by ID rather than by the old object reference, because
                // the list has just been refilled from a fresh Facade call.
                var index = listDeletedUser.ToList().FindIndex(x => x.ID == user.ID);
                lstUserList.SelectedItem = lstUserList.Items.GetItemAt(index);
            }

        }

        private void btnAbbrechenFloating_Click(object sender, RoutedEventArgs e)
        {
            using (Evrolor.Common.WPF.WaitCursor waitCursor = new Evrolor.Common.WPF.WaitCursor())
            {
                closeControl();
            }
        }
        /// <summary>
        /// Opens the language editor for the key held in the button's Tag only when
        /// onloneEditLanguagWnd is 0. Otherwise it shows an information message instead.
        /// </summary>
        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            if (Evrolor.Common.Core.Zeiterfassung.UserSettings.onloneEditLanguagWnd == 0)
            {
                var wndSprache = new BearbeitenSprache((string)(sender as Evrolor.WPF.Controls.ButtonLanguageEdit).Tag);
                wndSprache.ShowDialog();
            }
            else
            {
                MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #region kontrolelement verschieben
        /// <summary>
        /// Restores the users whose checkboxes are found checked in lstUserList's visual tree. Each
        /// checkbox Tag is parsed from its text as a ulong user ID.
        /// </summary>
        private void btnSpeichernMitarbeiter_Click(object sender, RoutedEventArgs e)
        {
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                ulong idUser;
                foreach (CheckBox checkBox in Services.GUIServices.FindVisualChildren<CheckBox>(lstUserList))
                {
                    if (checkBox.IsChecked == true)
                    {
                        idUser = ulong.Parse(checkBox.Tag.ToString());
                        Facade.Instance.RestorDeletedUser(idUser);
                        // Every entry of the filtered list with that ID is added, so the restored
                        // list mirrors whatever the filtered list holds.
                        foreach (var user in listDeletedUser)
                        {
                            if (idUser == user.ID)
                            {
                                listRestoredDeletedUser.Add(user);
                            }
                        }
                    }
                }
                // Set before closeControl so that IsSelectedUsers handlers already see the apply
                // state.
                isClickApply = true;
                closeControl();
            }
        }

        /// <summary>
        /// Moves the panel only while the left button is down and a drag began on the title. The
        /// new position is clamped to the canvas. For example, with a canvas 800 wide, a panel 300
        /// wide, the cursor at x 650 and FirstXPos 50, the raw 600 exceeds 500 and is clamped to
        /// 500.
        /// </summary>
        private void FloatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && controlIsMoving == true)
            {
                double NewXPos = e.GetPosition(canvasMitarbeiterauswahl).X - FirstXPos;
                double NewYPos = e.GetPosition(canvasMitarbeiterauswahl).Y - FirstYPos;
                if (NewXPos < 0)
                {
                    NewXPos = 0;
                }
                if (NewYPos < 0)
                {
                    NewYPos = 0;
                }
                if (NewXPos > (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth))
                {
                    NewXPos = (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth);
                }
                if (NewYPos > (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight))
                {
                    NewYPos = (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight);
                }
                floatingControl.SetValue(Canvas.LeftProperty, NewXPos);
                floatingControl.SetValue(Canvas.TopProperty, NewYPos);
            }
        }

        /// <summary>
        /// Attached only to the title bar in SetFloatingControl, so a drag can start only there.
        /// </summary>
        private void FloatingControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FirstXPos = e.GetPosition(floatingControl).X;
            FirstYPos = e.GetPosition(floatingControl).Y;
            controlIsMoving = true;
        }

        private void FloatingControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }

        /// <summary>
        /// Handlers are attached in code. The move handler sits on the whole canvas, so the panel
        /// keeps following the pointer even after it leaves the panel. A drag ends on mouse-up over
        /// the panel or on pressing the close button.
        /// </summary>
        private void SetFloatingControl()
        {
            titleFloatingControl.PreviewMouseLeftButtonDown += FloatingControl_PreviewMouseLeftButtonDown;
            btnClose.PreviewMouseLeftButtonDown += btnClose_PreviewMouseLeftButtonDown;
            canvasMitarbeiterauswahl.PreviewMouseMove += FloatingControl_MouseMove;
            floatingControl.PreviewMouseLeftButtonUp += FloatingControl_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Clears the drag flag so that pressing the close button does not leave a drag running.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }
        #endregion

        #region Suchfunktion
        private void btnSuchen_Click(object sender, RoutedEventArgs e)
        {
            MitarbeiterListeFilter();
        }

        /// <summary>
        /// Rebuilds the bound list from the unfiltered list, keeping each user for whom ContainsAny
        /// of the search text and the full name returns true.
        /// </summary>
        private void MitarbeiterListeFilter()
        {
            listDeletedUser.Clear();
            foreach (var item in listDeletedUserVorFiltern)
            {
                if (Services.VariousServices.ContainsAny(txtSuche.Text, item.UserFullName) == true)
                {
                    listDeletedUser.Add(item);
                }
            }
        }

        /// <summary>
        /// Filters again only when there was text to clear, because otherwise the list is
        /// unchanged.
        /// </summary>
        private void btnSuchenReset_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(txtSuche.Text))
            {
                txtSuche.Text = string.Empty;
                MitarbeiterListeFilter();
            }
        }

        /// <summary>
        /// Applies the filter when Tab is released in the search box.
        /// </summary>
        private void TextBlock_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab)
            {
                MitarbeiterListeFilter();
            }
        }
        #endregion

        /// <summary>
        /// Allows department assignment only while a user is selected.
        /// </summary>
        private void lstUserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstUserList.SelectedItem != null)
            {
                btnAbteilungZuordnen.IsEnabled = true;
            }
            else
            {
                btnAbteilungZuordnen.IsEnabled = false;
            }
        }

        /// <summary>
        /// Unboxes Tag directly as a ulong, so Tag must hold a boxed ulong here. Clicking a
        /// checkbox also selects its user's row, which enables btnAbteilungZuordnen.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var id = (ulong)((CheckBox)sender).Tag;
            foreach (AbsenceUser absenceUser in this.lstUserList.Items)
            {
                if (absenceUser.ID == id)
                {
                    this.lstUserList.SelectedItem = absenceUser;
                    break;
                }
            }

        }
    }

    public partial class ControlNewYearData : UserControl
    {
        /// <summary>
        /// The last WndMitarbeiter found among the open windows at construction. If none is open it
        /// stays null, and the year collision check is skipped.
        /// </summary>
        private WndMitarbeiter mitarbeiterWindow;
        private double FirstXPos;
        private double FirstYPos;
        private bool controlIsMoving;
        /// <summary>
        /// Holds the picked year after Übernehmen and 0 after Abbrechen.
        /// </summary>
        private int _year;

        public event RoutedEventHandler ListUserIsSet;
        /// <summary>
        /// The setter stores the value and also pushes it into the numeric field.
        /// </summary>
        public int Year
        {
            get
            {
                return _year;
            }
            set
            {
                this._year = value;
                this.numericUpDownYear.Value = this._year;
            }
        }

        private bool onlyOneLoad = true;
        public ControlNewYearData()
        {
            InitializeComponent();

            foreach (Window window in Application.Current.Windows.OfType<WndMitarbeiter>())
            {
                mitarbeiterWindow = (WndMitarbeiter)window;
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Reads the nullable Value without checking for null before closing.
        /// </summary>
        private void bntUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            this._year = (int)this.numericUpDownYear.Value.Value;
            closeControl();
        }

        private void btnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            this._year = 0;
            closeControl();
        }

        /// <summary>
        /// Performs only the one-time drag setup. Unlike ControlListOfUsers, it loads no data when
        /// shown.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (onlyOneLoad == true)
            {
                onlyOneLoad = false;
                SetFloatingControl();
            }
        }

        private void closeControl()
        {
            RoutedEventHandler temp = ListUserIsSet;
            if (temp != null)
                temp(this, null);
        }

        private void FloatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && controlIsMoving == true)
            {
                double NewXPos = e.GetPosition(canvasMitarbeiterauswahl).X - FirstXPos;
                double NewYPos = e.GetPosition(canvasMitarbeiterauswahl).Y - FirstYPos;
                if (NewXPos < 0)
                {
                    NewXPos = 0;
                }
                if (NewYPos < 0)
                {
                    NewYPos = 0;
                }
                if (NewXPos > (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth))
                {
                    NewXPos = (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth);
                }
                if (NewYPos > (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight))
                {
                    NewYPos = (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight);
                }
                floatingControl.SetValue(Canvas.LeftProperty, NewXPos);
                floatingControl.SetValue(Canvas.TopProperty, NewYPos);
            }
        }

        private void FloatingControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FirstXPos = e.GetPosition(floatingControl).X;
            FirstYPos = e.GetPosition(floatingControl).Y;
            controlIsMoving = true;
        }

        private void FloatingControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }

        private void SetFloatingControl()
        {
            titleFloatingControl.PreviewMouseLeftButtonDown += FloatingControl_PreviewMouseLeftButtonDown;
            btnClose.PreviewMouseLeftButtonDown += btnClose_PreviewMouseLeftButtonDown;
            canvasMitarbeiterauswahl.PreviewMouseMove += FloatingControl_MouseMove;
            floatingControl.PreviewMouseLeftButtonUp += FloatingControl_PreviewMouseLeftButtonUp;
        }

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }

        /// <summary>
        /// Closes without touching _year, so Year keeps its last value rather than becoming 0.
        /// </summary>
        private void btnAbbrechenFloating_Click(object sender, RoutedEventArgs e)
        {
            closeControl();
        }

        /// <summary>
        /// Last year accepted as free. It starts at 0 until the first free value is seen.
        /// </summary>
        private int oldSelectYear;
        /// <summary>
        /// Keeps the numeric field off years already listed in listUserVacationData. A taken year
        /// reached by stepping up moves one further up. For example, with 2024 taken and old 2023,
        /// selecting 2024 writes 2025. A taken year reached by stepping down moves one lower,
        /// unless it is at or below MinValue, in which case the field reverts to oldSelectYear.
        /// </summary>
        private void numericUpDownYear_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            bool isFree = true;
            if (mitarbeiterWindow != null)
            {
                foreach (EvroLor.Utils.VacationYearStatisticsVM item in mitarbeiterWindow.SpeichernMitarbeiter.listUserVacationData)
                {
                    if (this.numericUpDownYear.Value == item.YearNumber)
                    {
                        isFree=false;
                        break;
                    }
                }

                if (isFree == false)
                {
                    if (this.numericUpDownYear.Value > oldSelectYear)
                    {
                        this.numericUpDownYear.Value = this.numericUpDownYear.Value + 1;
                    }
                    else if(this.numericUpDownYear.Value <= this.numericUpDownYear.MinValue)
                    {
                        this.numericUpDownYear.Value = oldSelectYear;
                    }
                    else
                    {
                        this.numericUpDownYear.Value = this.numericUpDownYear.Value - 1;
                    }
                }
                else
                {
                    // Only free years are recorded, so the direction test always compares against
                    // a year that is not taken.
                    oldSelectYear = (int)this.numericUpDownYear.Value;
                }
            }
        }
    }

}
