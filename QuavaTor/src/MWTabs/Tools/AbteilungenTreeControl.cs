using EvroLor.Common;
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using EvroLor.Utils.Data.BL;
using EvroLor.UserManagement;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using Evrolor.Common.WPF;

namespace QuavaTor.MWTabs.Tools
{
    /// <summary>
    /// Interaktionslogik für AbteilungenTreeControl.xaml
    /// </summary>
    public partial class AbteilungenTreeControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Liste alle Inctancen alle AbteilungenTreeControl
        /// </summary>
        static public List<AbteilungenTreeControl> AllInstances = new List<AbteilungenTreeControl>();

        #region Properties

        /// <summary>
        /// Hauptfenster
        /// </summary>
        MainWindow mainWindow;

        /// <summary>
        /// Aktuell ausgewählter Knoten im Baum
        /// </summary>
        private OrgUnitVM selectedNodeVM;

        /// <summary>
        /// SelectedChanged Ereignis der Knoten weiterleiten
        /// </summary>
        public bool IsActivatedSelectedChangeUnitEvent;

        public bool IsDeputySelectDialogParent;

        public CalendarEntry calendarEntry;

        /// <summary>
        /// "Alle anzeigen" Bereich anzeigen
        /// </summary>
        public bool isAnzeigenButtonsVisible;

        /// <summary>
        /// Abteilungsbuttons anzeigen
        /// </summary>
        public EnumButtonsVisible buttonsVisible;

        /// <summary>
        /// nur Zeiterfassung Mitarbeiter holen
        /// </summary>
        public bool nurZeUser;

        /// <summary>
        /// nur Zeiterfassungslose Mitarbeiter holen
        /// </summary>
        public bool nurOhneZeUser;

        /// <summary>
        /// ID von aktuelle angemelete User
        /// </summary>
        public ulong? LoggedUserId { get; set; }

        /// <summary>
        /// Darf dieser User überhaupt was administrieren ?
        /// </summary>
        public bool IsAllowedAccess { get; set; }

        /// <summary>
        /// Darf dieser User eine Abteilung bearbeiten ?
        /// </summary>
        public bool IsAllowedEditUnit { get; set; }

        /// <summary>
        /// Darf dieser User eine neue Abteilung erstellen ?
        /// </summary>
        public bool IsAllowedNewUnit { get; set; }

        /// <summary>
        /// Darf dieser User eine Abteilung löschen ?
        /// </summary>
        public bool IsAllowedDeleteUnit { get; set; }

        /// <summary>
        /// Darf dieser User Arbeiter innerhalb der Abteilung sehen ?
        /// </summary>
        public bool IsAllowedArbeiterInnerhalbAbteilung { get; set; }

        /// <summary>
        /// Nur ein Arbeiter anzeigen. z.B Liste User für FK-Admins, Gruppen-Mitarbeiter_u_Filter
        /// </summary>
        public bool IsOnlyOneUserCheck { get; set; }

        /// <summary>
        /// Ist Abteilungen CheckBoxen sollen angezeigt werden
        /// </summary>
        public bool AbteilungCheckIsVisible { get; set; } = true;

        /// <summary>
        /// Gruppe Id
        /// </summary>
        private ulong gruppeId { get; set; }

        /// <summary>
        /// Current UserId
        /// </summary>
        private ulong currentUserId { get; set; }

        /// <summary>
        /// Status:Alle Anzeigen
        /// </summary>
        public bool? isExpanded = false;

        /// <summary>
        /// Organizational units treeview control
        /// </summary>
        public OrgUnitVM _authOrgUnitsVM { get; set; }

        /// <summary>
        /// zuletzt "Checked" User nodes in Tree
        /// </summary>
        public List<OrgUnitVM> LastCheckedUserdNodeVM { get; set; } = new List<OrgUnitVM>();

        /// <summary>
        /// Aktuelle Auswahl: Einzeln oder Hierarchisch
        /// </summary>
        public EnumAbtAuswahlHierarchisch abtAuswahlHierarchish { get; set; } = EnumAbtAuswahlHierarchisch.NurEineAbteilung;

        /// <summary>
        /// Verwendungsart des Controls
        /// </summary>
        public EnumSelectUnitUserTyp WayUsing = EnumSelectUnitUserTyp.USERS_SELECT;

        /// <summary>
        /// Anzahl der gleichzeitig auswählbaren Mitarbeiter
        /// </summary>
        public int obligatorySelectionNumberUser = 1;
        
        /// <summary>
        /// Raised for IsCheckedChanged of every node. The sender is the node whose check changed.
        /// Subscriber exceptions are logged, not rethrown.
        /// </summary>
        public event RoutedEventHandler CheckedUnitChanged;
        
        public event RoutedEventHandler HierarchicalCheckIsFinished;
        
        /// <summary>
        /// Raised only when IsActivatedSelectedChangeUnitEvent was set before the tree was built.
        /// </summary>
        public event RoutedEventHandler SelectedChanged;

        /// <summary>
        /// Aktiueller Mitarbeiter hat Recht eine Abteilung zu Verwalten
        /// </summary>
        private bool CanUnitAdministrate { get; set; }

        /// <summary>
        /// Abteilung kann gelöscht werden
        /// </summary>
        private bool IsReadyUnitForDelete { get; set; }

        /// <summary>
        /// Ob Abteilungsmanipulationsbuttons angezeigt werden müssen
        /// </summary>
        private bool IsAllowedUnitManipulation { get; set; }

        /// <summary>
        /// Ob Mitarbeiter gebraucht wird
        /// </summary>
        public bool needLoadedMitarbeiter { get; set; }

        /// <summary>
        /// eingestelle LCID
        /// </summary>
        private int actueleLCID { get; set; }

        /// <summary>
        /// abtAuswahlHierarchischVisible ist variable für der Control, auf welchem Tab,je nach Tab, angezeigt werden soll.
        /// </summary>
        public EnumAbtAuswahlHierarchischVisible abtAuswahlHierarchischVisible { get; set; }

        /// <summary>
        /// Usersetting Table hat ander Status
        /// </summary>
        public bool TreeViewStatusFromSQLIsChanged { get; set; }

        /// <summary>
        /// Control Typ
        /// </summary>
        public TreeViewControlTypEnum TreeViewControlTyp { get; set; }

        /// <summary>
        /// TreeView ControlTyp
        /// </summary>
        public string TreeViewEnum
        {
            set
            {
                // A non-numeric value leaves 0, which casts to the enum's zero value. Any integer
                // is cast, even one without a matching member.
                int treeViewEnum = 0;
                int.TryParse(value, out treeViewEnum);
                TreeViewControlTyp = (TreeViewControlTypEnum)treeViewEnum;
            }
        }

        /// <summary>
        /// Abt AuswahlHierarchish Einzeln Abteilung kann ausgewählt werden or Hierarchisch. Default ist Einzeln
        /// </summary>
        public EnumAbtAuswahlHierarchisch AbtAuswahlHierarchish
        {
            get
            {
                return abtAuswahlHierarchish;
            }
            set
            {
                if (abtAuswahlHierarchish != value)
                {
                    abtAuswahlHierarchish = value;
                }
            }
        }
        #endregion

