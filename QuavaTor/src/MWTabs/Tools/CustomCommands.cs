/*
 * Defines the set of WPF routed UI commands that views and dialogs in this assembly share by
 * instance. Each public static property returns a private static readonly RoutedUICommand, created
 * once during type initialization with a display text, a name string and this class as owner type.
 * Nothing here executes work. The Executed and CanExecute handlers live in whichever
 * CommandBinding is found on the route from the command target upward. Where no binding is
 * reached, CanExecute reports false and WPF disables the bound button or menu item. EditUser is
 * the only command given an input gesture, the Return key.
 */
using System.Windows.Input;

namespace QuavaTor.MWTabs.Tools
{

    /// <summary>
    /// Alle generierten COmmandes
    /// </summary>
    internal class CustomCommands
    {
        #region TreeView Commands
        /// <summary>
        /// Each command is a get-only static property over a private field, so every caller and
        /// every {x:Static} reference in XAML gets the same object on every read; routing and
        /// binding both depend on that one shared identity.
        /// </summary>
        public static RoutedUICommand EditUnit
        {
            get { return editUnit; }
        }
        /// <summary>
        /// The constructor takes the display text, the command name and the owner type.
        /// CommandBinding, KeyBinding and CanExecute routing compare commands by object reference,
        /// so a second instance built with these same strings would not reach handlers bound to
        /// this one.
        /// </summary>
        private static readonly RoutedUICommand editUnit = new RoutedUICommand("TreeView Edit Unit", "EditUnit", typeof(CustomCommands));
        public static RoutedUICommand NewUnit
        {
            // The getter is declared above its field, but static readonly initializers all run
            // during type initialization before any getter can return, so no caller ever sees a
            // null here.
            get { return newUnit; }
        }
        /// <summary>
        /// Every initializer here is independent of the others, so their textual order within the
        /// type initializer does not matter; one referring to a field declared further down would
        /// read null at that moment.
        /// </summary>
        private static readonly RoutedUICommand newUnit = new RoutedUICommand("TreeView New Unit", "NewUnit", typeof(CustomCommands));
        public static RoutedUICommand DeleteUnit
        {
            // The getter adds no logic, so reading DeleteUnit many times is cheap and always
            // yields the same instance that handlers were registered against.
            get { return deleteUnit; }
        }
        /// <summary>
        /// The delete command carries no confirmation or target of its own. What it acts on is
        /// decided by the Executed handler the route reaches, using the CommandParameter from the
        /// source or the handler's own state.
        /// </summary>
        private static readonly RoutedUICommand deleteUnit = new RoutedUICommand("TreeView Delete Unit", "DeleteUnit", typeof(CustomCommands));


        #endregion
        #region Extended notification Commands
        /// <summary>
        /// This block holds separate add and remove instances for leaders, assistants and rules,
        /// plus two priority moves. A view must bind every command it shows, or the matching
        /// buttons stay disabled.
        /// </summary>
        public static RoutedUICommand AddLeaders
        {
            get { return addLeaders; }
        }
        /// <summary>
        /// When no CommandBinding for AddLeaders is reachable from the command target, CanExecute
        /// returns false and WPF disables the source. A greyed-out button bound to it therefore
        /// means no binding was found on its route.
        /// </summary>
        private static readonly RoutedUICommand addLeaders = new RoutedUICommand("Add Leaders", "AddLeaders", typeof(CustomCommands));
        public static RoutedUICommand RemoveLeaders
        {
            // RemoveLeaders is its own instance, so a view can let users add leaders while leaving
            // removal unbound and disabled, simply by not registering a binding for it.
            get { return removeLeaders; }
        }
        private static readonly RoutedUICommand removeLeaders = new RoutedUICommand("Remove Leaders", "RemoveLeaders", typeof(CustomCommands));
        /// <summary>
        /// UpLeaders and DownLeaders are two objects for the two priority directions. A handler
        /// shared by both must compare e.Command against these properties to tell which one fired,
        /// as routing itself does.
        /// </summary>
        public static RoutedUICommand UpLeaders
        {
            get { return upLeaders; }
        }
        private static readonly RoutedUICommand upLeaders = new RoutedUICommand("Priority Leaders Up", "UpLeaders", typeof(CustomCommands));
        /// <summary>
        /// Routing identifies DownLeaders only by reference, so a binding registered for it never
        /// fires for UpLeaders or the reverse, whatever Text either carries.
        /// </summary>
        public static RoutedUICommand DownLeaders
        {
            get { return downLeaders; }
        }
        /// <summary>
        /// The Text passed here is display-only; it is what a MenuItem bound to this command shows
        /// as its header when none is set, and it plays no part in which handler runs.
        /// </summary>
        private static readonly RoutedUICommand downLeaders = new RoutedUICommand("Priority Leaders Up", "DownLeaders", typeof(CustomCommands));
        /// <summary>
        /// Assistants follow the leaders' add/remove shape but use their own instances, so enabling
        /// leader editing in a view does not enable assistant editing.
        /// </summary>
        public static RoutedUICommand AddAssistants
        {
            get { return addAssistants; }
        }
        private static readonly RoutedUICommand addAssistants = new RoutedUICommand("Add Assistants", "AddAssistants", typeof(CustomCommands));
        public static RoutedUICommand RemoveAssistants
        {
            // The command keeps no state of its own. Whether removing assistants is possible at a
            // given moment is answered only by the CanExecute handler found on the route, each
            // time WPF requeries.
            get { return removeAssistants; }
        }
        private static readonly RoutedUICommand removeAssistants = new RoutedUICommand("Remove Assistants", "RemoveAssistants", typeof(CustomCommands));
        /// <summary>
        /// The three rule commands add, remove and edit entries of the same kind. Their Text values
        /// are full phrases, usable as default labels for menu items that bind them without setting
        /// a header.
        /// </summary>
        public static RoutedUICommand AddRules
        {
            get { return addRules; }
        }
        private static readonly RoutedUICommand addRules = new RoutedUICommand("Add Extended notification Rules", "AddRules", typeof(CustomCommands));
        public static RoutedUICommand RemoveRules
        {
            get { return removeRules; }
        }
        private static readonly RoutedUICommand removeRules = new RoutedUICommand("Remove Extended notification Rules", "RemoveRules", typeof(CustomCommands));
        /// <summary>
        /// EditRules has no key gesture, unlike EditUser, so it fires only from an explicit command
        /// source or from a KeyBinding declared somewhere in the view.
        /// </summary>
        public static RoutedUICommand EditRules
        {
            get { return editRules; }
        }
        private static readonly RoutedUICommand editRules = new RoutedUICommand("Edit Extended notification Rules", "EditRules", typeof(CustomCommands));


        #endregion
        #region User Commands
        /// <summary>
        /// The owner type passed for every command is this class. It records where the command was
        /// declared and does not limit which elements may bind or handle it.
        /// </summary>
        public static RoutedUICommand AddUser
        {
            get { return addUser; }
        }
        private static readonly RoutedUICommand addUser = new RoutedUICommand("Add User", "AddUser", typeof(CustomCommands));

        /// <summary>
        /// Alias add and delete are separate from user add and delete, so a view can offer alias
        /// editing while user deletion stays unbound and therefore disabled.
        /// </summary>
        public static RoutedUICommand AddUserAlias
        {
            get { return addUserAlias; }
        }
        private static readonly RoutedUICommand addUserAlias = new RoutedUICommand("Add Alias", "AddUserAlias", typeof(CustomCommands));

        public static RoutedUICommand DeleteUserAlias
        {
            get { return deleteUserAlias; }
        }
        private static readonly RoutedUICommand deleteUserAlias = new RoutedUICommand("Delete Alias", "DeleteUserAlias", typeof(CustomCommands));
        /// <summary>
        /// DeleteUser is declared after the alias commands but is created in the same type
        /// initializer as all the others, so this position has no runtime effect.
        /// </summary>
        public static RoutedUICommand DeleteUser
        {
            get { return deleteUser; }
        }
        private static readonly RoutedUICommand deleteUser = new RoutedUICommand("Delete User", "DeleteUser", typeof(CustomCommands));

