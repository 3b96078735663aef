/*
 * Shows a tree of organisational units in a panel that the user can drag around a canvas, and
 * tells the host which unit was chosen. The first time the control becomes visible, it wires the
 * drag handlers and loads the authorised units into the tree. On every show, it syncs the chosen
 * unit and the button's state with the tree's selection. Confirming keeps the selection and
 * cancelling clears it; both raise IsSelectedUnit so the host can read selectedUnitVM.
 */
using EvroLor.Common;
using Evrolor.Common.WPF;
using EvroLor.UserManagement;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor.MWTabs.Tools
{
    public partial class ControlSelectUnit : UserControl
    {
        // needed for dragging floating control
        private double FirstXPos = 0;

        /// <summary>
        /// Together with FirstXPos, this holds the pointer's offset inside the panel at press time,
        /// which moves subtract so the panel keeps its grip point instead of jumping to the
        /// pointer.
        /// </summary>
        private double FirstYPos = 0;
        /// <summary>
        /// Set by a press on the title and cleared on release or on a close-button press; the panel
        /// follows the mouse only while this is true.
        /// </summary>
        private bool controlIsMoving = false;

        private bool onlyOneLoad = true;
        private OrganisationalUnitList _authOrgUnits = new OrganisationalUnitList();
        private OrgUnitVM _authOrgUnitsVM;
        public OrgUnitVM selectedUnitVM;

        /// <summary>
        /// Raised with null arguments for both confirm and cancel, so handlers tell them apart by
        /// whether selectedUnitVM is null.
        /// </summary>
        public event RoutedEventHandler IsSelectedUnit;

        public ControlSelectUnit()
        {
            this.InitializeComponent();
        }

        private void tvAbteilung_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (tvAbteilung.SelectedItem != null)
            {
                selectedUnitVM = (OrgUnitVM)tvAbteilung.SelectedItem;
                bntSprechenFloating.IsEnabled = true;
            }
            else
            {
                selectedUnitVM = null;
                bntSprechenFloating.IsEnabled = false;
            }
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (onlyOneLoad)
            {
                using (new WaitCursor())
                {
                    // Cleared first so the handlers are added and the tree filled only once; later
                    // shows would otherwise stack duplicate handlers and roots. A load that throws
                    // is not retried.
                    onlyOneLoad = false;
                    SetFloatingControl();
                    _authOrgUnits = Businnes.Facade.Instance.GetAuthOrgUnits(true);
                    _authOrgUnitsVM = Services.VariousServices.GetTreeOrgUnitVM(_authOrgUnits);
                    // The tree gets a single root item built from the authorised units.
                    tvAbteilung.Items.Add(_authOrgUnitsVM);
                }
            }
            if (IsVisible)
            {
                // On each show, the choice and OK follow the unit highlighted in the tree, so OK
                // is off while no unit is chosen, also after a cancel.
                selectedUnitVM = tvAbteilung.SelectedItem as OrgUnitVM;
                bntSprechenFloating.IsEnabled = selectedUnitVM != null;
            }
        }

        private void closeControl()
        {
            bntSprechenFloating.IsEnabled = selectedUnitVM != null;
            if (IsSelectedUnit != null)
            {
                IsSelectedUnit(this, null);
            }
        }

        private void FloatingControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && controlIsMoving)
            {
                // Example: pressed at (30,10) inside the panel, pointer now at (200,150) on the
                // canvas, so the panel's top-left goes to (170,140).
                double XPos = e.GetPosition(canvasMitarbeiterauswahl).X - FirstXPos;
                double YPos = e.GetPosition(canvasMitarbeiterauswahl).Y - FirstYPos;
                if (XPos < 0)
                { XPos = 0; }

                if (YPos < 0)
                { YPos = 0; }

                // Clamps the right and bottom edges: a canvas 800 wide and a panel 300 wide give a
                // Left of at most 500. These checks run after the zero clamps, so a panel larger
                // than the canvas ends at a negative position.
                if (XPos > (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth))
                { XPos = (canvasMitarbeiterauswahl.ActualWidth - floatingControl.ActualWidth); }
                if (YPos > (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight))
                { YPos = (canvasMitarbeiterauswahl.ActualHeight - floatingControl.ActualHeight); }

                floatingControl.SetValue(Canvas.LeftProperty, XPos);
                floatingControl.SetValue(Canvas.TopProperty, YPos);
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
            // Define Events for Moving
            titleFloatingControl.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(FloatingControl_PreviewMouseLeftButtonDown);
            // A press on the close button clears the moving flag, so it leaves no drag active.
            btnClose.PreviewMouseLeftButtonDown += btnClose_PreviewMouseLeftButtonDown;
            // Hooked on the canvas rather than the panel, so a fast drag keeps tracking after the
            // pointer leaves the panel but stays on the canvas.
            canvasMitarbeiterauswahl.PreviewMouseMove += new MouseEventHandler(FloatingControl_MouseMove);
            floatingControl.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(FloatingControl_PreviewMouseLeftButtonUp);
        }

        private void btnClose_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            controlIsMoving = false;
        }

        private void bntSprechenFloating_Click(object sender, RoutedEventArgs e)
        {
            closeControl();
        }

        private void btnAbbrechenFloating_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before notifying, so listeners see no unit, and closeControl then disables
            // the button.
            selectedUnitVM = null;
            closeControl();
        }
    }
}
