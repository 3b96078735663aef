/*
 * A user control that shows a tree of authorised organisational units and their employees,
 * filtered by a search text, inside a panel the user can drag around a canvas. On its first
 * visibility change it loads the units, fills them with users and builds the tree. Each time it
 * becomes visible it disables the users in BusyUserIDList and rebuilds the tree. Choosing an
 * employee loads that Mitarbeiter and either opens WndExtendedNotificationRules modally or
 * finishes at once. Finishing, cancelling or the rules window closing all raise ListUserIsSet
 * through closeControl.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using EvroLor.Common;
using EvroLor.UserManagement;
using Evrolor.Common;
using Evrolor.Common.WPF;
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using QuavaTor.Services;

namespace QuavaTor.MWTabs.Tools
{
    /// <summary>
    ///     Interaktionslogik für ControlSelectUsersRules.xaml
    /// </summary>
    public partial class ControlSelectUsersRules
    {
#region Properties

        /// <summary>
        /// Set with an "as" cast in the constructor, so it is null when the application's main
        /// window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow;
        public event RoutedEventHandler ListUserIsSet;
        public event RoutedEventHandler NewOpenUserControl;
        /// <summary>
        /// Mouse offset inside floatingControl at the moment of the press. The drag subtracts it so
        /// the panel keeps its grip point instead of jumping its corner to the cursor.
        /// </summary>
        private double FirstXPos;
        private double FirstYPos;
        private bool controlIsMoving;

        /// <summary>
        /// The setter stores nothing. It only pushes the value to every ButtonLanguageEdit among
        /// the logical children, while the getter always reads the main window's value.
        /// </summary>
        public Visibility IsLanguageEditMode
        {
            get
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return Visibility.Collapsed;
                }
                return mainWindow.IsLanguageEditMode;
            }
            set
            {
                var alleBtn = GUIServices.GetLogicalChildCollection<ButtonLanguageEdit>(this);
                foreach (var b in alleBtn)
                {
                    b.Visibility = value;
                }
            }
        }

        /// <summary>
        /// Set by the apply button so the selection handler reads the tree's SelectedItem instead
        /// of the sender's header. It is reset on every visibility change.
        /// </summary>
        private bool isClickApply;

        private OrganisationalUnitList _authOrgUnits = new OrganisationalUnitList();
        private OrgUnitVM _authOrgUnitsVM;


        /// <summary>
        /// Write-only. When false, choosing an employee calls closeControl directly instead of
        /// opening the rules window.
        /// </summary>
        public bool OpenChildWindowIsTrue
        {
            set { _openChildWindowIsTrue = value; }
        }

        private Mitarbeiter selectedUser = new Mitarbeiter();
        private WndExtendedNotificationRules fensterExtendedNotificationRules;

        public Mitarbeiter SelectedUser
        {
            get { return selectedUser; }
            set { selectedUser = value; }
        }

        /// <summary>
        /// Passed to VariousServices.SetDisableForBusyUser each time the control becomes visible.
        /// </summary>
        public List<ulong> BusyUserIDList = new List<ulong>();
        /// <summary>
        /// Holds the rule taken from the rules window when it closes, and is set to null on cancel.
        /// </summary>
        public ExtendedNotificationRuleVM ruleVM;

        #endregion

        #region Constructors

        public ControlSelectUsersRules()
        {
            InitializeComponent();
            this.mainWindow = Application.Current.MainWindow as MainWindow;
        }

        #endregion

        #region UI events

        /// <summary>
        /// Guards the one-time load, so data is fetched and drag handlers are attached only once.
        /// </summary>
        private bool onlyOneLoad = true;
        private bool _openChildWindowIsTrue = true;

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (onlyOneLoad)
            {
                using (new WaitCursor())
                {
                    onlyOneLoad = false;
                    this.SetFloatingControl();
                    _authOrgUnits = Facade.Instance.GetAuthOrgUnits(true);
                    _authOrgUnitsVM = VariousServices.GetTreeOrgUnitVM(this._authOrgUnits);
                    VariousServices.FillWithUsers(_authOrgUnitsVM, mainWindow.showDeactivated, false, false);
                    RefreshList();
                    this.IsLanguageEditMode = mainWindow.IsLanguageEditMode;
                }
            }

            // Hiding the control closes an open rules window. Its Closed handler then re-enables
            // this control and raises ListUserIsSet.
            if ((bool) e.NewValue == false)
            {
                if (this.fensterExtendedNotificationRules != null)
                {
                    this.fensterExtendedNotificationRules.Close( );
                }

            }

            // NewOpenUserControl is raised before the busy users are disabled and the tree is
            // rebuilt.
            if ((bool)e.NewValue)
            {
                NewOpenUserControl?.Invoke(this, null);
                _authOrgUnitsVM = VariousServices.SetDisableForBusyUser(_authOrgUnitsVM, BusyUserIDList);
                RefreshList();

            }
            this.isClickApply = false;
        }

        #endregion

        #region Floatingcontrol

        private void closeControl()
        {
            this.bntSpeichernFloating.IsEnabled = false;
            ListUserIsSet?.Invoke(this, null);
        }

        /// <summary>
        /// Bewirkt das beim Klicken und halten der Maustaste auf das <see cref="floatingControl"/> moviert werden kann. 
        /// Setzt die Variablen passend zur Mausbewegung
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FloatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            // The position is measured in canvas coordinates minus the grip offset. For example,
            // with the mouse at (250,120) and a grip at (30,10), the panel moves to (220,110).
            if (e.LeftButton == MouseButtonState.Pressed && controlIsMoving)
            {
                double mouseLeft = (e.GetPosition(canvasMitarbeiterauswahl).X - FirstXPos);
                double mouseTop = (e.GetPosition(canvasMitarbeiterauswahl).Y - FirstYPos);

                if (mouseLeft < 0)
                    mouseLeft = 0;

                if (mouseTop < 0)
                    mouseTop = 0;

                // The upper clamps run after the zero clamps. If the canvas is narrower or lower
                // than the panel, the negative upper bound wins.
                if (mouseLeft > (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth))
                    mouseLeft = (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth);

                if (mouseTop > (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight))
                    mouseTop = (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight);

                floatingControl.SetValue(Canvas.LeftProperty, mouseLeft);
                floatingControl.SetValue(Canvas.TopProperty, mouseTop);
            }
        }

        /// <summary>
        /// Speichert die Ausgangsposition in den Variablen 
        /// beim drücken auf die Titelleiste vom <see cref="floatingControl"/>. 
        /// Setzt die Variable controlIsMoving auf true
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FloatingControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Taken relative to floatingControl, not the canvas, because this is the offset the
            // move handler subtracts.
            FirstXPos = e.GetPosition(floatingControl).X;
            FirstYPos = e.GetPosition(floatingControl).Y;
            controlIsMoving = true;
        }

        /// <summary>
        /// Beim Loslassen der Maustaste wird die Variable <see cref="controlIsMoving"/> auf false gesetzt.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FloatingControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }

        /// <summary>
        /// Initialisiert das <see cref="floatingControl"/> mit den passenden Events
        /// </summary>
        private void SetFloatingControl()
        {
            // A drag can only start from the title bar, but movement is tracked on the whole
            // canvas so a fast move past the panel edge keeps dragging. Releasing the button on
            // the panel ends the drag.
            titleFloatingControl.PreviewMouseLeftButtonDown += FloatingControl_PreviewMouseLeftButtonDown;
            btnClose.PreviewMouseLeftButtonDown += btnClose_PreviewMouseLeftButtonDown;
            canvasMitarbeiterauswahl.PreviewMouseMove += FloatingControl_MouseMove;
            floatingControl.PreviewMouseLeftButtonUp += FloatingControl_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Clears the drag flag so a press on the close button does not leave the panel in moving
        /// mode.
        /// </summary>
        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.controlIsMoving = false;
        }


        /// <summary>
        /// Reuses the tree-item path with isClickApply set, so the selection comes from the tree
        /// rather than from the sender.
        /// </summary>
        private void bntSpeichernFloating_Click(object sender, RoutedEventArgs e)
        {
            this.isClickApply = true;
            this.TreeViewItemSelectAndOpenChildWindow(sender, null);
        }

        /// <summary>
        /// Clears both results before raising ListUserIsSet, so a cancel leaves SelectedUser and
        /// ruleVM null.
        /// </summary>
        private void btnAbbrechenFloating_Click(object sender, RoutedEventArgs e)
        {
            this.selectedUser = null;
            ruleVM = null;
            this.closeControl();
        }

        private void mybtnBezeihnung_myClick(object sender, RoutedEventArgs e)
        {
            // The editor opens only when UserSettings.onloneEditLanguagWnd is 0, and the button's
            // Tag is passed as the text key. Any other value shows an information message instead.
            if (UserSettings.onloneEditLanguagWnd == 0)
            {
               BearbeitenSprache s = new BearbeitenSprache((string)((Evrolor.WPF.Controls.ButtonLanguageEdit)(sender)).Tag);
               s.ShowDialog();
            }
            else {
                System.Windows.MessageBox.Show(Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnen"), Evrolor.Suite.Core.Services.SuiteI18N.Res("DialogAbteilungMsgEinFensteroffnenTitle"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Called with a TreeViewItem sender from the tree, or from the apply button with a null
        /// event argument. In the apply case the sender is the button, which is why isClickApply
        /// decides where the node is read.
        /// </summary>
        private void TreeViewItemSelectAndOpenChildWindow(object sender, MouseButtonEventArgs e)
        {
            OrgUnitVM SelectedUserVM;

            //Wenn der Datensatz übernommen wird 
            if (this.isClickApply)
            {
                SelectedUserVM = (OrgUnitVM) this.tvAbteilungUndUser.SelectedItem;
            }
            else
            {
                SelectedUserVM = (OrgUnitVM) ((TreeViewItem) sender).Header;
            }

            // Department nodes are ignored, so the method does nothing unless an employee is
            // chosen.
            if ((SelectedUserVM.TypeNode == NodeType.Mitarbeiter))
            {
                ulong selID = SelectedUserVM.UserID;

                selectedUser = Facade.Instance.GetMitarbeiter(selID, false, false, false);

                if (this._openChildWindowIsTrue)
                {
                    fensterExtendedNotificationRules = new WndExtendedNotificationRules(selID);
                    fensterExtendedNotificationRules.Closed += fensterExtendedNotificationRules_Closed;
                    // The control stays disabled while the modal window is shown and is re-enabled
                    // only in the Closed handler.
                    this.IsEnabled = false;
                    fensterExtendedNotificationRules.ShowDialog();
                }
                else
                {
                    this.closeControl();
                }
            }
        }

        /// <summary>
        /// Runs whenever the rules window closes, including when hiding this control closes it.
        /// selectedUser is cleared here, so after the window path only ruleVM carries a result.
        /// </summary>
        void fensterExtendedNotificationRules_Closed(object sender, EventArgs e)
        {
            this.selectedUser = null;
            this.IsEnabled = true;
            this.ruleVM = fensterExtendedNotificationRules.ruleVM;
            this.closeControl();
        }

        private void tvAbteilungUndUser_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Keeps apply enabled only while an employee node is selected. Clearing the selection
            // or selecting a department disables it.
            if (this.tvAbteilungUndUser.SelectedItem != null && ((OrgUnitVM)this.tvAbteilungUndUser.SelectedItem).TypeNode == NodeType.Mitarbeiter)
            {
                bntSpeichernFloating.IsEnabled = true;
            }
            else
            {
                bntSpeichernFloating.IsEnabled = false;
            }
        }

        #endregion

        /// <summary>
        /// The filter runs depth first, so each department's children are set before the department
        /// is decided. A department stays visible only if at least one direct child is visible.
        /// Employees are shown when VariousServices.ContainsAny matches the search text against
        /// FullName. The visibility of the node passed in is never changed.
        /// </summary>
        public void MitarbeiterListeFilter(OrgUnitVM authOrgUnitsVM)
        {
            foreach (var item in authOrgUnitsVM.vmOrgUnits)
            {
                if (item.TypeNode == NodeType.Abteilung)
                {
                    MitarbeiterListeFilter(item);
                    // The department is hidden first and then shown again on the first visible
                    // child. A department holding only hidden subdepartments therefore ends up
                    // collapsed.
                    item.Visibility = Visibility.Collapsed;
                    foreach (var itemOrgUn in item.vmOrgUnits)
                    {
                        if (itemOrgUn.Visibility == Visibility.Visible)
                        {
                            item.Visibility = Visibility.Visible;
                            break;
                        }
                    }
                    continue;
                }
                else
                {
                    if (VariousServices.ContainsAny(this.txtSearch.Text, item.FullName))
                    {
                        item.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        item.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        private void RefreshList()
        {
            using (new WaitCursor())
            {
                // The filter is applied to the view models before the root is added back. Clearing
                // and re-adding the single root makes the tree rebuild its items with the new
                // visibility.
                this.MitarbeiterListeFilter(this._authOrgUnitsVM);
                this.tvAbteilungUndUser.Items.Clear();
                this.tvAbteilungUndUser.Items.Add(this._authOrgUnitsVM);
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshList();
        }


        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // A blank search box is left untouched and the tree is not rebuilt.
            if (!string.IsNullOrWhiteSpace(this.txtSearch.Text))
            {
                this.txtSearch.Text = string.Empty;
                this.RefreshList();
            }

        }

        private void txtSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key triggers a search, so typing alone does not filter.
            if (e.Key == Key.Return)
            {
                this.RefreshList();
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // In the designer the handler returns early. Any exception from the check is
                // logged rather than thrown.
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
            }
            catch ( Exception ex )
            {
                EvroLor.Utils.Data.BL.AppLogManager.Error( ex );
            }
        }
    }
}