        /// <summary>
        /// EditUser is the only command in this class that comes with a default input gesture; the
        /// gesture is attached to the instance itself, not to any one view.
        /// </summary>
        public static RoutedUICommand EditUser
        {
            get { return editUser; }
        }
        /// <summary>
        /// The InputGestureCollection ties the Return key to this instance. WPF's command manager
        /// checks key presses against the gestures of commands bound along the focused element's
        /// route, so Enter raises EditUser wherever a binding for it is reachable, with no separate
        /// KeyBinding. Dropping the collection removes the shortcut everywhere at once.
        /// </summary>
        private static readonly RoutedUICommand editUser = new RoutedUICommand("Edit User", "EditUser", typeof(CustomCommands), new InputGestureCollection { new KeyGesture(Key.Return) });

        /// <summary>
        /// The identifier RestoreHiddeenUser is spelled the same way in the property, the field
        /// stem and the Name string, so XAML and code must use that exact spelling to resolve the
        /// member.
        /// </summary>
        public static RoutedUICommand RestoreHiddeenUser
        {
            get { return restoreHiddeenUser; }
        }
        private static readonly RoutedUICommand restoreHiddeenUser = new RoutedUICommand("Restore hidden user", "RestoreHiddeenUser", typeof(CustomCommands));

        /// <summary>
        /// overtimeMigration
        /// </summary>
        public static RoutedUICommand OvertimeMigration
        {
            // The command only signals the request. Whatever the overtime migration does, and any
            // failure in it, happens inside the Executed handler that the route reaches.
            get { return overtimeMigration; }
        }
        private static readonly RoutedUICommand overtimeMigration = new RoutedUICommand("Overtime migration", "OvertimeMigration", typeof(CustomCommands));
        /// <summary>
        /// WriteNFCTag
        /// </summary>
        public static RoutedUICommand WriteNFCTag
        {
            // Any device access behind WriteNFCTag lives in its Executed handler; routing only
            // delivers the event and reports nothing back to the command object.
            get { return writeNFCTag; }
        }
        private static readonly RoutedUICommand writeNFCTag = new RoutedUICommand("Write NFC tag", "WriteNFCTag", typeof(CustomCommands));

        /// <summary>
        /// AddISOCardId
        /// </summary>
        public static RoutedUICommand AddISOCardId
        {
            // XAML refers to the property name AddISOCardId. The Text "Add Card/Chip ID" is only
            // the label a bound menu item shows by default.
            get { return addISOCardId; }
        }
       
        private static readonly RoutedUICommand addISOCardId = new RoutedUICommand("Add Card/Chip ID", "AddISOCardId", typeof(CustomCommands));
        #endregion

        #region Ribbon Commands

        /// <summary>
        /// ZeiterfassungAktivierung
        /// </summary>
        public static RoutedUICommand ZeiterfassungAktivierung
        {
            // From here the getters use block bodies; they behave exactly like the one-line
            // getters above and still return the single field instance.
            get
            {
                return zeiterfassungAktivierung;
            }
        }
        /// <summary>
        /// Most commands from here down carry German Text, so default labels taken from Text are a
        /// mix of German and English across the application.
        /// </summary>
        private static readonly RoutedUICommand zeiterfassungAktivierung = new RoutedUICommand("Zeiterfassung Aktivierung", "ZeiterfassungAktivierung", typeof(CustomCommands));

        /// <summary>
        /// MitarbeiterExport
        /// </summary>
        public static RoutedUICommand MitarbeiterExport
        {
            get
            {
                // Export and import are separate instances, so one can be enabled while the other
                // is reported unavailable by its own CanExecute handler.
                return mitarbeiterExport;
            }
        }

        /// <summary>
        /// The Name string here starts in lowercase while the property starts in uppercase.
        /// Bindings go through the property and compare instances, so the Name's casing does not
        /// change which handler runs.
        /// </summary>
        private static readonly RoutedUICommand mitarbeiterExport = new RoutedUICommand("Mitarbeiter Export", "mitarbeiterExport", typeof(CustomCommands));

        /// <summary>
        /// MitarbeiterImport
        /// </summary>
        public static RoutedUICommand MitarbeiterImport
        {
            get
            {
                return mitarbeiterImport;
            }
        }
        /// <summary>
        /// mitarbeiterImport uses the same lowercase Name pattern as the export command, and the
        /// same reasoning applies: routing ignores the Name string and matches only the object.
        /// </summary>
        private static readonly RoutedUICommand mitarbeiterImport = new RoutedUICommand("Mitarbeiter Import", "mitarbeiterImport", typeof(CustomCommands));

        /// <summary>
        /// New year Dialog Tinformations
        /// </summary>
        public static RoutedUICommand NewYear
        {
            get
            {
                // The year commands prefix their Text with "Mitarbeiter Informationen:", which
                // only affects labels built from Text; routing never reads it.
                return newYear;
            }
        }

        private static readonly RoutedUICommand newYear = new RoutedUICommand("Mitarbeiter Informationen: New year", "NewYear", typeof(CustomCommands));

        /// <summary>
        /// Edit year Dialog Tinformations
        /// </summary>
        public static RoutedUICommand EditYear
        {
            get
            {
                // NewYear, EditYear and DeleteYear each have their own CanExecute query, so a view
                // can allow creating a year while edit and delete are reported unavailable,
                // without touching the other bindings.
                return editYear;
            }
        }

        private static readonly RoutedUICommand editYear = new RoutedUICommand("Mitarbeiter Informationen: Edit year", "EditYear", typeof(CustomCommands));

        /// <summary>
        /// Eintragubersicht
        /// </summary>
        public static RoutedUICommand Eintragubersicht
        {
            get
            {
                // Eintragubersicht shares the "Mitarbeiter Informationen:" prefix with the year
                // commands but is otherwise unrelated to them at the command level; no instance
                // here refers to another.
                return eintragubersicht;
            }
        }
        private static readonly RoutedUICommand eintragubersicht = new RoutedUICommand("Mitarbeiter Informationen: Eintragubersicht", "Eintragubersicht", typeof(CustomCommands));

        /// <summary>
        /// JahresubersihtDrucken
        /// </summary>
        public static RoutedUICommand JahresubersihtDrucken
        {
            get
            {
                return jahresubersihtDrucken;
            }
        }
        /// <summary>
        /// The Text repeats the identifier JahresubersihtDrucken verbatim after its prefix, so a
        /// default label built from Text shows that identifier as written.
        /// </summary>
        private static readonly RoutedUICommand jahresubersihtDrucken = new RoutedUICommand("Mitarbeiter Informationen: JahresubersihtDrucken", "JahresubersihtDrucken", typeof(CustomCommands));

        /// <summary>
        /// Delete year Dialog Tinformations
        /// </summary>
        public static RoutedUICommand DeleteYear
        {
            get
            {
                return deleteYear;
            }
        }

        /// <summary>
        /// DeleteYear carries no confirmation step itself; any prompt before deleting a year must
        /// come from the Executed handler.
        /// </summary>
        private static readonly RoutedUICommand deleteYear = new RoutedUICommand("Mitarbeiter Informationen: Delete year", "DeleteYear", typeof(CustomCommands));

        /// <summary>
        /// New Abwesenheiten
        /// </summary>
        public static RoutedUICommand NewAbwesenheiten
        {
            get
            {
                // The three Abwesenheiten commands mirror the year commands in shape: new, delete
                // and edit as independent instances whose availability each view decides through
                // its own bindings.
                return newAbwesenheiten;
            }
        }

        private static readonly RoutedUICommand newAbwesenheiten = new RoutedUICommand("Abwesenheiten Informationen: New Abwesenheiten", "NewAbwesenheiten", typeof(CustomCommands));

        /// <summary>
        /// Delete Abwesenheiten
        /// </summary>
        public static RoutedUICommand DeleteAbwesenheiten
        {
            get
            {
                return deleteAbwesenheiten;
            }
        }

        /// <summary>
        /// Binding DeleteAbwesenheiten in a view but not EditAbwesenheiten leaves the edit button
        /// disabled there, because each instance is looked up on the route separately.
        /// </summary>
        private static readonly RoutedUICommand deleteAbwesenheiten = new RoutedUICommand("Abwesenheiten Informationen: Delete Abwesenheiten", "DeleteAbwesenheiten", typeof(CustomCommands));

        /// <summary>
        /// EditAbwesenheiten
        /// </summary>
        public static RoutedUICommand EditAbwesenheiten
        {
            get
            {
                return editAbwesenheiten;
            }
        }