        #region Methoden Konstruktor, Destruktor

        public AbteilungenTreeControl()
        {
            InitializeComponent();
            // The as cast yields null when the application's main window is not a MainWindow.
            // Later members dereference mainWindow.
            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            // Registration is what lets the ...InAllInstances methods reach this tree.
            // UserControl_Unloaded removes it.
            AllInstances.Add(this);
        }

        #endregion


        #region Hilfsmethoden

        /// <summary>
        /// Abteilungsliste holen
        /// </summary>
        /// <param name="userId">aktuellen Userid</param>
        /// <param name="nurZeUser">nur Zeiterfassung Mitarbeiter eingeschaltet sind, holen</param>
        /// <param name="nurOhneZeUser">nur Zeiterfassungslose Mitarbeiter holen</param>
        private void GetabteilungListiFromSQL(ulong userId, bool nurZeUser, bool nurOhneZeUser)
        {
            try
            {
                var orgUnits = Businnes.Facade.Instance.GetAuthOrgUnits();
                _authOrgUnitsVM = null;

                _authOrgUnitsVM = Services.VariousServices.GetTreeOrgUnitVM(orgUnits);

                if (needLoadedMitarbeiter)
                {
                    FillWithUsers(_authOrgUnitsVM, mainWindow.showDeactivated, nurZeUser, nurOhneZeUser);
                    SetVisibleForAllMitarbeiter(_authOrgUnitsVM, IsAllowedArbeiterInnerhalbAbteilung);

                    // In deputy selection the node of the given user is disabled. The TreeViewItem
                    // binds IsEnabled, so that node cannot be picked.
                    if (WayUsing == EnumSelectUnitUserTyp.DEPUTYS_SELECT)
                    {
                        OrgUnitVM currentUserNode = _authOrgUnitsVM.FindUser(userId);
                        if (currentUserNode != null)
                        {
                            currentUserNode.IsEnabled = false;
                        }
                    }
                }
                // The walk is needed only to hide the checkboxes. Visible is the default.
                if (!AbteilungCheckIsVisible)
                {
                    SetVisibleCheckBoxForAbteilung(_authOrgUnitsVM);
                }
                //Alle Anzeigen ein oder Ausklappen
                SetTreeViewExpanded();
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        ///  Alle Anzeigen ein oder Ausklappen - Default ist false
        /// </summary>
        /// <param name="isExpanded"></param>
        public void SetTreeViewExpanded(bool? isExpanded = null)
        {
            // A null argument falls back to the field, and a null field falls back to false,
            // giving collapsed.
            if (!isExpanded.HasValue)
            {
                isExpanded = this.isExpanded ?? false;
            }
            SetTreeViewExpandedRecursive(_authOrgUnitsVM, isExpanded.Value);
        }

        /// <summary>
        /// Rekursive Prozedure, IsExpanded ein oder ausschalten
        /// </summary>
        /// <param name="authOrgUnitsVM">Die Baum Elemente</param>
        /// <param name="isExpanded">true wird ausgelappt; false wird eingelappt</param>
        private void SetTreeViewExpandedRecursive(OrgUnitVM authOrgUnitsVM, bool isExpanded)
        {
            // The root (UnitID 0) is always expanded, whatever isExpanded says. Employee nodes
            // keep their IsExpanded. IsStatusChanged is reset on every node.
            if (authOrgUnitsVM.TypeNode == NodeType.Abteilung && authOrgUnitsVM.UnitID == 0)
            {
                authOrgUnitsVM.IsExpanded = true;
            }
            else if (authOrgUnitsVM.TypeNode == NodeType.Abteilung)
            {
                authOrgUnitsVM.IsExpanded = isExpanded;
            }
            authOrgUnitsVM.IsStatusChanged = false;
            foreach (OrgUnitVM unit in authOrgUnitsVM.vmOrgUnits)
            {
                SetTreeViewExpandedRecursive(unit, isExpanded);
            }
        }

        /// <summary>
        /// Erstelle abhängig von Parameter TreeView
        /// </summary>
        /// <param name="orgUnit"></param>
        /// <param name="abtAuswahlHierarchisch"></param>
        public void FillAuswahlHierarchisch(OrgUnitVM orgUnit, EnumAbtAuswahlHierarchisch abtAuswahlHierarchisch)
        {

            // KeineAbteilung is never stored on a node. Nodes get NurEineAbteilung, and department
            // nodes also lose their checkbox. No branch here sets CheckBoxIsVisibility back to
            // true.
            if (orgUnit.TypeNode == NodeType.Abteilung && abtAuswahlHierarchisch == EnumAbtAuswahlHierarchisch.KeineAbteilung)
            {
                orgUnit.AbtAuswahlHierarchisch = EnumAbtAuswahlHierarchisch.NurEineAbteilung;
                orgUnit.CheckBoxIsVisibility = false;
            }
            else if (abtAuswahlHierarchisch == EnumAbtAuswahlHierarchisch.KeineAbteilung)
            {
                orgUnit.AbtAuswahlHierarchisch = EnumAbtAuswahlHierarchisch.NurEineAbteilung;
            }
            else
            {
                orgUnit.AbtAuswahlHierarchisch = abtAuswahlHierarchisch;
            }

            foreach (OrgUnitVM unit in orgUnit.vmOrgUnits)
            {
                FillAuswahlHierarchisch(unit, abtAuswahlHierarchisch);
            }
        }

        /// <summary>
        /// Set only when AddGruppeAbteilung is called before the tree exists.
        /// </summary>
        private bool IsNeedGruppeAbteilung;
        DateTime gruppeVon;
        DateTime gruppeBis;

        /// <summary>
        /// Neue Abteilungsgruppe hinzufügen
        /// </summary>
        /// <param name="gruppeId">GruppeId</param>
        /// <param name="userId">UserId</param>
        /// <param name="von">Beginn</param>
        /// <param name="bis">Ende</param>
        public void AddGruppeAbteilung(ulong gruppeId, ulong userId, DateTime von, DateTime bis)
        {
            // Deferred call: when the tree is not built yet, the arguments are stored and
            // SetAbteilungList calls this again right after building it.
            if (_authOrgUnitsVM == null)
            {
                IsNeedGruppeAbteilung = true;
                this.gruppeId = gruppeId;
                this.currentUserId = userId;
                this.gruppeVon = von;
                this.gruppeBis = bis;
                return;
            }
            // When the tree already exists and nothing was deferred, the call does nothing. Each
            // deferred request is applied only once.
            if (!IsNeedGruppeAbteilung)
                return;

            var gruppe = Businnes.Facade.Instance.GetGruppe(gruppeId);

            var gruppenMitarbeiter = Businnes.Facade.Instance.ErmittleZugeordneteMitarbeiter(gruppeId);
            new OrgUnitVM(gruppe, gruppenMitarbeiter, _authOrgUnitsVM, von, bis);
            IsNeedGruppeAbteilung = false;
        }

        /// <summary>
        /// Hinzufügung Event_Handler
        /// </summary>
        /// <param name="orgUnit"></param>
        /// <param name="tree"></param>
        public void EventAddDown(OrgUnitVM orgUnit, AbteilungenTreeControl tree)
        {
            orgUnit.IsCheckedChanged += new SelectionChangedEventHandler(tree._authOrgUnitsVM_IsCheckedChanged);
            orgUnit.HierarchicalCheckIsFinished += new SelectionChangedEventHandler(tree._authOrgUnitsVM_HierarchicalCheckIsFinished);
            foreach (OrgUnitVM unit in orgUnit.vmOrgUnits)
            {
                EventAddDown(unit, tree);
            }
        }
        /// <summary>
        /// Hinzufügung Event_Handler SelectedChanged
        /// </summary>
        /// <param name="orgUnit"></param>
        public void SelectedChangedEventAddDown(OrgUnitVM orgUnit)
        {
            orgUnit.SelectedChanged += new SelectionChangedEventHandler(_authOrgUnitsVM_SelectedChanged);
            foreach (OrgUnitVM unit in orgUnit.vmOrgUnits)
            {
                SelectedChangedEventAddDown(unit);
            }
        }

        /// <summary>
        /// Statusändeung soll eingestellt sein, wenn TreeView wieder dargestellt wird
        /// </summary>
        /// <param name="tree">Control</param>
        public void fillTreeViewOfAbteilung(AbteilungenTreeControl tree)
        {
            // The handler is detached while the items are swapped. Clearing and re-adding the root
            // can change the TreeView selection, and the handler would otherwise recompute rights
            // against the transient selection.
            tree.tvAbteilungen.SelectedItemChanged -= new RoutedPropertyChangedEventHandler<object>(tree.tvAbteilungen_SelectedItemChanged);
            tree.tvAbteilungen.Items.Clear();
            tree.tvAbteilungen.Items.Add(tree._authOrgUnitsVM);
            tree.tvAbteilungen.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(tree.tvAbteilungen_SelectedItemChanged);
        }

        /// <summary>
        /// TreeView labe aktuall Elementen Aktuelle definieren zu der gegebene Möglichkeite
        /// </summary>
        public void PreviewFillTreeViewSettingList()
        {
            GetTreeViewSettingList();
            // Enabled even when GetTreeViewSettingList returned early for an undefined control
            // type.
            gridTvAbteilungen.IsEnabled = true;
        }

        /// <summary>
        /// TreeView beschreiben mit aktuelle Elementen
        /// </summary>
        private void GetTreeViewSettingList()
        {
            if (TreeViewControlTyp == TreeViewControlTypEnum.undefined)
                return;

            if (abtAuswahlHierarchischVisible == EnumAbtAuswahlHierarchischVisible.On)
            {
                if (abtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
                {
                    // The stored settings are loaded while every node is in single selection.
                    // Hierarchical mode is restored only afterwards, so loading them does not
                    // happen under hierarchical selection.
                    FillAuswahlHierarchisch(_authOrgUnitsVM, EnumAbtAuswahlHierarchisch.NurEineAbteilung);
                    // LoggedUserId.Value throws if LoggedUserId is still null. SetAbteilungList
                    // sets it, so that must have run first.
                    Businnes.Facade.Instance.FillTreeViewSettingList(_authOrgUnitsVM, LoggedUserId.Value, TreeViewControlTyp);
                    FillAuswahlHierarchisch(_authOrgUnitsVM, EnumAbtAuswahlHierarchisch.AlleAbteilungen);
                }
                else
                {
                    FillAuswahlHierarchisch(_authOrgUnitsVM, EnumAbtAuswahlHierarchisch.NurEineAbteilung);
                    Businnes.Facade.Instance.FillTreeViewSettingList(_authOrgUnitsVM, LoggedUserId.Value, TreeViewControlTyp);
                }
            }
            else
            {
                // When the switch is hidden, the nodes are set to single selection after loading,
                // whatever abtAuswahlHierarchish holds.
                Businnes.Facade.Instance.FillTreeViewSettingList(_authOrgUnitsVM, LoggedUserId.Value, TreeViewControlTyp);
                FillAuswahlHierarchisch(_authOrgUnitsVM, EnumAbtAuswahlHierarchisch.NurEineAbteilung);
            }

            if (abtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
            {
                _authOrgUnitsVM.IsCheckedRefresh();
            }
        }

        /// <summary>
        /// Überprüfe, ob ausgewählte Abteilung gelöscht werden kann 
        /// </summary>
        /// <param name="tree">
        /// 1. Eine Abteilung ist Root-Abteilung TS, FK
        /// 2. Bei der gewählten Abteilung gibt es noch Abteilungen aus unterebene /CO_Organization.CO_PKey="organisationalUnitID" (Parent=2)/
        /// 3. Bei der gewählten Abteilung gibt es noch Mitarbeiter
        /// 4. Gelöscht werden darf die Abteilung die nicht über gelöschte Mitarbeiter verfügt
        /// 5. gelöschte Mitarbeiter werden gebraucht ?
        /// </param>
        public void CheckUnitForDelete(AbteilungenTreeControl tree)
        {
            // Works on the given tree's state, not on this instance, so one control can refresh
            // the delete flag of any registered instance.
            if (tree == null) return;
            if (tree.selectedNodeVM == null) return;

            // Root-Abteilung kann nicht gelöscht werden
            if (tree.selectedNodeVM.UnitID == 0)
            {
                tree.IsReadyUnitForDelete = false;
                return;
            }

            // Starts from CanUnitAdministrate, so callers must compute that first, as all callers
            // in this class do.
            tree.IsReadyUnitForDelete = tree.CanUnitAdministrate;
            if (!tree.IsReadyUnitForDelete) return;

            if (tree.selectedNodeVM != null)
            {
                // hat die Abteilung noch untergeordnete Abteilungen?
                if (tree.selectedNodeVM.vmOrgUnits.Count > 0)
                {
                    tree.IsReadyUnitForDelete = false;
                    return;
                }
                // hat die Abteilung noch einen aktiven Mitarbeiter?
                if (Facade.Instance.GetUserListLight(tree.selectedNodeVM.UnitID,
                           1, false, true).Count > 0)
                {
                    tree.IsReadyUnitForDelete = false;
                    return;
                }
                // hat die Abteilung noch einen de-aktiven Mitarbeiter?
                if (Facade.Instance.GetUserListLight(tree.selectedNodeVM.UnitID,
                           2, false, false).Count > 0)
                {
                    tree.IsReadyUnitForDelete = false;
                    return;
                }
                tree.IsReadyUnitForDelete = true;
            }
            else
            {
                tree.IsReadyUnitForDelete = false;
            }
        }
        /// <summary>
        /// ChangeClickStatus nach Click
        /// </summary>
        /// <param name="orgUnit">Abteilung Mitarbeiter</param>
        private void ChangeClickStatusUp(OrgUnitVM orgUnit)
        {
            if (orgUnit == null) { return; }
            orgUnit.ClickStatus = ClickStatusEnum.Before;
            ChangeClickStatusUp(orgUnit.Parent);
        }

        /// <summary>
        /// ChangeClickStatus nach Click
        /// </summary>
        /// <param name="orgUnit">Abteilung oder Mitarbeiter</param>
        private void ChangeClickStatusDown(OrgUnitVM orgUnit)
        {
            orgUnit.ClickStatus = ClickStatusEnum.After;
            foreach (OrgUnitVM unit in orgUnit.vmOrgUnits)
            {
                ChangeClickStatusDown(unit);
            }
        }

        /// <summary>
        /// Klick Ereignis
        /// </summary>
        /// <param name="orgUnit"></param>
        public void PreparingForClick(OrgUnitVM orgUnit)
        {
            // Marks the ancestors Before and the node with its whole subtree After, then overrides
            // the node itself with Default. Down must run before the last line, or the clicked
            // node would keep After. Example for A > B > C with B clicked: A Before, B Default, C
            // After. Nodes outside this path keep their previous status.
            ChangeClickStatusUp(orgUnit.Parent);
            ChangeClickStatusDown(orgUnit);
            orgUnit.ClickStatus = ClickStatusEnum.Default;
        }

        /// <summary>
        /// UI Elementen nach gegebene Bedingungen anzeigen oder ausblenden
        /// </summary>
        private void SetVisualControls()
        {
            // IsAllowedUnitManipulation becomes true only through the three unit buttons. The
            // selection switch alone shows the button row but grants no rights.
            bool isVisibility = false;
            IsAllowedUnitManipulation = false;

            // Hinzufügen
            if (IsAllowedNewUnit)
            {
                btnNewUnit.Visibility = Visibility.Visible;
                isVisibility = true;
                IsAllowedUnitManipulation = true;
            }
            else
            {
                btnNewUnit.Visibility = Visibility.Collapsed;
            }
            // Ändern
            if (IsAllowedEditUnit)
            {
                btnEditUnit.Visibility = Visibility.Visible;
                isVisibility = true;
                IsAllowedUnitManipulation = true;
            }
            else
            {
                btnEditUnit.Visibility = Visibility.Collapsed;
            }
            // Löschen
            if (IsAllowedDeleteUnit)
            {
                btnDeleteUnit.Visibility = Visibility.Visible;
                isVisibility = true;
                IsAllowedUnitManipulation = true;
            }
            else
            {
                btnDeleteUnit.Visibility = Visibility.Collapsed;
            }

            if (abtAuswahlHierarchischVisible == EnumAbtAuswahlHierarchischVisible.On)
            {
                janain_AuswahlEinzeln.Visibility = Visibility.Visible;
                isVisibility = true;
            }
            else
            {
                janain_AuswahlEinzeln.Visibility = Visibility.Collapsed;
            }
            // Buttonbereich anzeigen oder nicht
            if (isVisibility)
            {
                stackPanelForBtn.Visibility = Visibility.Visible;
                // The row keeps its 38 height only while something in it is visible, and shrinks
                // to 0 otherwise.
                rowForBtn.Height = new GridLength(38);
            }
            else
            {
                stackPanelForBtn.Visibility = Visibility.Collapsed;
                rowForBtn.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// Überprüfe Edit Recht für tree
        /// </summary>
        /// <param name="tree">Abteilung TreeControl</param>
        /// <returns></returns>
        private bool UeberpruefeBearbeitenRecht_Unit(AbteilungenTreeControl tree)
        {
            if (DesignerProperties.GetIsInDesignMode(tree))
            {
                return false;
            }
            if (tree.selectedNodeVM == null)
            {
                return false;
            }
            // When no unit button is allowed, no edit rights are reported even if the facade would
            // grant them. This also disables AddUserCommand.
            if (!tree.IsAllowedUnitManipulation)
            {
                return false;
            }
            return Facade.Instance.UeberpruefeBearbeitenRecht_Unit(tree.selectedNodeVM.UnitID);
        }

        /// <summary>
        /// Mitarbeiter zu Abteilungen in treeView definieren
        /// </summary>
        /// <param name="authOrgUnitsVM">treeView aus Abteillung</param>
        public static void FillWithUsers(OrgUnitVM authOrgUnitsVM, bool showDeactivated, bool nurZeUser, bool nurOhneZeUser)
        {
            var users = Facade.Instance.GetMitarbeiterListe(authOrgUnitsVM.UnitID, true);

            // Settings are fetched once per employee, and only when a filter needs them.
            if (nurZeUser | nurOhneZeUser)
            {
                foreach (var user in users)
                {
                    user.Einstellungen = Facade.Instance.GetMitarbeiterEinstellungen(user.ID);
                }
            }

            authOrgUnitsVM.FillUsers(users, showDeactivated, nurZeUser, nurOhneZeUser);
            // FillUsers runs first, so the new employee children are already in vmOrgUnits. The
            // type test keeps the recursion to departments only.
            foreach (OrgUnitVM unit in authOrgUnitsVM.vmOrgUnits)
            {
                if (unit.TypeNode == NodeType.Abteilung)
                {
                    FillWithUsers(unit, showDeactivated, nurZeUser, nurOhneZeUser);
                }
            }
        }

        /// <summary>
        /// Aktiviert Mitarbeiter Visibility sollen definiert werden
        /// </summary>
        /// <param name="authOrgUnitsVM">TreeView</param>
        /// <param name="isVisibility">true oder false</param>
        public static void SetVisibleForAllMitarbeiter(OrgUnitVM authOrgUnitsVM, bool isVisibility)
        {
            foreach (OrgUnitVM unit in authOrgUnitsVM.vmOrgUnits)
            {
                // Only employee nodes change. The recursion still visits every node.
                if (unit.TypeNode == NodeType.Mitarbeiter)
                {
                    if (isVisibility)
                    {
                        unit.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        unit.Visibility = Visibility.Collapsed;
                    }
                }
                SetVisibleForAllMitarbeiter(unit, isVisibility);
            }
        }

        public void SetVisibleCheckBoxForAbteilung(OrgUnitVM authOrgUnitsVM)
        {
            if (authOrgUnitsVM.TypeNode == NodeType.Abteilung)
            {
                authOrgUnitsVM.CheckBoxIsVisibility = AbteilungCheckIsVisible;
            }
            foreach (OrgUnitVM unit in authOrgUnitsVM.vmOrgUnits)
            {
                SetVisibleCheckBoxForAbteilung(unit);
            }
        }
        /// <summary>
        /// Configurationsmethode
        /// </summary>
        private void SetWayUsing()
        {
            // Without permission to see employees nothing changes here, so needLoadedMitarbeiter
            // keeps whatever value it had.
            if (!IsAllowedArbeiterInnerhalbAbteilung) return;
            switch (WayUsing)
            {
                case EnumSelectUnitUserTyp.ONE_USER_SELECT:
                    needLoadedMitarbeiter = true;
                    AbteilungCheckIsVisible = false;
                    IsOnlyOneUserCheck = true;
                    break;
                case EnumSelectUnitUserTyp.USERS_SELECT:
                    needLoadedMitarbeiter = true;
                    IsOnlyOneUserCheck = false;
                    break;
                case EnumSelectUnitUserTyp.DEPUTYS_SELECT:
                    needLoadedMitarbeiter = true;
                    AbteilungCheckIsVisible = false;
                    IsOnlyOneUserCheck = true;
                    break;
                case EnumSelectUnitUserTyp.ABTEILUNGEN_SELECT:
                    needLoadedMitarbeiter = false;
                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Buttons soll gesetzt werden
        /// </summary>
        private void SetButtons()
        {
            // Runs on every refresh and overwrites any IsAllowed*Unit values set from outside, so
            // buttonsVisible decides.
            if (buttonsVisible == EnumButtonsVisible.On)
            {
                IsAllowedDeleteUnit = true;
                IsAllowedEditUnit = true;
                IsAllowedNewUnit = true;
            }
            else
            {
                IsAllowedDeleteUnit = false;
                IsAllowedEditUnit = false;
                IsAllowedNewUnit = false;
            }
        }

        public bool AbsenceOrganisationalUnit_Datelists_IsNeed;

        /// <summary>
        /// für organizational Unit
        /// </summary>
        /// <param name="orgUnit"></param>
        public void GetDatelists(OrgUnitVM orgUnit)
        {
            // Date lists load one facade call per department. Employee nodes and their subtrees
            // are skipped.
            if (orgUnit.TypeNode == NodeType.Mitarbeiter)
                return;

            orgUnit.Datelists = Facade.Instance.GetUserDefinedDateListsOfOrganisationalUnit(orgUnit.UnitID);

            foreach (OrgUnitVM unit in orgUnit.vmOrgUnits)
            {
                GetDatelists(unit);
            }
        }

        /// <summary>
        /// bereinige Liste aller Instancen von allen AbteilungenTreeControl
        /// </summary>
        public void ResetAllInstances()
        {
            // Clears every registered instance, not only this one. Each is rebuilt in
            // AbteilungenTreeControl_IsVisibleChanged the next time it becomes visible.
            foreach (AbteilungenTreeControl instance in AllInstances)
            {
                instance.tvAbteilungen.Items.Clear();
                instance._authOrgUnitsVM = null;
                instance.selectedNodeVM = null;
                instance.IsNeedNeedRefreshAbteilungList = true;
            }
        }
        #endregion

        #region Local Methoden
        /// <summary>
        /// Prozedure jede geänderte Checkbos
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _authOrgUnitsVM_IsCheckedChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Exceptions from subscribers are logged here and do not reach the node that
                // raised the change.
                CheckedUnitChanged?.Invoke(sender, e);
            }
            catch (Exception er) { AppLogManager.Error(er); }
            return;
        }

        /// <summary>
        /// Prozedure jede geänderte
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _authOrgUnitsVM_SelectedChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SelectedChanged?.Invoke(sender, e);
            }
            catch (Exception er) { AppLogManager.Error(er); }
            return;
        }

        public void _authOrgUnitsVM_HierarchicalCheckIsFinished(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                HierarchicalCheckIsFinished?.Invoke(sender, e);
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }
        #endregion

        #region ButtonEvents

        #region Local Methoden
        /// <summary>
        /// Edit Ereignis für Abteilung wird abgeschlossen, Mitteilung für alle Views veranlassen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fensterAbteilungsdaten_EventUpdateAbteilung(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog passes the edited unit as sender.
                AbsenceOrganisationalUnit editUnit = (AbsenceOrganisationalUnit)sender;
                UpdateAbteilungInAllInstances(editUnit);
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        private void fensterAbteilungsdaten_EventChangedAbteilungName(object sender, RoutedEventArgs e)
        {
            try
            {
                // WndAbteilung passes the new name as sender. Any other sender type throws
                // InvalidCastException, which is only logged.
                string name = (string)sender;
                // Uses this control's selectedNodeVM. This relies on the selection not changing
                // while the modal WndAbteilung is open.
                UpdateAbteilungNameInAllInstances(name, selectedNodeVM.UnitID);
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        #endregion

        #region Methoden für alle Trees in MitarbeiterEditor

        /// <summary>
        /// Neue Abteilung in allen AbteilungenTreeControl hinzufügen
        /// </summary>
        /// <param name="tempUnit">neue Abteilung</param>
        /// <param name="seletedUnitId">übergeordnete Abteilung</param>
        public void AddNewAbteilungInAllInstances(AbsenceOrganisationalUnit tempUnit, int seletedUnitId)
        {
            foreach (AbteilungenTreeControl item in AllInstances)
            {
                if (item._authOrgUnitsVM != null)
                {
                    // Every open tree's selectedNodeVM is moved to the parent unit, not only the
                    // tree where the action started.
                    item.selectedNodeVM = item._authOrgUnitsVM.FindOrganisationalUnit(seletedUnitId);
                    OrgUnitVM unit = new OrgUnitVM(tempUnit, item.selectedNodeVM);
                    // The new node takes the instance's current selection mode so it behaves like
                    // its siblings.
                    unit.AbtAuswahlHierarchisch = item.abtAuswahlHierarchish;
                    {
                        unit.HierarchicalCheckIsFinished += new SelectionChangedEventHandler(item._authOrgUnitsVM_HierarchicalCheckIsFinished);
                        if (item.IsActivatedSelectedChangeUnitEvent)
                        {
                            unit.SelectedChanged += new SelectionChangedEventHandler(item._authOrgUnitsVM_SelectedChanged);
                        }
                        unit.IsCheckedChanged += new SelectionChangedEventHandler(item._authOrgUnitsVM_IsCheckedChanged);
                    }
                    item.selectedNodeVM.vmOrgUnits.Add(unit);
                    item.EventAddDown(unit, item);
                    item.fillTreeViewOfAbteilung(item);
                    // These run while selectedNodeVM is still the parent, so both flags describe
                    // the parent, not the new department. The parent now has a child, so it is not
                    // deletable.
                    item.CanUnitAdministrate = item.UeberpruefeBearbeitenRecht_Unit(item);
                    item.CheckUnitForDelete(item);
                    // The new node becomes this instance's selection only after the rights check
                    // above.
                    item.selectedNodeVM = unit;
                    item.PreparingForClick(item.selectedNodeVM);

                    if (item.abtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
                    {
                        item._authOrgUnitsVM.IsCheckedRefresh();
                    }
                }
            }

            Facade.Instance.GetAuthOrgUnits(false); //Alles Aktuell machen
        }

        /// <summary>
        /// Update Abteilung in all AbteilungenTreeControl 
        /// </summary>
        /// <param name="tempUnit"></param>
        public void UpdateAbteilungInAllInstances(AbsenceOrganisationalUnit tempUnit)
        {
            foreach (AbteilungenTreeControl item in AllInstances)
            {
                if (item._authOrgUnitsVM != null)
                {
                    // Moves each instance's selectedNodeVM to the edited unit as a side effect.
                    // IsSelected is not set, so the highlighted TreeView item can differ from
                    // selectedNodeVM.
                    item.selectedNodeVM = item._authOrgUnitsVM.FindOrganisationalUnit(tempUnit.ID);
                    // Copies A, R, G and B one by one into a WPF Color, because the nodes bind
                    // Background and ForeColor to a System.Windows.Media.Color.
                    var color = System.Windows.Media.Color.FromArgb(tempUnit.BackColor.A, tempUnit.BackColor.R, tempUnit.BackColor.G, tempUnit.BackColor.B);
                    item.selectedNodeVM.Background = color;
                    color = System.Windows.Media.Color.FromArgb(tempUnit.ForeColor.A, tempUnit.ForeColor.R, tempUnit.ForeColor.G, tempUnit.ForeColor.B);
                    item.selectedNodeVM.ForeColor = color;
                }
            }

            Facade.Instance.GetAuthOrgUnits(false); //Alles Aktuell machen
        }

        /// <summary>
        /// Abteilung löschen und aus allen AbteilungenTreeControl entfernen
        /// </summary>
        /// <param name="seletedUnitId">zu löschende Abteilung</param>
        public void DeleteAbteilungFromAllInstances(int seletedUnitId)
        {
            // The delete is sent to the database before any tree is touched. If it throws, no
            // instance changes and DeleteUnitCommand_Executed shows the message.
            Facade.Instance.DeleteOrganisationalUnit(selectedNodeVM.UnitID);

            foreach (AbteilungenTreeControl item in AllInstances)
            {
                if (item._authOrgUnitsVM != null)
                {
                    item.selectedNodeVM = item._authOrgUnitsVM.FindOrganisationalUnit(seletedUnitId);

                    // The parent is captured before removal, because after Remove the node is no
                    // longer in the tree, and the selection falls back to the parent.
                    OrgUnitVM parentOrgUnit = item.selectedNodeVM.Parent;
                    item.selectedNodeVM.Parent.vmOrgUnits.Remove(item.selectedNodeVM);
                    item.fillTreeViewOfAbteilung(item);
                    item.selectedNodeVM = parentOrgUnit;

                    if (item.abtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
                    {
                        item._authOrgUnitsVM.IsCheckedRefresh();
                    }
                    // The rights are recomputed for the parent, which may have become deletable
                    // now that its child is gone.
                    item.CanUnitAdministrate = item.UeberpruefeBearbeitenRecht_Unit(item);
                    item.CheckUnitForDelete(item);
                }
            }
            Facade.Instance.GetAuthOrgUnits(false); //Alles Aktuell machen

        }

        /// <summary>
        /// Abteilungsname in allen AbteilungenTreeControl ändern
        /// </summary>
        /// <param name="newName">neuer Name</param>
        /// <param name="seletedUnitId">Abteilung</param>
        public void UpdateAbteilungNameInAllInstances(string newName, int seletedUnitId)
        {
            foreach (AbteilungenTreeControl item in AllInstances)
            {
                if (item._authOrgUnitsVM != null)
                {
                    // Each instance's selectedNodeVM moves to the renamed unit.
                    item.selectedNodeVM = item._authOrgUnitsVM.FindOrganisationalUnit(seletedUnitId);
                    item.selectedNodeVM.UnitName = newName;

                }

            }

            Facade.Instance.GetAuthOrgUnits(false); //Alles Aktuell machen
        }


        #endregion

        /// <summary>
        /// Add Abteilung ereigniss
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void fensterAbteilungsdaten_EventAddAbteilung(object sender, RoutedEventArgs e)
        {
            try
            {
                AbsenceOrganisationalUnit tempUnit = (AbsenceOrganisationalUnit)sender;
                AddNewAbteilungInAllInstances(tempUnit, selectedNodeVM.UnitID);
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }


        private void AuswahlEinzeln_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Value true means single selection.
                if (janain_AuswahlEinzeln.Value == true)
                {
                    abtAuswahlHierarchish = EnumAbtAuswahlHierarchisch.NurEineAbteilung;
                }
                else
                {
                    abtAuswahlHierarchish = EnumAbtAuswahlHierarchisch.AlleAbteilungen;
                }
                // IsCheckedRefresh runs while the nodes still carry the previous mode.
                // FillAuswahlHierarchisch switches them afterwards.
                if (abtAuswahlHierarchish == EnumAbtAuswahlHierarchisch.AlleAbteilungen)
                {
                    _authOrgUnitsVM.IsCheckedRefresh();
                }
                FillAuswahlHierarchisch(_authOrgUnitsVM, abtAuswahlHierarchish);
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Click method von Checkbox
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBox_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                using (new WaitCursor())
                {
                    CheckBox checkBox = (CheckBox)sender;
                    // Tag and Uid come from NodeTagStyle. "OrgUnit" carries a UnitID, anything
                    // else a UserID. A non-numeric Uid makes Parse throw, which is logged.
                    if ((string)checkBox.Tag == "OrgUnit")
                    {
                        int unitId = int.Parse(checkBox.Uid);
                        selectedNodeVM = _authOrgUnitsVM.FindOrganisationalUnit(unitId);
                    }
                    else
                    {

                        ClickWithLastCheckeds(checkBox);
                    }
                    // Clickstatus valide oder invalide, 
                    // danach new Color definiern: 
                    // die eingestelde Background, grüne Background, invalide Background oder selected Background
                    PreparingForClick(selectedNodeVM);
                    // Setting IsSelected goes through the two-way binding to the TreeView, which
                    // runs tvAbteilungen_SelectedItemChanged and recomputes the rights.
                    selectedNodeVM.IsSelected = true;

                    // Any checkbox click sets this. Nothing in this class resets it.
                    TreeViewStatusFromSQLIsChanged = true;
                }
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// User der Checkt wird, 1. Organisatinseinheit wird difiniert
        /// 2. andere User wird ausgeschaltet, wenn ausschließlich nur eine User bestätigt werden darf
        /// </summary>
        /// <param name="clicCheck"></param>
        private void ClickWithLastCheckeds(CheckBox clicCheck)
        {
            ulong previouseUserId = 0;
            ulong userID = ulong.Parse(clicCheck.Uid);

            if (IsOnlyOneUserCheck)
            {
                // This runs from PreviewMouseDown, before the CheckBox toggles its own IsChecked,
                // so isChecked still holds the state from before this click. The RemoveAll drops
                // entries the user has since unchecked, leaving only users that are still ticked.
                LastCheckedUserdNodeVM.RemoveAll(o => o.isChecked != true);
                // Eviction is skipped when the clicked user is already in the list, for example
                // when a ticked user is being unticked. That user is then added again below, and
                // the duplicate is dropped by the RemoveAll on a later click once it is unchecked.
                if (!LastCheckedUserdNodeVM.Exists(o => o.UserID == userID))
                {
                    // Evicts the most recently added entries (Last), not the oldest, until there
                    // is room for the new user. Example with obligatorySelectionNumberUser = 2:
                    // list [A, B], click on C, B is unchecked and removed, giving [A, C]. With the
                    // limit at 1: [A], click on B, A is unchecked, giving [B]. The Count > 0 test
                    // ends the loop when the limit is 0 or negative.
                    while (LastCheckedUserdNodeVM.Count >= obligatorySelectionNumberUser && LastCheckedUserdNodeVM.Count > 0)
                    {
                        var LastChecked = LastCheckedUserdNodeVM.Last();
                        LastChecked.isChecked = false;
                        previouseUserId = LastChecked.UserID;
                        LastCheckedUserdNodeVM.Remove(LastChecked);
                    }
                }
            }
            selectedNodeVM = _authOrgUnitsVM.FindUser(userID);
            if (previouseUserId != userID)
            {
                LastCheckedUserdNodeVM.Add(selectedNodeVM);
            }
        }

        /// <summary>
        /// Wird abgefragt, ob das Command "AddUserCommand" ausgeübt werden können
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddUserCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = (selectedNodeVM != null) && CanUnitAdministrate;
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Methode des Commands "AddUserCommand"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddUserCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                WndMitarbeiter wndMitarbeiter = new WndMitarbeiter(selectedNodeVM.UnitID)
                {
                    Owner = mainWindow
                };
                wndMitarbeiter.ShowDialog();
            }
            catch (Exception er) { AppLogManager.Error(er); }
            return;
        }

        /// <summary>
        /// Wird abgefragt, ob das Command "EditUnitCommand" ausgeübt werden können
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditUnitCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                // The command binding can be queried while the named field is still unassigned.
                if (tvAbteilungen != null)
                {
                    e.CanExecute = CanUnitAdministrate;
                }
                else
                {
                    e.CanExecute = false;
                }

            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Methode des Commands "EditUnitCommand"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EditUnitCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Show the wndAbteilung window
                WndAbteilung wndAbteilung = new WndAbteilung(selectedNodeVM.UnitID, "EDITUNIT");
                // Handlers are attached before ShowDialog, because ShowDialog blocks until the
                // window closes and the events are raised while it is open.
                wndAbteilung.EventChangedAbteilungName += new RoutedEventHandler(fensterAbteilungsdaten_EventChangedAbteilungName);
                wndAbteilung.EventUpdateAbteilung += new RoutedEventHandler(fensterAbteilungsdaten_EventUpdateAbteilung);
                wndAbteilung.Owner = Window.GetWindow(this);
                wndAbteilung.ShowDialog();
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Wird abgefragt, ob das Command "NewUnitCommand" ausgeübt werden können
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewUnitCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = CanUnitAdministrate;
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Methode des Commands "NewUnitCommand"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NewUnitCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                // Show the wndAbteilung window
                WndAbteilung wndAbteilung = new WndAbteilung(selectedNodeVM.UnitID, "NEWUNIT");
                // Attached before the blocking ShowDialog for the same reason. The new unit is
                // placed under selectedNodeVM.UnitID.
                wndAbteilung.EventAddAbteilung += new RoutedEventHandler(fensterAbteilungsdaten_EventAddAbteilung);
                wndAbteilung.Owner = Window.GetWindow(this);
                wndAbteilung.ShowDialog();
            }
            catch (Exception er) { AppLogManager.Error(er); }

        }

        /// <summary>
        /// Wird abgefragt, ob das Command "DeleteUnitCommand" ausgeübt werden können
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteUnitCommand_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = IsReadyUnitForDelete;
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Methode des Commands "DeleteUnitCommand"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteUnitCommand_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            try
            {
                string msg = SuiteI18N.Res("TabAbteilungenRessourcenGeloschteAbteilungMsgBoxTitle");
                if (MessageBox.Show(SuiteI18N.Res("TabAbteilungenRessourcenGeloschteAbteilungMsgBoxMessage"),
                    msg, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    try
                    {
                        // Failures are shown to the user here rather than only logged.
                        DeleteAbteilungFromAllInstances(selectedNodeVM.UnitID);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }


        /// <summary>
        /// Ausgewählte Item ändern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvAbteilungen_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }
                selectedNodeVM = (OrgUnitVM)tvAbteilungen.SelectedItem;
                if (selectedNodeVM == null)
                {
                    return;
                }

                // CanUnitAdministrate must be set before CheckUnitForDelete, which starts from it.
                // The command CanExecute handlers read both flags.
                CanUnitAdministrate = UeberpruefeBearbeitenRecht_Unit(this);
                CheckUnitForDelete(this);
            }
            catch (Exception er) { AppLogManager.Error(er); }

        }

        /// <summary>
        /// TreeView<>Rechte Maustaste <First click> Knoten eine Organisationseinhei oder Mitarbeiter können selebeckend ausgewählt werden.
        /// </summary>
        /// <param name="sender"> ein einface oder StackPanel</param>
        /// <param name="e"></param>
        private void tvAbteilungenNode_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var stack = (System.Windows.Controls.StackPanel)sender;
                ulong userId;
                if ((String)stack.Tag == "OrgUnit")
                {
                    int organisationalUnitID = int.Parse(stack.Uid);
                    selectedNodeVM = _authOrgUnitsVM.FindOrganisationalUnit(organisationalUnitID);
                }
                else
                {
                    userId = ulong.Parse(stack.Uid);
                    selectedNodeVM = _authOrgUnitsVM.FindUser(userId);
                }
                // Selecting on right click makes the context menu's AddUserCommand, which reads
                // selectedNodeVM, act on the node under the mouse.
                selectedNodeVM.IsSelected = true;
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// TreeView label Status von SQL holen der Control wird dargestellt, wenn die Status geändert wurde
        /// </summary>
        public void GetTreeViewStatusFromSQL()
        {
            if (TreeViewControlTyp != TreeViewControlTypEnum.undefined)
            {
                PreviewFillTreeViewSettingList();
            }
        }

        /// <summary>
        /// Hierarchische TreeView bereinigen für StellvertretetInDialog
        /// </summary>
        private void SetDeputyTreeViewItem()
        {
            if (WayUsing == EnumSelectUnitUserTyp.DEPUTYS_SELECT)
            {
                FillDeputyTreeViewItem(_authOrgUnitsVM);
            }
        }

        /// <summary>
        /// Hierarchische TreeView von alle User für StellvertretetInDialog durchlaufen
        /// </summary>
        /// <param name="userVM"> hierarchische TreeView</param>
        public void FillDeputyTreeViewItem(OrgUnitVM userVM)
        {
            foreach (OrgUnitVM orgUnit in userVM.vmOrgUnits)
            {
                if (orgUnit.TypeNode == NodeType.Abteilung)
                {
                    FillDeputyTreeViewItem(orgUnit);
                }
            }
        }

        /// <summary>
        /// Organisationseinheiten Abteilung Liste für der Abteilung Tree from SQL holen
        /// </summary>
        public void SetAbteilungList()
        {
            try
            {
                // new OrganisationalUnits 
                if (_authOrgUnitsVM == null)
                {
                    GetabteilungListiFromSQL(currentUserId, nurZeUser, nurOhneZeUser);

                    // Called again with the values stored by the deferred call. Without a prior
                    // deferred call, IsNeedGruppeAbteilung is false and nothing is added.
                    AddGruppeAbteilung(gruppeId, currentUserId, gruppeVon, gruppeBis);

                    if (AbsenceOrganisationalUnit_Datelists_IsNeed)
                    {
                        GetDatelists(_authOrgUnitsVM);
                    }

                    // Handlers are attached after the group and date lists are added, so they also
                    // reach nodes created there. Calling this twice on the same nodes would
                    // subscribe each handler twice.
                    EventAddDown(_authOrgUnitsVM, this);

                    if (IsActivatedSelectedChangeUnitEvent)
                    {
                        // SelectedChanged subscriptions are made only here and in
                        // AddNewAbteilungInAllInstances. IsActivatedSelectedChangeUnitEvent must
                        // therefore be set before the tree is built.
                        SelectedChangedEventAddDown(_authOrgUnitsVM);
                    }

                    SetDeputyTreeViewItem();
                    fillTreeViewOfAbteilung(this);
                    // Set only when the tree is built. GetTreeViewSettingList reads
                    // LoggedUserId.Value.
                    LoggedUserId = mainWindow.li.LoggedUser.ID;

                    if (abtAuswahlHierarchischVisible == EnumAbtAuswahlHierarchischVisible.On)
                    {
                        // Key per control type, for example "AbteilungsAuswahlHierarchish_3" when
                        // TreeViewControlTyp has the value 3.
                        string userSettingString = UserSettingsEnum.AbteilungsAuswahlHierarchish.ToString() + "_" + ((int)TreeViewControlTyp).ToString();
                        string result = Facade.Instance.GetUserSettings(userSettingString, LoggedUserId.Value);
                        if (!string.IsNullOrWhiteSpace(result))
                        {
                            // "0" selects hierarchical mode and any other non-blank value selects
                            // single mode. A blank or missing setting keeps the current mode.
                            if (result == "0")
                            {
                                abtAuswahlHierarchish = EnumAbtAuswahlHierarchisch.AlleAbteilungen;
                            }
                            else
                            {
                                abtAuswahlHierarchish = EnumAbtAuswahlHierarchisch.NurEineAbteilung;
                            }
                        }
                    }
                }

            }
            catch (Exception er) { AppLogManager.Error(er); }
        }
        /// <summary>
        /// True at start so the first visibility builds the tree. ResetAllInstances sets it again,
        /// and AbteilungenTreeControl_IsVisibleChanged clears it once setup succeeds.
        /// </summary>
        public bool IsNeedNeedRefreshAbteilungList = true;
        #endregion
        /// <summary>
        /// Prozedure wird mittels Visible-Begebenheit gestartet:
        /// 1. Settings neu anweisen
        /// 2. Visual Controls neu anordnen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AbteilungenTreeControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (DesignerProperties.GetIsInDesignMode(this))
                {
                    return;
                }

                if ((bool)e.NewValue)
                {
                    // Not worked on Design Mode
                    if (mainWindow.li == null)
                    {
                        // Returns without clearing IsNeedNeedRefreshAbteilungList, so the setup
                        // runs on a later visibility change once a user is logged in.
                        return;
                    }

                    if (IsNeedNeedRefreshAbteilungList)
                    {
                        // actueleLCID starts at 0, so the switch captions are loaded on the first
                        // run and again only after the main window's LCID has changed.
                        if (actueleLCID != mainWindow.LCID || actueleLCID == 0)
                        {
                            janain_AuswahlEinzeln.LeftText = SuiteI18N.Res("TabEinstellungenExtrasEinzeln");
                            janain_AuswahlEinzeln.RightText = SuiteI18N.Res("TabEinstellungenExtrasHierarchisch");

                            actueleLCID = mainWindow.LCID;
                        }

                        // The order matters. SetButtons fills the IsAllowed* flags that
                        // SetVisualControls reads. SetWayUsing sets needLoadedMitarbeiter and
                        // AbteilungCheckIsVisible, which SetAbteilungList uses while it builds the
                        // tree. SetAbteilungList also sets LoggedUserId, which
                        // GetTreeViewStatusFromSQL needs.
                        SetButtons();
                        SetWayUsing();
                        SetVisualControls();
                        SetAbteilungList();

                        switch (TreeViewControlTyp)
                        {
                            case TreeViewControlTypEnum.undefined:
                                break;
                            // Only this control type loads the stored tree state on refresh.
                            case TreeViewControlTypEnum.CopyFilters_u_Permissions:
                                GetTreeViewStatusFromSQL();
                                break;
                            case TreeViewControlTypEnum.Hojem:
                                break;
                            default:
                                break;
                        }

                        FillAuswahlHierarchisch(_authOrgUnitsVM, abtAuswahlHierarchish);
                        // The handler is detached while Value is set, so syncing the switch to the
                        // loaded mode does not run AuswahlEinzeln_ValueChanged, which would call
                        // IsCheckedRefresh and FillAuswahlHierarchisch a second time.
                        janain_AuswahlEinzeln.ValueChanged -= new SelectionChangedEventHandler(AuswahlEinzeln_ValueChanged);
                        janain_AuswahlEinzeln.Value = (abtAuswahlHierarchish != EnumAbtAuswahlHierarchisch.AlleAbteilungen);
                        janain_AuswahlEinzeln.ValueChanged += new SelectionChangedEventHandler(AuswahlEinzeln_ValueChanged);

                        // Cleared only after every step succeeded. If anything above throws, the
                        // catch logs it and the flag stays true, so the next time the control
                        // becomes visible the whole setup is tried again.
                        IsNeedNeedRefreshAbteilungList = false;
                    }

                }
            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Alle anzeigen ein oder ausklappern
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void AbteilungenTreeControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!AllInstances.Contains(this))
            {
                AllInstances.Add(this);
            }
            try
            {
                if (isAnzeigenButtonsVisible)
                {
                    stackPanelAnzeigen.Visibility = Visibility.Visible;
                    // With a null isExpanded only the root is expanded. This needs _authOrgUnitsVM
                    // to exist already.
                    if (isExpanded != null)
                    {
                        janain_AlleAnzeigen.Value = (bool)isExpanded;
                    }
                    else
                    {
                        _authOrgUnitsVM.IsExpanded = true;
                    }
                }
                else
                {
                    stackPanelAnzeigen.Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception er) { AppLogManager.Error(er); }
        }

        /// <summary>
        /// Instance aus der Liste löschen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AllInstances.Remove(this);
        }

        /// <summary>
        /// Ausgewählte "Organisationseinheit" Listen Visibility ein oder Ausschalten.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        /// <remarks>Die ausgewählte Organisationseinheit Liste ist eine spezielle Liste, 
        /// welche eine Organisationseinheit Auswahl ermöglicht, aber es werden nicht alle Organisationseinheiten mit  
        /// ihren unterstehenden Elementen dargestellt. Nur die Organisationseinheiten, die einer anderen 
        ///ÜbegrgeordnetenOrganisationseinheit zugeordnet sind, 
        ///werden anzeigt und sind durch Mauseklick ausgeflappt.</remarks>
        private void janain_AlleAnzeigen_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            isExpanded = janain_AlleAnzeigen.Value;
            SetTreeViewExpanded();
            // Stored as the nullable bool's text, "True" or "False", and only for these two modes.
            if (WayUsing == EnumSelectUnitUserTyp.USERS_SELECT || WayUsing == EnumSelectUnitUserTyp.DEPUTYS_SELECT)
            {
                Facade.Instance.SetUserSettings(UserSettingsEnum.AlleAnzeigen.ToString(), isExpanded.ToString());
            }
        }


    }
}