        private static readonly RoutedUICommand editAbwesenheiten = new RoutedUICommand("Abwesenheiten Informationen: Edit Abwesenheiten", "EditAbwesenheiten", typeof(CustomCommands));

        /// <summary>
        /// New Benutzerdefinierte Felder
        /// </summary>
        public static RoutedUICommand NewFelder
        {
            get
            {
                // The Benutzerdefinierte Felder commands use a bare "Informationen:" prefix in
                // Text, different from the year and Abwesenheiten prefixes above; the prefix
                // exists only in Text.
                return newFelder;
            }
        }

        private static readonly RoutedUICommand newFelder = new RoutedUICommand("Informationen: New Benutzerdefinierte Felder", "NewFelder", typeof(CustomCommands));

        ///<summary>
        /// Edit Benutzerdefinierte Felder
        /// </summary>
        public static RoutedUICommand EditFelder
        {
            get
            {
                return editFelder;
            }
        }

        /// <summary>
        /// EditFelder is independent of NewFelder and DeleteFelder; a handler registered for one of
        /// the three never answers for the others.
        /// </summary>
        private static readonly RoutedUICommand editFelder = new RoutedUICommand("Informationen: Edit Benutzerdefinierte Felder", "EditFelder", typeof(CustomCommands));


        /// <summary>
        /// Delete Benutzerdefinierte Felder
        /// </summary>
        public static RoutedUICommand DeleteFelder
        {
            get
            {
                return deleteFelder;
            }
        }

        private static readonly RoutedUICommand deleteFelder = new RoutedUICommand("Informationen: Delete Benutzerdefinierte Felder", "DeleteFelder", typeof(CustomCommands));


        /// <summary>
        /// AddUserInformations
        /// </summary>
        public static RoutedUICommand AddUserInformations
        {
            get
            {
                // The Text prefix names DialogGlobaleEinstellungenTab3, but nothing in the command
                // restricts it to that dialog. Any element on the route with a matching
                // CommandBinding will handle it.
                return addUserInformations;
            }
        }

        private static readonly RoutedUICommand addUserInformations = new RoutedUICommand("DialogGlobaleEinstellungenTab3: Add user informations(Custom)", "AddUserInformations", typeof(CustomCommands));

        /// <summary>
        /// RemoveUserInformations
        /// </summary>
        public static RoutedUICommand RemoveUserInformations
        {
            get
            {
                return removeUserInformations;
            }
        }

        /// <summary>
        /// Add and remove of custom user information are separate instances, so the remove button's
        /// availability can follow its own CanExecute result independently of the add button.
        /// </summary>
        private static readonly RoutedUICommand removeUserInformations = new RoutedUICommand("DialogGlobaleEinstellungenTab3: Remove user informations(Custom)", "RemoveUserInformations", typeof(CustomCommands));

        /// <summary>
        /// AddPersonnelSkill
        /// </summary>
        public static RoutedUICommand AddPersonnelSkill
        {
            get
            {
                // AddPersonnelSkill and AddPersonnelSkillCategory are two add commands with
                // distinct instances, so each add button routes to its own handler.
                return addPersonnelSkill;
            }
        }

        private static readonly RoutedUICommand addPersonnelSkill = new RoutedUICommand("DialogGlobaleEinstellungenTab3: Add personnel skill", "AddPersonnelSkill", typeof(CustomCommands));

        /// <summary>
        /// AddPersonnelSkillCategory
        /// </summary>
        public static RoutedUICommand AddPersonnelSkillCategory
        {
            get
            {
                return addPersonnelSkillCategory;
            }
        }

        private static readonly RoutedUICommand addPersonnelSkillCategory = new RoutedUICommand("DialogGlobaleEinstellungenTab3: Add personnel skill category", "AddPersonnelSkillCategory", typeof(CustomCommands));

        /// <summary>
        /// RemovePersonnelSkillCategory
        /// </summary>
        public static RoutedUICommand RemovePersonnel
        {
            get
            {
                return removePersonnel;
            }
        }

        /// <summary>
        /// A single remove command sits beside the two add commands. The command carries no kind or
        /// target, so any distinction between the items removed must come from the CommandParameter
        /// or the handler's own state.
        /// </summary>
        private static readonly RoutedUICommand removePersonnel = new RoutedUICommand("DialogGlobaleEinstellungenTab3: remove personnel skill or category skill", "RemovePersonnel", typeof(CustomCommands));

   

        /// <summary>
        /// New Countries/Regions
        /// </summary>
        public static RoutedUICommand NewRegion
        {
            get
            {
                // The WndFeiertage commands split region handling into new, edit, delete, import
                // and download. Nothing in these objects links them, so making one unavailable
                // while another runs has to be done in their CanExecute handlers.
                return newRegion;
            }
        }

        private static readonly RoutedUICommand newRegion = new RoutedUICommand("WndFeiertage: new Countries/Regions", "NewRegion", typeof(CustomCommands));

        /// <summary>
        /// Edit CountriesRegion
        /// </summary>
        public static RoutedUICommand EditRegion
        {
            get
            {
                return editRegion;
            }
        }

        /// <summary>
        /// EditRegion is separate from NewRegion, so a dialog can enable creating regions while
        /// editing stays disabled until its CanExecute handler reports true.
        /// </summary>
        private static readonly RoutedUICommand editRegion = new RoutedUICommand("WndFeiertage: edit Countries/Regions", "EditRegion", typeof(CustomCommands));


        /// <summary>
        /// Delete Countries/Regions
        /// </summary>
        public static RoutedUICommand DeleteRegion
        {
            get
            {
                return deleteRegion;
            }
        }

        /// <summary>
        /// The delete command holds no reference to a region; which region is removed is decided
        /// when the handler runs, not when the command is created.
        /// </summary>
        private static readonly RoutedUICommand deleteRegion = new RoutedUICommand("WndFeiertage: delete Countries/Regions", "DeleteRegion", typeof(CustomCommands));

        /// <summary>
        /// ImportRegion
        /// </summary>
        public static RoutedUICommand ImportRegion
        {
            get
            {
                return importRegion;
            }
        }

        /// <summary>
        /// ImportRegion and DownloadRegion are distinct instances, so a file import and a download
        /// can be offered through different buttons with different availability.
        /// </summary>
        private static readonly RoutedUICommand importRegion = new RoutedUICommand("WndFeiertage: import Countries/Regions", "ImportRegion", typeof(CustomCommands));

        /// <summary>
        /// Downloads region on demande
        /// </summary>
        public static RoutedUICommand DownloadRegion
        {
            get
            {
                return downloadRegion;
            }
        }
        /// <summary>
        /// Text and Name are fixed at construction and cannot change afterwards, so a label built
        /// from Text stays the same even while a download handler is running.
        /// </summary>
        private static readonly RoutedUICommand downloadRegion = new RoutedUICommand("WndFeiertage: download Countries/Regions", "DownloadRegion", typeof(CustomCommands));



        /// <summary>
        /// New holidays
        /// </summary>
        public static RoutedUICommand NewHoliday
        {
            get
            {
                // The holiday commands follow the region commands' new, edit and delete shape,
                // with their own instances, so region bindings do not enable holiday buttons.
                return newHoliday;
            }
        }

        private static readonly RoutedUICommand newHoliday = new RoutedUICommand("WndFeiertage: new holidays", "NewHoliday", typeof(CustomCommands));

        /// <summary>
        ///EditHoliday
        /// </summary>
        public static RoutedUICommand EditHoliday
        {
            get
            {
                return editHoliday;
            }
        }

        private static readonly RoutedUICommand editHoliday = new RoutedUICommand("WndFeiertage: edit holidays", "EditHoliday", typeof(CustomCommands));


        /// <summary>
        /// Delete holidays
        /// </summary>
        public static RoutedUICommand DeleteHoliday
        {
            get
            {
                return deleteHoliday;
            }
        }

        /// <summary>
        /// Like the other delete commands, DeleteHoliday is a bare trigger; confirmation and the
        /// choice of holiday belong to its Executed handler.
        /// </summary>
        private static readonly RoutedUICommand deleteHoliday = new RoutedUICommand("WndFeiertage: delete holidays", "DeleteHoliday", typeof(CustomCommands));

        /// <summary>
        /// Suchen Gruppen
        /// </summary>
        public static RoutedUICommand SuchenGruppen
        {
            get
            {
                // Search and reset are separate commands, so the reset button's availability can
                // be decided by its own CanExecute handler instead of being tied to the search
                // button.
                return suchenGruppen;
            }
        }

        private static readonly RoutedUICommand suchenGruppen = new RoutedUICommand("MainWindov-TabGruppen: Suchen Gruppen", "SuchenGruppen", typeof(CustomCommands));

        /// <summary>
        /// SucheZuruecksetzenGruppen
        /// </summary>
        public static RoutedUICommand SucheZuruecksetzenGruppen
        {
            get
            {
                return sucheZuruecksetzenGruppen;
            }
        }

        /// <summary>
        /// SucheZuruecksetzenGruppen matches only its own bindings; resetting the group search does
        /// not invoke SuchenGruppen unless a handler calls it explicitly.
        /// </summary>
        private static readonly RoutedUICommand sucheZuruecksetzenGruppen = new RoutedUICommand("MainWindov-TabGruppen: Suche Zuruecksetzen Gruppen", "SucheZuruecksetzenGruppen", typeof(CustomCommands));

        /// <summary>
        /// AddGruppe
        /// </summary>
        public static RoutedUICommand AddGruppe
        {
            get
            {
                return addGruppe;
            }
        }

        /// <summary>
        /// The group tab's add, delete and edit commands are separate from the group member
        /// commands further down, which act inside the group dialog.
        /// </summary>
        private static readonly RoutedUICommand addGruppe = new RoutedUICommand("MainWindov-TabGruppen: Add Gruppe", "AddGruppe", typeof(CustomCommands));

        /// <summary>
        /// DeleteGruppe
        /// </summary>
        public static RoutedUICommand DeleteGruppe
        {
            get
            {
                return deleteGruppe;
            }
        }

        private static readonly RoutedUICommand deleteGruppe = new RoutedUICommand("MainWindov-TabGruppen: Delete Gruppe", "DeleteGruppe", typeof(CustomCommands));

        /// <summary>
        /// Edit Gruppe
        /// </summary>
        public static RoutedUICommand EditGruppe
        {
            get
            {
                return editGruppe;
            }
        }

        /// <summary>
        /// EditGruppe has no key gesture, so, unlike EditUser, pressing Return in the group list
        /// does not raise it unless the view adds a KeyBinding.
        /// </summary>
        private static readonly RoutedUICommand editGruppe = new RoutedUICommand("MainWindov-TabGruppen: Edit Gruppe", "EditGruppe", typeof(CustomCommands));

        /// <summary>
        /// Suchen Zeitprofile
        /// </summary>
        public static RoutedUICommand SuchenZeitprofile
        {
            get
            {
                // The Zeitprofile tab has its own search and reset pair, independent from the
                // group and shift pairs, so each tab's search buttons bind to their own handlers.
                return suchenZeitprofile;
            }
        }

        private static readonly RoutedUICommand suchenZeitprofile = new RoutedUICommand("MainWindov-TabZeitProfile: Suchen Zeitprofile", "SuchenZeitprofile", typeof(CustomCommands));

        /// <summary>
        /// SucheZuruecksetzenZeitprofile
        /// </summary>
        public static RoutedUICommand SucheZuruecksetzenZeitprofile
        {
            get
            {
                return sucheZuruecksetzenZeitprofile;
            }
        }

        private static readonly RoutedUICommand sucheZuruecksetzenZeitprofile = new RoutedUICommand("MainWindov-TabZeitProfile: Suche Zuruecksetzen Zeitprofile", "SucheZuruecksetzenZeitprofile", typeof(CustomCommands));

        /// <summary>
        /// Hinzufuegen Zeitprofile
        /// </summary>
        public static RoutedUICommand HinzufuegenZeitprofil
        {
            get
            {
                return hinzufuegenZeitprofil;
            }
        }

        /// <summary>
        /// HinzufuegenZeitprofil, LoeschenZeitprofil and BearbeitenZeitprofil keep the German verb
        /// first in their identifiers, and XAML must use these exact property names.
        /// </summary>
        private static readonly RoutedUICommand hinzufuegenZeitprofil = new RoutedUICommand("MainWindov-TabZeitProfile: Hinzufuegen ZeitProfile", "HinzufuegenZeitprofil", typeof(CustomCommands));

        /// <summary>
        /// LoeschenZeitprofile
        /// </summary>
        public static RoutedUICommand LoeschenZeitprofil
        {
            get
            {
                return loeschenZeitprofil;
            }
        }

        private static readonly RoutedUICommand loeschenZeitprofil = new RoutedUICommand("MainWindov-TabZeitProfile: Loeschen ZeitProfile", "LoeschenZeitprofil", typeof(CustomCommands));

        /// <summary>
        /// Bearbeiten Zeitprofile
        /// </summary>
        public static RoutedUICommand BearbeitenZeitprofil
        {
            get
            {
                return bearbeitenZeitprofil;
            }
        }

        private static readonly RoutedUICommand bearbeitenZeitprofil = new RoutedUICommand("MainWindov-TabZeitProfile: bearbeiten ZeitProfile", "BearbeitenZeitprofil", typeof(CustomCommands));

        /// <summary>
        /// Kopieren Zeitprofile
        /// </summary>
        public static RoutedUICommand KopierenZeitprofil
        {
            get
            {
                return kopierenZeitprofil;
            }
        }

        /// <summary>
        /// Copy is its own command rather than add with a parameter, so a view binds it separately
        /// and gives it its own availability.
        /// </summary>
        private static readonly RoutedUICommand kopierenZeitprofil = new RoutedUICommand("MainWindov-TabZeitProfile: kopieren ZeitProfile", "KopierenZeitprofil", typeof(CustomCommands));

        /// <summary>
        /// SpeichernZeitprofil
        /// </summary>
        public static RoutedUICommand ZeitprofilSpeichern
        {
            get
            {
                // Save and apply (Speichern and Uebernehmen) are two instances, so a profile
                // window can bind them to different buttons; whatever separates their effects
                // lives only in the handlers.
                return zeitprofilSpeichern;
            }
        }

        private static readonly RoutedUICommand zeitprofilSpeichern = new RoutedUICommand("WindowProfil: speichern Zeitprofil", "ZeitprofilSpeichern", typeof(CustomCommands));

        /// <summary>
        /// uebernehmenZeitprofil
        /// </summary>
        public static RoutedUICommand ZeitprofilUebernehmen
        {
            get
            {
                return zeitprofilUebernehmen;
            }
        }

        private static readonly RoutedUICommand zeitprofilUebernehmen = new RoutedUICommand("WindowProfil: uebernehmen Zeitprofil", "ZeitprofilUebernehmen", typeof(CustomCommands));

        /// <summary>
        /// Suchen Schichten
        /// </summary>
        public static RoutedUICommand SuchenSchichten
        {
            get
            {
                // The Schichten tab repeats the search, reset, add, delete and edit set with its
                // own instances, so bindings on the profile or group tabs never answer these
                // commands.
                return suchenSchichten;
            }
        }

        private static readonly RoutedUICommand suchenSchichten = new RoutedUICommand("MainWindov-TabSchichten: Suchen Schichten", "SuchenSchichten", typeof(CustomCommands));

        /// <summary>
        /// SucheZuruecksetzenSchichten
        /// </summary>
        public static RoutedUICommand SucheZuruecksetzenSchichten
        {
            get
            {
                return sucheZuruecksetzenSchichten;
            }
        }

        private static readonly RoutedUICommand sucheZuruecksetzenSchichten = new RoutedUICommand("MainWindov-TabSchichten: Suche Zuruecksetzen Schichten", "SucheZuruecksetzenSchichten", typeof(CustomCommands));

        /// <summary>
        /// Add Schichten
        /// </summary>
        public static RoutedUICommand AddSchichten
        {
            get
            {
                return addSchichten;
            }
        }

        /// <summary>
        /// The Text prefix here is spelled "MainWindov-TabbSchichten", while the search commands
        /// above use "MainWindov-TabSchichten"; since routing ignores Text, the difference affects
        /// labels only.
        /// </summary>
        private static readonly RoutedUICommand addSchichten = new RoutedUICommand("MainWindov-TabbSchichten: Add Schichten", "AddSchichten", typeof(CustomCommands));

        /// <summary>
        /// Delete Schichten
        /// </summary>
        public static RoutedUICommand DeleteSchichten
        {
            get
            {
                return deleteSchichten;
            }
        }

        private static readonly RoutedUICommand deleteSchichten = new RoutedUICommand("MainWindov-TabbSchichten: Delete Schichten", "DeleteSchichten", typeof(CustomCommands));

        /// <summary>
        /// Edit Schichten
        /// </summary>
        public static RoutedUICommand EditSchichten
        {
            get
            {
                return editSchichten;
            }
        }

        private static readonly RoutedUICommand editSchichten = new RoutedUICommand("MainWindov-TabbSchichten: Edit Schichten", "EditSchichten", typeof(CustomCommands));

        /// <summary>
        /// SpeichernSchicht
        /// </summary>
        public static RoutedUICommand SchichtSpeichern
        {
            get
            {
                // The property is SchichtSpeichern while the field is speichernSchicht and the
                // Name is SpeichernSchicht. XAML must reference the property name, because that is
                // the member {x:Static} resolves.
                return speichernSchicht;
            }
        }

        private static readonly RoutedUICommand speichernSchicht = new RoutedUICommand("MainWindov-WndSchicht: Speichern Schicht", "SpeichernSchicht", typeof(CustomCommands));

        /// <summary>
        /// UebernehmenSchicht
        /// </summary>
        public static RoutedUICommand SchichtUebernehmen
        {
            get
            {
                // SchichtUebernehmen follows the same pattern: the property name differs from the
                // field uebernehmenSchicht and the Name UebernehmenSchicht, and only the property
                // is public.
                return uebernehmenSchicht;
            }
        }

        private static readonly RoutedUICommand uebernehmenSchicht = new RoutedUICommand("MainWindov-WndSchicht: Uebernehmen Schicht", "UebernehmenSchicht", typeof(CustomCommands));

        /// <summary>
        /// adminPasswortAendern
        /// </summary>
        public static RoutedUICommand AdminPasswortAendern
        {
            get
            {
                return adminPasswortAendern;
            }
        }

        /// <summary>
        /// The Text contains a non-ASCII character (ä). The source file's encoding must preserve
        /// it, or any label taken from Text will show a garbled character.
        /// </summary>
        private static readonly RoutedUICommand adminPasswortAendern = new RoutedUICommand("Admin Passwort ändern", "AdminPasswortAendern", typeof(CustomCommands));

        /// <summary>
        /// Schichtenuebersicht
        /// </summary>
        public static RoutedUICommand SchichtenUebersicht
        {
            get
            {
                return schichtenUebersicht;
            }
        }
        /// <summary>
        /// SchichtenUebersicht opens the same shift overview that the three plan commands below
        /// label themselves with; each is still a separate instance with its own binding.
        /// </summary>
        private static readonly RoutedUICommand schichtenUebersicht = new RoutedUICommand("MainWindov-Schichtenuebersicht: Schichtenuebersicht", "SchichtenUebersicht", typeof(CustomCommands));

        /// <summary>
        /// JahrSchichtenPlan
        /// </summary>
        public static RoutedUICommand JahrSchichtenPlan
        {
            get
            {
                return jahrSchichtenPlan;
            }
        }
        /// <summary>
        /// These four commands share one Text string, so a default label built from Text is
        /// identical for all four; only the instance and the Name string tell them apart.
        /// </summary>
        private static readonly RoutedUICommand jahrSchichtenPlan = new RoutedUICommand("MainWindov-Schichtenuebersicht: Schichtenuebersicht", "JahrSchichtenPlan", typeof(CustomCommands));

        /// <summary>
        /// WochenSchichtenPlan
        /// </summary>
        public static RoutedUICommand WochenSchichtenPlan
        {
            get
            {
                return wochenSchichtenPlan;
            }
        }
        /// <summary>
        /// WochenSchichtenPlan must be bound separately from the year and day plan commands,
        /// because a binding for one instance never matches another even when the Text is equal.
        /// </summary>
        private static readonly RoutedUICommand wochenSchichtenPlan = new RoutedUICommand("MainWindov-Schichtenuebersicht: Schichtenuebersicht", "WochenSchichtenPlan", typeof(CustomCommands));

        /// <summary>
        /// Tagesschichtenuebersicht
        /// </summary>
        public static RoutedUICommand TagesSchichtenPlan
        {
            get
            {
                return tagesSchichtenPlan;
            }
        }
        private static readonly RoutedUICommand tagesSchichtenPlan = new RoutedUICommand("MainWindov-Schichtenuebersicht: Schichtenuebersicht", "TagesSchichtenPlan", typeof(CustomCommands));

        /// <summary>
        /// Add Mitarbeiter in Gruppe
        /// </summary>
        public static RoutedUICommand AddGruppeMitarbeiter
        {
            get
            {
                return addGruppeMitarbeiter;
            }
        }

        /// <summary>
        /// The group member commands act inside the group dialog and are separate from AddGruppe
        /// and its siblings, so the dialog's bindings do not affect the group tab.
        /// </summary>
        private static readonly RoutedUICommand addGruppeMitarbeiter = new RoutedUICommand("Dialog WndGruppe: Add Mitarbeiter in Gruppe", "AddGruppeMitarbeiter", typeof(CustomCommands));

        /// <summary>
        /// Delete Mitarbeiter in Gruppe
        /// </summary>
        public static RoutedUICommand DeleteGruppeMitarbeiter
        {
            get
            {
                return deleteGruppeMitarbeiter;
            }
        }

        private static readonly RoutedUICommand deleteGruppeMitarbeiter = new RoutedUICommand("Dialog WndGruppe: Delete Mitarbeiter in Gruppe", "DeleteGruppeMitarbeiter", typeof(CustomCommands));

        /// <summary>
        /// Edit Mitarbeiter in Gruppe
        /// </summary>
        public static RoutedUICommand EditGruppeMitarbeiter
        {
            get
            {
                return editGruppeMitarbeiter;
            }
        }

        /// <summary>
        /// Editing a member of a group is a different instance from EditUser and has no Return
        /// gesture, so Enter in the member list does not raise it on its own.
        /// </summary>
        private static readonly RoutedUICommand editGruppeMitarbeiter = new RoutedUICommand("Dialog WndGruppe: Edit Mitarbeiter in Gruppe", "EditGruppeMitarbeiter", typeof(CustomCommands));

        /// <summary>
        /// Open Dialog JahrSchichtenUebersicht
        /// </summary>
        public static RoutedUICommand OpenDialogJahrSchichtenUebersicht
        {
            get
            {
                return openDialogJahrSchichtenUebersicht;
            }
        }

        /// <summary>
        /// The two OpenDialog commands only request opening a year or day overview; creating and
        /// showing the window is up to the Executed handler.
        /// </summary>
        private static readonly RoutedUICommand openDialogJahrSchichtenUebersicht = new RoutedUICommand("Dialog WndSchichtenUebersicht: Opening dialog JahrSchichtenUebersicht", "OpenDialogJahrSchichtenUebersicht", typeof(CustomCommands));

        /// <summary>
        /// Open Dialog TageSchichtenUebersicht
        /// </summary>
        public static RoutedUICommand OpenDialogTagSchichtenUebersicht
        {
            get
            {
                return openDialogTagSchichtenUebersicht;
            }
        }

        private static readonly RoutedUICommand openDialogTagSchichtenUebersicht = new RoutedUICommand("Dialog WndSchichtenUebersicht: Opening dialog TageSchichtenUebersicht", "OpenDialogTagSchichtenUebersicht", typeof(CustomCommands));

        /// <summary>
        /// Open Dialog DBKonfigurieren
        /// </summary>
        public static RoutedUICommand DBKonfigurieren
        {
            get
            {
                return dBKonfigurieren;
            }
        }

        /// <summary>
        /// The field name begins with "dB" to match the property DBKonfigurieren; the Text names
        /// TabEinstellungen and WndConnection, but binding is not restricted to them.
        /// </summary>
        private static readonly RoutedUICommand dBKonfigurieren = new RoutedUICommand("TabEinstellungen: Opening dialog WndConnection", "DBKonfigurieren", typeof(CustomCommands));

        /// <summary>
        /// CalendarEntryUebernehmen
        /// </summary>
        public static RoutedUICommand CalendarEntryUebernehmen
        {
            get
            {
                return calendarEntryUebernehmen;
            }
        }

        /// <summary>
        /// CalendarEntryUebernehmen and CalendarEntrySpeichern are the calendar entry's apply and
        /// save pair, as separate instances like the profile and shift pairs above.
        /// </summary>
        private static readonly RoutedUICommand calendarEntryUebernehmen = new RoutedUICommand("WndCalendarEntry: btnUebernehmen", "CalendarEntryUebernehmen", typeof(CustomCommands));

        /// <summary>
        /// CalendarEntrySpeichern
        /// </summary>
        public static RoutedUICommand CalendarEntrySpeichern
        {
            get
            {
                return calendarEntrySpeichern;
            }
        }

        private static readonly RoutedUICommand calendarEntrySpeichern = new RoutedUICommand("WndCalendarEntry: btnSpeichern", "CalendarEntrySpeichern", typeof(CustomCommands));

        /// <summary>
        /// CalendarSerialEntryErase
        /// </summary>
        public static RoutedUICommand CalendarSerialEntryErase
        {
            get
            {
                return calendarSerialEntryErase;
            }
        }

        /// <summary>
        /// CalendarSerialEntryErase is independent of the save and apply commands, so a series
        /// entry can be erased even while saving is reported unavailable, or the other way round.
        /// </summary>
        private static readonly RoutedUICommand calendarSerialEntryErase = new RoutedUICommand("WndCalendarEntry: btnSerialEntryErase", "CalendarSerialEntryErase", typeof(CustomCommands));

        /// <summary>
        /// CalendarHeuteButton
        /// </summary>
        public static RoutedUICommand CalendarHeuteButton
        {
            get
            {
                return calendarHeuteButton;
            }
        }

        /// <summary>
        /// The Text here is "DatePicker", which is what a default label taken from Text would show;
        /// XAML uses the property name CalendarHeuteButton.
        /// </summary>
        private static readonly RoutedUICommand calendarHeuteButton = new RoutedUICommand("DatePicker", "CalendarHeuteButton", typeof(CustomCommands));

        /// <summary>
        /// From here many commands share the Text "Ribbon". A MenuItem or other control that falls
        /// back to Command.Text would label them all alike, so ribbon controls need explicit
        /// labels.
        /// </summary>
        public static RoutedUICommand RibbonBtnTerminLeisten
        {
            get { return ribbonBtnTerminLeisten; }
        }

        private static readonly RoutedUICommand ribbonBtnTerminLeisten = new RoutedUICommand("Ribbon", "RibbonBtnTerminLeisten", typeof(CustomCommands));


        public static RoutedUICommand RibbonBtnMessages
        {
            get { return ribbonBtnMessages; }
        }

        private static readonly RoutedUICommand ribbonBtnMessages = new RoutedUICommand("Ribbon", "RibbonBtnMessages", typeof(CustomCommands));

        /// <summary>
        /// RibbonBtnSyncNow is distinct from the SyncService commands below, so a handler
        /// registered for those does not enable or run this ribbon button.
        /// </summary>
        public static RoutedUICommand RibbonBtnSyncNow
        {
            get { return ribbonBtnSyncNow; }
        }
        private static readonly RoutedUICommand ribbonBtnSyncNow = new RoutedUICommand("Ribbon", "RibbonBtnSyncNow", typeof(CustomCommands));

        public static RoutedUICommand RibbonBtnShowUMTab
        {
            get { return ribbonBtnShowUMTab; }
        }
        private static readonly RoutedUICommand ribbonBtnShowUMTab = new RoutedUICommand("Ribbon", "RibbonBtnShowUMTab", typeof(CustomCommands));

        /// <summary>
        /// This ribbon command is a different instance from AddUser, so a handler bound to AddUser
        /// does not respond to the ribbon button; each needs its own binding even if both lead to
        /// the same action.
        /// </summary>
        public static RoutedUICommand MitarbeiterHinzufuegenRibbonCommand
        {
            get { return mitarbeiterHinzufuegenRibbonCommand; }
        }
        private static readonly RoutedUICommand mitarbeiterHinzufuegenRibbonCommand = new RoutedUICommand("Ribbon", "MitarbeiterHinzufuegenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand AbteilungenRessourcenRibbonCommand
        {
            get { return abteilungenRessourcenRibbonCommand; }
        }
        private static readonly RoutedUICommand abteilungenRessourcenRibbonCommand = new RoutedUICommand("Ribbon", "AbteilungenRessourcenRibbonCommand", typeof(CustomCommands));

        /// <summary>
        /// GlobaleEinstellungenRibbonCommand and the ZE settings commands below are separate
        /// instances, so each ribbon entry can be enabled or hidden on its own through CanExecute.
        /// </summary>
        public static RoutedUICommand GlobaleEinstellungenRibbonCommand
        {
            get { return globaleEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand globaleEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "GlobaleEinstellungenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ZEEinstellungenRibbonCommand
        {
            get { return zEEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand zEEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "ZEEinstellungenRibbonCommand", typeof(CustomCommands));

        /// <summary>
        /// ZEMeineEinstellungenRibbonCommand and ZEGeneralEinstellungenRibbonCommand split one
        /// settings area into two instances with independent bindings.
        /// </summary>
        public static RoutedUICommand ZEMeineEinstellungenRibbonCommand
        {
            get { return zEMeineEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand zEMeineEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "ZEMeineEinstellungenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ZEGeneralEinstellungenRibbonCommand
        {
            get { return zEGeneralEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand zEGeneralEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "ZEGeneralEinstellungenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ZEProjektAndTatigkeit
        {
            get { return zEProjektAndTatigkeit; }
        }
        private static readonly RoutedUICommand zEProjektAndTatigkeit = new RoutedUICommand("Ribbon", "ZEProjektAndTatigkeit", typeof(CustomCommands));

        public static RoutedUICommand ZEMonatAbschluss
        {
            get { return zEMonatAbschluss; }
        }
        /// <summary>
        /// ZEMonatAbschluss carries no month or period; which month is closed has to come from the
        /// handler or the CommandParameter supplied by the ribbon control.
        /// </summary>
        private static readonly RoutedUICommand zEMonatAbschluss = new RoutedUICommand("Ribbon", "ZEMonatAbschluss", typeof(CustomCommands));  

        public static RoutedUICommand SyncServiceStart
        {
            get { return syncServiceStart; }
        }
        /// <summary>
        /// The seven sync service and task commands share one Text. Routing separates them by
        /// instance, so a handler shared among them must check e.Command to know which action was
        /// requested.
        /// </summary>
        private static readonly RoutedUICommand syncServiceStart = new RoutedUICommand("MainWindov-TabSyncService", "SyncServiceStart", typeof(CustomCommands));

        public static RoutedUICommand SyncServiceStop
        {
            get { return syncServiceStop; }
        }
        /// <summary>
        /// Start and Stop are independent objects, so keeping them mutually exclusive on screen is
        /// up to their CanExecute handlers. When service state changes outside user input,
        /// CommandManager.InvalidateRequerySuggested prompts WPF to ask those handlers again.
        /// </summary>
        private static readonly RoutedUICommand syncServiceStop = new RoutedUICommand("MainWindov-TabSyncService", "SyncServiceStop", typeof(CustomCommands));

        public static RoutedUICommand SyncServiceEnable
        {
            get { return syncServiceEnable; }
        }
        private static readonly RoutedUICommand syncServiceEnable = new RoutedUICommand("MainWindov-TabSyncService", "SyncServiceEnable", typeof(CustomCommands));

        public static RoutedUICommand SyncServiceDisable
        {
            get { return syncServiceDisable; }
        }
        private static readonly RoutedUICommand syncServiceDisable = new RoutedUICommand("MainWindov-TabSyncService", "SyncServiceDisable", typeof(CustomCommands));

        public static RoutedUICommand SyncServiceDelete
        {
            get { return syncServiceDelete; }
        }
        /// <summary>
        /// SyncServiceDelete is separate from Stop and Disable; a binding for delete does not imply
        /// the service was stopped first unless the handler does so.
        /// </summary>
        private static readonly RoutedUICommand syncServiceDelete = new RoutedUICommand("MainWindov-TabSyncService", "SyncServiceDelete", typeof(CustomCommands));

        public static RoutedUICommand SyncTaskEnable
        {
            get { return syncTaskEnable; }
        }
        /// <summary>
        /// SyncTaskEnable and SyncTaskDisable act at task level and do not share instances with the
        /// service-level Enable and Disable commands above.
        /// </summary>
        private static readonly RoutedUICommand syncTaskEnable = new RoutedUICommand("MainWindov-TabSyncService", "SyncTaskEnable", typeof(CustomCommands));

        public static RoutedUICommand SyncTaskDisable
        {
            get { return syncTaskDisable; }
        }
        private static readonly RoutedUICommand syncTaskDisable = new RoutedUICommand("MainWindov-TabSyncService", "SyncTaskDisable", typeof(CustomCommands));

        public static RoutedUICommand AdminPasswortRibbonCommand
        {
            get { return adminPasswortRibbonCommand; }
        }
        /// <summary>
        /// AdminPasswortRibbonCommand is a different instance from AdminPasswortAendern, so the
        /// ribbon entry and the other admin password command need separate bindings.
        /// </summary>
        private static readonly RoutedUICommand adminPasswortRibbonCommand = new RoutedUICommand("Ribbon", "AdminPasswortRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand GruppenRibbonCommand
        {
            get { return gruppenRibbonCommand; }
        }
        private static readonly RoutedUICommand gruppenRibbonCommand = new RoutedUICommand("Ribbon", "GruppenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand BerichteRibbonCommand
        {
            get { return berichteRibbonCommand; }
        }
        private static readonly RoutedUICommand berichteRibbonCommand = new RoutedUICommand("Ribbon", "BerichteRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ImporteAURibbonCommand
        {
            get { return importeAURibbonCommand; }
        }
        /// <summary>
        /// ImporteAURibbonCommand is one ribbon trigger; the import logic and its failures are
        /// handled wherever its Executed handler is registered.
        /// </summary>
        private static readonly RoutedUICommand importeAURibbonCommand = new RoutedUICommand("Ribbon", "ImporteAURibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand BerichtePlanungRibbonCommand
        {
            get { return berichtePlanungRibbonCommand; }
        }
        private static readonly RoutedUICommand berichtePlanungRibbonCommand = new RoutedUICommand("Ribbon", "BerichtePlanungRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand AbwesenheitenKonfigurierenRibbonCommand
        {
            get { return abwesenheitenKonfigurierenRibbonCommand; }
        }
        private static readonly RoutedUICommand abwesenheitenKonfigurierenRibbonCommand = new RoutedUICommand("Ribbon", "AbwesenheitenKonfigurierenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand FeiertageKonfigurierenRibbonCommand
        {
            get { return feiertageKonfigurierenRibbonCommand; }
        }
        private static readonly RoutedUICommand feiertageKonfigurierenRibbonCommand = new RoutedUICommand("Ribbon", "FeiertageKonfigurierenRibbonCommand", typeof(CustomCommands));

        /// <summary>
        /// AntragNeuRibbonCommand carries no request data; the new request is built by its handler.
        /// </summary>
        public static RoutedUICommand AntragNeuRibbonCommand
        {
            get { return antragNeuRibbonCommand; }
        }
        private static readonly RoutedUICommand antragNeuRibbonCommand = new RoutedUICommand("Ribbon", "AntragNeuRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ZeiterfassungRibbonCommand
        {
            get { return zeiterfassungRibbonCommand; }
        }
        private static readonly RoutedUICommand zeiterfassungRibbonCommand = new RoutedUICommand("Ribbon", "ZeiterfassungRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand InfoBoardRibbonCommand
        {
            get { return infoBoardRibbonCommand; }
        }
        private static readonly RoutedUICommand infoBoardRibbonCommand = new RoutedUICommand("Ribbon", "InfoBoardRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand ZeitprofileRibbonCommand
        {
            get { return zeitprofileRibbonCommand; }
        }
        private static readonly RoutedUICommand zeitprofileRibbonCommand = new RoutedUICommand("Ribbon", "ZeitprofileRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand SchichtenRibbonCommand
        {
            get { return schichtenRibbonCommand; }
        }
        private static readonly RoutedUICommand schichtenRibbonCommand = new RoutedUICommand("Ribbon", "SchichtenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand SchichtenuebersichtRibbonCommand
        {
            get { return schichtenuebersichtRibbonCommand; }
        }
        private static readonly RoutedUICommand schichtenuebersichtRibbonCommand = new RoutedUICommand("Ribbon", "SchichtenuebersichtRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand EigeneEinstellungenRibbonCommand
        {
            get { return eigeneEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand eigeneEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "EigeneEinstellungenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand AbteilungHinzufuegenRibbonCommand
        {
            get { return abteilungHinzufuegenRibbonCommand; }
        }
        private static readonly RoutedUICommand abteilungHinzufuegenRibbonCommand = new RoutedUICommand("Ribbon", "AbteilungHinzufuegenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand SchichtenEinstellungenRibbonCommand
        {
            get { return schichtenEinstellungenRibbonCommand; }
        }
        private static readonly RoutedUICommand schichtenEinstellungenRibbonCommand = new RoutedUICommand("Ribbon", "SchichtenEinstellungenRibbonCommand", typeof(CustomCommands));

        /// <summary>
        /// UpdateRibbonCommand and UpdateZERibbonCommand are two instances, so the two update
        /// entries can be enabled independently and run different handlers.
        /// </summary>
        public static RoutedUICommand UpdateRibbonCommand
        {
            get { return updateRibbonCommand; }
        }
        private static readonly RoutedUICommand updateRibbonCommand = new RoutedUICommand("Ribbon", "UpdateRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand UpdateZERibbonCommand
        {
            get { return updateZERibbonCommand; }
        }
        private static readonly RoutedUICommand updateZERibbonCommand = new RoutedUICommand("Ribbon", "UpdateZERibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand SyncDiensteRibbonCommand
        {
            get { return syncDiensteRibbonCommand; }
        }
        /// <summary>
        /// SyncDiensteRibbonCommand is yet another sync-related instance, distinct from
        /// RibbonBtnSyncNow and the SyncService commands, with its own binding.
        /// </summary>
        private static readonly RoutedUICommand syncDiensteRibbonCommand = new RoutedUICommand("Ribbon", "SyncDiensteRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand LizenzenRibbonCommand
        {
            get { return lizenzenRibbonCommand; }
        }
        private static readonly RoutedUICommand lizenzenRibbonCommand = new RoutedUICommand("Dialog BerichtOptionen", "LizenzenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand DatenbankverbindungSehenRibbonCommand
        {
            get { return datenbankverbindungSehenRibbonCommand; }
        }
        /// <summary>
        /// The two database ribbon commands, for viewing the connection and for backup, carry
        /// distinct Text values naming their dialogs, but still route only by instance.
        /// </summary>
        private static readonly RoutedUICommand datenbankverbindungSehenRibbonCommand = new RoutedUICommand("Dialog Datenbankverbindung", "DatenbankverbindungSehenRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand DatenbankSichernRibbonCommand
        {
            get { return datenbankSichernRibbonCommand; }
        }
        private static readonly RoutedUICommand datenbankSichernRibbonCommand = new RoutedUICommand("Dialog Datenbanksicherung", "DatenbankSichernRibbonCommand", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnMitarbeiterAuswaehlen
        {
            get { return berichtOptionenBtnMitarbeiterAuswaehlen; }
        }
        /// <summary>
        /// The BerichtOptionen buttons each get their own command: choosing employees, choosing a
        /// department, removing employees and running the report are independent, so each button's
        /// availability is decided separately.
        /// </summary>
        private static readonly RoutedUICommand berichtOptionenBtnMitarbeiterAuswaehlen = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnMitarbeiterAuswaehlen", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnAbteilungAuswaehlen
        {
            get { return berichtOptionenBtnAbteilungAuswaehlen; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnAbteilungAuswaehlen = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnAbteilungAuswaehlen", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnMitarbeiterEntfernen
        {
            get { return berichtOptionenBtnMitarbeiterEntfernen; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnMitarbeiterEntfernen = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnMitarbeiterEntfernen", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnBericht
        {
            get { return berichtOptionenBtnBericht; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnBericht = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnBericht", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnAbsencesSelectAll
        {
            get { return berichtOptionenBtnAbsencesSelectAll; }
        }
        /// <summary>
        /// Select-all and deselect-all come as separate instances for each list (absences,
        /// statuses, monthly absences), so each button pair binds its own handlers instead of one
        /// command taking a parameter.
        /// </summary>
        private static readonly RoutedUICommand berichtOptionenBtnAbsencesSelectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnAbsencesSelectAll", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnAbsencesDeselectAll
        {
            get { return berichtOptionenBtnAbsencesDeselectAll; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnAbsencesDeselectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnAbsencesDeselectAll", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnStatuseSelectAll
        {
            get { return berichtOptionenBtnStatuseSelectAll; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnStatuseSelectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnStatuseSelectAll", typeof(CustomCommands));

        public static RoutedUICommand BerichtOptionenBtnStatuseDeselectAll
        {
            get { return berichtOptionenBtnStatuseDeselectAll; }
        }
        private static readonly RoutedUICommand berichtOptionenBtnStatuseDeselectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtOptionenBtnStatuseDeselectAll", typeof(CustomCommands));

        public static RoutedUICommand BerichtMonatlichAn_AbwesenheitSelectAll
        {
            get { return berichtMonatlichAn_AbwesenheitSelectAll; }
        }
        /// <summary>
        /// The monthly absence pair is separate from the BerichtOptionen absence pair above, so a
        /// dialog that binds one pair does not enable the other.
        /// </summary>
        private static readonly RoutedUICommand berichtMonatlichAn_AbwesenheitSelectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtMonatlichAn_AbwesenheitSelectAll", typeof(CustomCommands));

        public static RoutedUICommand BerichtMonatlichAn_AbwesenheitDeselectAll
        {
            get { return berichtMonatlichAn_AbwesenheitDeselectAll; }
        }
        private static readonly RoutedUICommand berichtMonatlichAn_AbwesenheitDeselectAll = new RoutedUICommand("Dialog BerichtOptionen", "BerichtMonatlichAn_AbwesenheitDeselectAll", typeof(CustomCommands));

        public static RoutedUICommand DatenbankErstellenCommand
        {
            get { return datenbankErstellenCommand; }
        }
        /// <summary>
        /// The Text and Name of DatenbankErstellenCommand differ only in the case of the first
        /// letter; neither affects routing, which uses the instance.
        /// </summary>
        private static readonly RoutedUICommand datenbankErstellenCommand = new RoutedUICommand("datenbankErstellenCommand", "DatenbankErstellenCommand", typeof(CustomCommands));



        #region Custom Command


        /// <summary>
        /// OvertimeDetailsPropertis
        /// </summary>
        public static RoutedUICommand OvertimeDetailsPropertis
        {
            get
            {
                return overtimeDetailsPropertis;
            }
        }

        /// <summary>
        /// In the overtime details commands the Text equals the field name, so a default label
        /// taken from Text shows that identifier.
        /// </summary>
        private static readonly RoutedUICommand overtimeDetailsPropertis = new RoutedUICommand("overtimeDetailsPropertis", "OvertimeDetailsPropertis", typeof(CustomCommands));

        /// <summary>
        /// OvertimeDetailsEdit
        /// </summary>
        public static RoutedUICommand OvertimeDetailsEdit
        {
            get
            {
                return overtimeDetailsEdit;
            }
        }

        /// <summary>
        /// OvertimeDetailsEdit, OvertimeDetailsRemove and OvertimeDetailsAdd each route separately,
        /// so a details view enables edit and remove only where their bindings report true.
        /// </summary>
        private static readonly RoutedUICommand overtimeDetailsEdit = new RoutedUICommand("overtimeDetailsEdit", "OvertimeDetailsEdit", typeof(CustomCommands));

        /// <summary>
        /// OvertimeDetailsRemove
        /// </summary>
        public static RoutedUICommand OvertimeDetailsRemove
        {
            get
            {
                return overtimeDetailsRemove;
            }
        }

        private static readonly RoutedUICommand overtimeDetailsRemove = new RoutedUICommand("overtimeDetailsRemove", "OvertimeDetailsRemove", typeof(CustomCommands));

        /// <summary>
        /// OvertimeDetailsAdd
        /// </summary>
        public static RoutedUICommand OvertimeDetailsAdd
        {
            get
            {
                return overtimeDetailsAdd;
            }
        }

        private static readonly RoutedUICommand overtimeDetailsAdd = new RoutedUICommand("overtimeDetailsAdd", "OvertimeDetailsAdd", typeof(CustomCommands));

        #endregion


        #region Dialog WndBerichtePlanung

        /// <summary>
        /// JobBerichtEdit
        /// </summary>
        public static RoutedUICommand JobBerichtEdit
        {
            get
            {
                return jobBerichtEdit;
            }
        }

        /// <summary>
        /// The WndBerichtePlanung commands share the Text "Dialog WndBerichtePlanung"; which report
        /// job is edited, started, deleted or logged must come from the parameter or the dialog's
        /// selection.
        /// </summary>
        private static readonly RoutedUICommand jobBerichtEdit = new RoutedUICommand("Dialog WndBerichtePlanung", "JobBerichtEdit", typeof(CustomCommands));

        /// <summary>
        /// JobBerichtStart
        /// </summary>
        public static RoutedUICommand JobBerichtStart
        {
            get
            {
                return jobBerichtStart;
            }
        }

        /// <summary>
        /// JobBerichtStart only requests a start; any long-running report work behind it runs in
        /// the handler, and its CanExecute decides whether the start button is available meanwhile.
        /// </summary>
        private static readonly RoutedUICommand jobBerichtStart = new RoutedUICommand("Dialog WndBerichtePlanung", "JobBerichtStart", typeof(CustomCommands));

        /// <summary>
        /// JobBerichtDelete
        /// </summary>
        public static RoutedUICommand JobBerichtDelete
        {
            get
            {
                return jobBerichtDelete;
            }
        }

        private static readonly RoutedUICommand jobBerichtDelete = new RoutedUICommand("Dialog WndBerichtePlanung", "JobBerichtDelete", typeof(CustomCommands));


        /// <summary>
        /// JobBerichLogShow
        /// </summary>
        public static RoutedUICommand JobBerichLogShow
        {
            get
            {
                return jobBerichLogShow;
            }
        }

        /// <summary>
        /// JobBerichLogShow is separate from DialogLogsShow below, so showing a job's log and
        /// opening the general log dialog are different bindings.
        /// </summary>
        private static readonly RoutedUICommand jobBerichLogShow = new RoutedUICommand("Dialog WndBerichtePlanung", "JobBerichLogShow", typeof(CustomCommands));

        #endregion

        #region Dialog WndProtokoll

        /// <summary>
        /// DialogLogsShow
        /// </summary>
        public static RoutedUICommand DialogLogsShow
        {
            get
            {
                return dialogLogsShow;
            }
        }
        /// <summary>
        /// The initializer is split over several lines but is still a single static readonly
        /// assignment made during type initialization.
        /// </summary>
        private static readonly RoutedUICommand dialogLogsShow

            = new RoutedUICommand("Dialog WndProtokoll", "DialogLogsShow", typeof(CustomCommands));

        #endregion


        #region MainWindov - Support

        /// <summary>
        /// Send10DaysOfLogs
        /// </summary>
        public static RoutedUICommand Send10DaysOfLogs
        {
            // The ten-day span exists only in the identifier; the command carries no range, so the
            // Executed handler is what applies it.
            get
            {
                return send10DaysOfLogs;
            }
        }

        private static readonly RoutedUICommand send10DaysOfLogs

            = new RoutedUICommand("MainWindov - Support", "Send10DaysOfLogs", typeof(CustomCommands));

        /// <summary>
        /// SendAllLogs
        /// </summary>
        public static RoutedUICommand SendAllLogs
        {
            get
            {
                return sendAllLogs;
            }
        }

        /// <summary>
        /// SendAllLogs is a separate instance from Send10DaysOfLogs, so the two support actions can
        /// be bound to different buttons and enabled independently.
        /// </summary>
        private static readonly RoutedUICommand sendAllLogs

            = new RoutedUICommand("MainWindov - Support", "SendAllLogs", typeof(CustomCommands));



        #endregion

        #endregion

    }
}
