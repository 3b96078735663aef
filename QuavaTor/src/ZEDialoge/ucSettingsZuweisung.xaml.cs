/*
 * Lets the user view and edit the links between customers, time-tracking projects, time types and
 * employees, shown as four lists of zuweisungItem rows. Each Load method fetches one entity set
 * from a facade, filters it and wraps each entity in a row whose tag keeps the entity. Selecting a
 * row in one list clears the other three selections, checks the rows already linked to the
 * selected entity, and lets CheckSelection make only those three lists checkable. Clicking a row's
 * checkbox goes through CheckBox_Click, which picks a pair method by selected list and row type to
 * add or remove that one link. The other handlers open create, edit, delete and overview dialogs
 * and reload the affected list.
 */
using QuavaTor.Businnes;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Color = System.Drawing.Color;
using Colors = System.Windows.Media.Colors;
using Control = System.Windows.Controls.Control;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaction logic for ucSettingsZuweisung.xaml
    /// </summary>
    public partial class ucSettingsZuweisung : UserControl
    {
        /// <summary>
        /// Captured once in the constructor. The `as` cast leaves it null when the application's
        /// main window is not a MainWindow. It owns the employee dialogs, and its li member is
        /// tested before deletes.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Public one-shot flag for UcSettingsZuweisungLoaded. While true, the next call loads
        /// everything. That call sets it to false, so later calls do nothing until some caller sets
        /// it back to true.
        /// </summary>
        public bool isNewUser = true;

        public ucSettingsZuweisung()
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Performs the initial population once; the isNewUser guard turns every later call into a
        /// no-op. All loading runs under a WaitCursor that is disposed when the using block ends.
        /// </summary>
        public void UcSettingsZuweisungLoaded()
        {
            if(!isNewUser)
                return;
            // The flag is cleared before any loading starts, so a repeated call returns early even
            // if this one fails part way through.
            isNewUser = false;
            using (new WaitCursor())
            {
                // Projects can be browsed and created only when both time tracking and its
                // projects feature are active. Otherwise the project list and its new-project
                // button are disabled, but the list is still filled below.
                if (!SingletonBusinessFacade.Instance.IsZeiterfassungAktiviert()
                    || !SingletonBusinessFacade.Instance.IsZEProjectsAktiviert())
                {
                    listProjekt.IsEnabled = false;
                    btnNeuesProjekt.IsEnabled = false;
                }

                // gridDemo is collapsed only when both time tracking and the types feature are
                // active; if either is off it is shown.
                gridDemo.Visibility = !SingletonBusinessFacade.Instance.IsZeiterfassungAktiviert()
                                      || !SingletonBusinessFacade.Instance.IsZETypesAktiviert()
                    ? Visibility.Visible
                    : Visibility.Collapsed;

                // All four lists must be filled before CheckSelection, because it walks their
                // Items. With nothing selected yet, it only resets the checkable flags and the
                // border colours.
                LoadKunden();
                LoadProjekte();
                LoadTypen();
                LoadMitarbeiter();
                CheckSelection();
                //Background-Color/Highlightning von ListBox-Items deaktivieren
                borderKunde.Background = new SolidColorBrush(Colors.White);
                // Together with the line above, this overrides the resource colour CheckSelection
                // just applied, so all four borders start white; later CheckSelection calls set
                // them back.
                borderProjekt.Background = new SolidColorBrush(Colors.White);
                borderMitarbeiter.Background = new SolidColorBrush(Colors.White);
                borderTyp.Background = new SolidColorBrush(Colors.White);
            }
        }

        /// <summary>
        /// Rebuilds the customer list from scratch. If the facade throws, the error is logged and
        /// the loop runs over the empty default, so the list is shown empty rather than left as it
        /// was. A customer with ID 0 is never listed.
        /// </summary>
        private void LoadKunden()
        {
            List<Kunde> kunden = new List<Kunde>();
            try
            {
                kunden = SingletonBusinessFacade.Instance.ErmittleKunden(false);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            List<zuweisungItem> items = new List<zuweisungItem>();
            foreach (Kunde kunde in kunden)
            {
                if (kunde.ID == 0)
                    continue;
                // `IsChecked == false` on a bool? is false for both true and null. Inactive
                // customers are therefore hidden only while the checkbox is definitely unchecked;
                // an indeterminate state shows them.
                if (!kunde.Aktiv && checkDeactivated.IsChecked == false)
                    continue; //überspringt die nicht aktiven bei Bedarf
                //Mit der neuen Anzeige-Liste ins Control "ListBox" übernehmen
                zuweisungItem item;
                // Customer rows are always white on black. active records the customer's state,
                // and tag keeps the Kunde so later handlers can cast it back and read its ID.
                item = new zuweisungItem(kunde.Bezeichnung);
                item.background = new SolidColorBrush(Colors.White);
                item.foreground = new SolidColorBrush(Colors.Black);
                item.active = kunde.Aktiv;
                item.tag = kunde;
                items.Add(item);
            }
            // A new ItemsSource replaces every previous row object, so check and checkable flags
            // set earlier are lost until the next selection handler or CheckSelection sets them
            // again.
            listKunde.ItemsSource = items;
            listKunde.Items.Refresh();
        }

        /// <summary>
        /// Same pattern as LoadKunden, for time projects. Projects flagged IsEmptyProject are never
        /// listed. Disabled projects are skipped only while checkDeactivated is false, and a facade
        /// failure is logged and yields an empty list.
        /// </summary>
        private void LoadProjekte()
        {
            List<TimeTableProject> projekt = new List<TimeTableProject>();
            try
            {
                projekt = SingletonBusinessFacade.Instance.GetTimeProjects().ToList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            List<zuweisungItem> items = new List<zuweisungItem>();
            foreach (TimeTableProject proj in projekt)
            {
                if (proj.IsEmptyProject)
                    continue;
                if (!proj.IsEnabled && checkDeactivated.IsChecked == false)
                    continue; //überspringt die nicht aktiven bei Bedarf
                //Mit der neuen Anzeige-Liste ins Control "ListBox" übernehmen
                zuweisungItem item;
                item = new zuweisungItem(proj.Name);
                item.background = new SolidColorBrush(Colors.White);
                // The stored colour is cast to int and read by System.Drawing.Color.FromArgb as a
                // packed 32-bit ARGB value. Its four bytes are then copied into a WPF colour. For
                // example, 0xFF336699 gives A=255, R=0x33, G=0x66, B=0x99. Without a stored value,
                // the white default stays.
                if (proj.BackColor.HasValue)
                {
                    var color = Color.FromArgb((int)proj.BackColor);
                    System.Windows.Media.Color farbe =
                        System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    item.background = new SolidColorBrush(farbe);
                }

                item.foreground = new SolidColorBrush(Colors.Black);
                // The foreground uses the same conversion, including the alpha byte. Without a
                // ForeColor, the text stays black.
                if (proj.ForeColor.HasValue)
                {
                    var color = Color.FromArgb((int)proj.ForeColor);
                    System.Windows.Media.Color farbe =
                        System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    item.foreground = new SolidColorBrush(farbe);
                }

                // active mirrors IsEnabled. tag keeps the TimeTableProject, whose ID the handlers
                // compare with the Id of Projekt objects returned by the facade.
                item.active = proj.IsEnabled;
                item.tag = proj;
                items.Add(item);
            }
            listProjekt.ItemsSource = items;
            listProjekt.Items.Refresh();
        }

        /// <summary>
        /// Loads time types the same way as LoadProjekte, including the colour conversion, the
        /// disabled filter and the empty list on failure.
        /// </summary>
        private void LoadTypen()
        {
            List<TimeTableType> typen = new List<TimeTableType>();
            try
            {
                typen = SingletonBusinessFacade.Instance.GetTimeTypes().ToList();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            List<zuweisungItem> items = new List<zuweisungItem>();
            foreach (TimeTableType typ in typen)
            {
                // IDs 0 and 1 are excluded whatever checkDeactivated says, so those two types can
                // never be selected or assigned in this control.
                if (typ.ID == 0 || typ.ID == 1)
                    continue;
                if (!typ.IsEnabled && checkDeactivated.IsChecked == false)
                    continue; //überspringt die nicht aktiven bei Bedarf
                //Mit der neuen Anzeige-Liste ins Control "ListBox" übernehmen
                zuweisungItem item;
                item = new zuweisungItem(typ.Name);
                item.background = new SolidColorBrush(Colors.White);
                if (typ.BackColor.HasValue)
                {
                    var color = Color.FromArgb((int)typ.BackColor);
                    System.Windows.Media.Color farbe =
                        System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    item.background = new SolidColorBrush(farbe);
                }

                item.foreground = new SolidColorBrush(Colors.Black);
                if (typ.ForeColor.HasValue)
                {
                    var color = Color.FromArgb((int)typ.ForeColor);
                    System.Windows.Media.Color farbe =
                        System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
                    item.foreground = new SolidColorBrush(farbe);
                }

                item.active = typ.IsEnabled;
                item.tag = typ;
                items.Add(item);
            }
            listTypen.ItemsSource = items;
            listTypen.Items.Refresh();
        }

        /// <summary>
        /// Employees come from a different facade, QuavaTor.Businnes.Facade, as User objects, and
        /// there is no ID filter. Hidden users take the role of inactive ones: they are skipped
        /// while checkDeactivated is false, and active is the inverse of IsHidden.
        /// </summary>
        private void LoadMitarbeiter()
        {
            List<User> users = new List<User>();
            try
            {
                users = QuavaTor.Businnes.Facade.Instance.GetVisibleUsers();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            List<zuweisungItem> items = new List<zuweisungItem>();
            foreach (User user in users)
            {
                if (user.IsHidden && checkDeactivated.IsChecked == false)
                    continue;
                //Mit der neuen Anzeige-Liste ins Control "ListBox" übernehmen
                zuweisungItem item;
                item = new zuweisungItem(user.FullName);
                item.background = new SolidColorBrush(Colors.White);
                item.foreground = new SolidColorBrush(Colors.Black);
                item.active = !user.IsHidden;
                item.tag = user;
                items.Add(item);
            }
            listMitarbeiter.ItemsSource = items;
            listMitarbeiter.Items.Refresh();
        }

        /// <summary>
        /// Customer selected. The other lists are deselected first, so that ClearSelection's call
        /// to CheckSelection sees only this list selected. Then the projects, employees and types
        /// linked to this customer are checked.
        /// </summary>
        private void listKunde_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Also reached when another handler sets this list's SelectedIndex to -1. Returning
            // here stops that deselection from rerunning the lookups.
            if (listKunde.SelectedItem == null)
                return;
            listProjekt.SelectedIndex = -1;
            listTypen.SelectedIndex = -1;
            listMitarbeiter.SelectedIndex = -1;
            ClearSelection();

            Kunde kunde = null;
            List<Projekt> projekte = new List<Projekt>();
            // Lookup failures are swallowed here. projekte then stays empty, so no project row is
            // checked.
            try
            {
                kunde = (Kunde)((zuweisungItem)listKunde.SelectedItem).tag;
                projekte = SingletonBusinessFacade.Instance.ErmittleZugeordneteProjekte(kunde);
            }
            catch (Exception ex)
            {
            }

            // A row is checked when some assigned Projekt has an Id equal to the row's
            // TimeTableProject.ID. Example: assigned Ids {3, 7} check the rows for projects 3 and
            // 7 and leave every other project row unchecked.
            foreach (zuweisungItem item in listProjekt.Items)
            {
                item.check = false;
                if (projekte.Any(kp => kp.Id == ((TimeTableProject)item.tag).ID))
                    item.check = true;
            }

            // Refresh makes the list re-read its rows. This shows both the new check flags and the
            // checkable flags set by CheckSelection.
            listProjekt.Items.Refresh();

            //hier noch die zugeordneten Mitarbeiter
            List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
            try
            {
                // A failure here leaves mitarbeiters empty, so no employee row is checked.
                mitarbeiters = SingletonBusinessFacade.Instance.ErmittleKundenZugeordneteMitarbeiter(kunde);
            }
            catch (Exception ex)
            {
            }

            foreach (zuweisungItem item in listMitarbeiter.Items)
            {
                item.check = false;
                // Matching is by ID: the Mitarbeiter ID from the facade against the ID of the User
                // kept in the row.
                if (mitarbeiters.Any(pm => pm.ID == ((User)item.tag).ID))
                    item.check = true;
            }

            listMitarbeiter.Items.Refresh();

            //hier noch die zugeordneten Typen
            var typen = SingletonBusinessFacade.Instance.ErmittleKundenZugeordneteType(kunde);
            // The type lookup just above runs outside any try block. An exception from it
            // propagates out of the handler, and the type rows stay unchecked as ClearSelection
            // left them.
            foreach (zuweisungItem item in listTypen.Items)
            {
                item.check = false;
                if (typen.Any(typ => typ.ID == ((TimeTableType)item.tag).ID))
                    item.check = true;
            }
            listTypen.Items.Refresh();
        }

        /// <summary>
        /// Project selected. The Projekt handed to the facade is a stub that carries only the ID.
        /// Customers are checked per row: ErmittleZugeordneteProjekte runs once for every customer
        /// row, so 40 listed customers mean 40 facade calls. A row is checked if its customer's
        /// projects include this ID.
        /// </summary>
        private void listProjekt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listProjekt.SelectedItem == null)
                return;
            listKunde.SelectedIndex = -1;
            listTypen.SelectedIndex = -1;
            listMitarbeiter.SelectedIndex = -1;
            ClearSelection();

            Projekt projekt = new Projekt()
            {
                Id = ((TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag).ID
            };
            foreach (zuweisungItem item in listKunde.Items)
            {
                item.check = false;

                // Each customer row gets its own lookup. A failing lookup affects only that row,
                // which stays unchecked.
                List<Projekt> projekte = new List<Projekt>();
                try
                {
                    var kunde = (Kunde)item.tag;
                    projekte = SingletonBusinessFacade.Instance.ErmittleZugeordneteProjekte(kunde);
                }
                catch (Exception ex)
                {
                }

                if (projekte.Any(kp => kp.Id == projekt.Id))
                    item.check = true;
            }

            listKunde.Items.Refresh();

            //hier noch die zugeordneten Mitarbeiter
            List<Mitarbeiter> mitarbeiters =
                SingletonBusinessFacade.Instance.ErmittleZugeordneteMitarbeiter(projekt);
            // Employees and types are each fetched once for the project. Neither lookup is wrapped
            // in a try block.
            foreach (zuweisungItem item in listMitarbeiter.Items)
            {
                item.check = false;
                if (mitarbeiters.Any(pm => pm.ID == ((User)item.tag).ID))
                    item.check = true;
            }

            listMitarbeiter.Items.Refresh();

            //hier noch die zugeordneten Typen
            var typen = SingletonBusinessFacade.Instance.ErmittleProjekteZugeordneteType(projekt);
            foreach (zuweisungItem item in listTypen.Items)
            {
                item.check = false;
                if (typen.Any(typ => typ.ID == ((TimeTableType)item.tag).ID))
                    item.check = true;
            }
            listTypen.Items.Refresh();
        }

        /// <summary>
        /// Employee selected. The User in the row's tag is wrapped in a Mitarbeiter for the facade.
        /// Customers and types each need one lookup. Projects are checked per row by loading each
        /// project's employees and searching them for this employee's ID.
        /// </summary>
        private void listMitarbeiter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listMitarbeiter.SelectedItem == null)
                return;
            listKunde.SelectedIndex = -1;
            listProjekt.SelectedIndex = -1;
            listTypen.SelectedIndex = -1;
            ClearSelection();

            Mitarbeiter mitarbeiter = new Mitarbeiter((User)((zuweisungItem)listMitarbeiter.SelectedItem).tag);
            List<Kunde> kunden = SingletonBusinessFacade.Instance.ErmittleMitarbeiterZugeordneteKunden(mitarbeiter);
            foreach (zuweisungItem item in listKunde.Items)
            {
                item.check = false;
                if (kunden.Any(k => k.ID == ((Kunde)item.tag).ID))
                    item.check = true;
            }

            listKunde.Items.Refresh();

            foreach (zuweisungItem listviewitem in listProjekt.Items)
            {
                // One facade call per project row. An exception leaves that row's list empty, so
                // the row stays unchecked.
                List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                try
                {
                    Projekt projekt = new Projekt()
                    {
                        Id = ((TimeTableProject)listviewitem.tag).ID
                    };
                    mitarbeiters = SingletonBusinessFacade.Instance.ErmittleZugeordneteMitarbeiter(projekt);
                }
                catch (Exception ex)
                {
                }

                listviewitem.check = false;
                // The comparison uses mitarbeiter.ID, taken from the Mitarbeiter built from the
                // selected User.
                if (mitarbeiters.Any(pm => pm.ID == mitarbeiter.ID))
                    listviewitem.check = true;
            }

            listProjekt.Items.Refresh();

            //hier noch die zugeordneten typen
            var typen = SingletonBusinessFacade.Instance.ErmittleMitarbeiterZugeordneteTypen(mitarbeiter);
            foreach (zuweisungItem item in listTypen.Items)
            {
                item.check = false;
                if (typen.Any(typ => typ.ID == ((TimeTableType)item.tag).ID))
                    item.check = true;
            }

            listTypen.Items.Refresh();
        }

        /// <summary>
        /// Type selected. The type is passed to the facade as an Artikel whose ID is the type ID.
        /// Customers and projects come from one lookup each. Employees are checked per row by
        /// loading each user's types and looking for this ID.
        /// </summary>
        private void listTypen_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (listTypen.SelectedItem == null)
                return;
            listKunde.SelectedIndex = -1;
            listProjekt.SelectedIndex = -1;
            listMitarbeiter.SelectedIndex = -1;
            ClearSelection();

            Artikel artikel = new Artikel()
            {
                ID = ((TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag).ID
            };
            var kunden = SingletonBusinessFacade.Instance.ErmittleTypeZugeordneteKunden(artikel);
            foreach (zuweisungItem item in listKunde.Items)
            {
                item.check = false;
                if (kunden.Any(k => k.ID == ((Kunde)item.tag).ID))
                    item.check = true;
            }

            listKunde.Items.Refresh();

            List<Projekt> projekte = SingletonBusinessFacade.Instance.ErmittleTypeZugeordneteProjekte(artikel);
            foreach (zuweisungItem item in listProjekt.Items)
            {
                item.check = false;
                if (projekte.Any(p => p.Id == ((TimeTableProject)item.tag).ID))
                    item.check = true;
            }

            listProjekt.Items.Refresh();

            foreach (zuweisungItem item in listMitarbeiter.Items)
            {
                // One facade call per employee row. A failure leaves typen empty, so that employee
                // stays unchecked.
                List<Artikel> typen = new List<Artikel>();
                try
                {
                    User user = (User)item.tag;
                    typen = SingletonBusinessFacade.Instance.ErmittleMitarbeiterZugeordneteTypen(new Mitarbeiter(user));
                }
                catch (Exception ex)
                {
                }

                item.check = false;
                if (typen.Any(mt =>mt.ID == artikel.ID))
                    item.check = true;
            }

            listMitarbeiter.Items.Refresh();
        }

        /// <summary>
        /// Unchecks every row in all four lists. CheckSelection then recomputes which rows are
        /// checkable and refreshes the lists. Each selection handler calls this before it sets new
        /// check flags.
        /// </summary>
        private void ClearSelection()
        {
            foreach (zuweisungItem item in listKunde.Items)
                item.check = false;
            foreach (zuweisungItem item in listProjekt.Items)
                item.check = false;
            foreach (zuweisungItem item in listTypen.Items)
                item.check = false;
            foreach (zuweisungItem item in listMitarbeiter.Items)
                item.check = false;
            CheckSelection();
        }

        /// <summary>
        /// Makes every row uncheckable and gives every border the ButtonBackgroundColor2 resource
        /// colour. If a list has a selection, the other three borders turn white and their rows
        /// become checkable. The selected list never offers checkboxes, and with no selection no
        /// list does. Example: with a project selected, customer, employee and type rows become
        /// checkable and only the project border keeps the resource colour.
        /// </summary>
        private void CheckSelection()
        {
            foreach (zuweisungItem item in listKunde.Items)
                item.checkable = false;
            foreach (zuweisungItem item in listProjekt.Items)
                item.checkable = false;
            foreach (zuweisungItem item in listTypen.Items)
                item.checkable = false;
            foreach (zuweisungItem item in listMitarbeiter.Items)
                item.checkable = false;
            // These refreshes run before the branches below set checkable to true. The selection
            // handlers refresh the other three lists after calling this, and that later refresh is
            // what shows the new flags.
            listKunde.Items.Refresh();
            listProjekt.Items.Refresh();
            listMitarbeiter.Items.Refresh();
            listTypen.Items.Refresh();

            //Diese eignen sich nicht zum Highlightning, es gibt immer die Haupt-Checkmöglichkeiten
            borderKunde.Background = new SolidColorBrush((System.Windows.Media.Color)FindResource("ButtonBackgroundColor2"));
            borderProjekt.Background = new SolidColorBrush((System.Windows.Media.Color)FindResource("ButtonBackgroundColor2"));
            borderMitarbeiter.Background = new SolidColorBrush((System.Windows.Media.Color)FindResource("ButtonBackgroundColor2"));
            borderTyp.Background = new SolidColorBrush((System.Windows.Media.Color)FindResource("ButtonBackgroundColor2"));

            // With no selection anywhere, every row stays uncheckable and every border keeps the
            // resource colour.
            if (listKunde.SelectedItem == null
                && listProjekt.SelectedItem == null
                && listTypen.SelectedItem == null
                && listMitarbeiter.SelectedItem == null)
                return;
            // Only the first selected list, in the order customer, project, employee, type, is
            // honoured. The selection handlers keep at most one list selected, so normally exactly
            // one branch applies.
            if (listKunde.SelectedItem != null)
            {
                borderProjekt.Background = new SolidColorBrush(Colors.White);
                borderMitarbeiter.Background = new SolidColorBrush(Colors.White);
                borderTyp.Background = new SolidColorBrush(Colors.White);
                foreach (zuweisungItem item in listProjekt.Items) item.checkable = true;
                foreach (zuweisungItem item in listMitarbeiter.Items) item.checkable = true;
                foreach (zuweisungItem item in listTypen.Items) item.checkable = true;
            }
            else if (listProjekt.SelectedItem != null)
            {
                borderKunde.Background = new SolidColorBrush(Colors.White);
                borderMitarbeiter.Background = new SolidColorBrush(Colors.White);
                borderTyp.Background = new SolidColorBrush(Colors.White);
                foreach (zuweisungItem item in listKunde.Items) item.checkable = true;
                foreach (zuweisungItem item in listMitarbeiter.Items) item.checkable = true;
                foreach (zuweisungItem item in listTypen.Items) item.checkable = true;
            }
            else if (listMitarbeiter.SelectedItem != null)
            {
                borderKunde.Background = new SolidColorBrush(Colors.White);
                borderProjekt.Background = new SolidColorBrush(Colors.White);
                borderTyp.Background = new SolidColorBrush(Colors.White);
                foreach (zuweisungItem item in listKunde.Items) item.checkable = true;
                foreach (zuweisungItem item in listProjekt.Items) item.checkable = true;
                foreach (zuweisungItem item in listTypen.Items) item.checkable = true;
            }
            else if (listTypen.SelectedItem != null)
            {
                borderKunde.Background = new SolidColorBrush(Colors.White);
                borderProjekt.Background = new SolidColorBrush(Colors.White);
                borderMitarbeiter.Background = new SolidColorBrush(Colors.White);
                foreach (zuweisungItem item in listKunde.Items) item.checkable = true;
                foreach (zuweisungItem item in listProjekt.Items) item.checkable = true;
                foreach (zuweisungItem item in listMitarbeiter.Items) item.checkable = true;
            }
        }

        #region Zuordnung

        /// <summary>
        /// Customer/project link. Like every pair method below, it returns without a facade call
        /// and without a message when the logged-in user may not administer projects. It builds
        /// stub entities holding only IDs and puts the one project in a single-element list. A true
        /// zuweisen adds the link; false removes it. Exceptions are logged, not shown.
        /// </summary>
        private void KundeProjekt(bool zuweisen, int projektID, long kundeID)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            if (zuweisen)
            {
                try
                {
                    Kunde kunde = new Kunde()
                    {
                        ID = kundeID
                    };
                    List<Projekt> projekte = new List<Projekt>();
                    projekte.Add(new Projekt()
                    {
                        Id = projektID
                    });
                    SingletonBusinessFacade.Instance.ProjekteKundenZuordnen(kunde, projekte);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
            else
            {
                try
                {
                    Kunde kunde = new Kunde()
                    {
                        ID = kundeID
                    };
                    List<Projekt> projekte = new List<Projekt>();
                    projekte.Add(new Projekt()
                    {
                        Id = projektID
                    });
                    SingletonBusinessFacade.Instance.ProjektKundenNichtZuordnen(kunde, projekte);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// Customer/employee link. Adding and removing share one try block, and the facade call is
        /// chosen by zuweisen.
        /// </summary>
        private void KundeMitarbeiter(bool zuweisen, long kundeID, ulong mitarbeiterID)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            try
            {
                Kunde kunde = new Kunde()
                {
                    ID = kundeID
                };
                List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                Mitarbeiter mitarbeiter = new Mitarbeiter()
                {
                    ID = mitarbeiterID
                };
                mitarbeiters.Add(mitarbeiter);
                if (zuweisen)
                    SingletonBusinessFacade.Instance.MitarbeiterKundeZuordnen(kunde, mitarbeiters);
                else
                    SingletonBusinessFacade.Instance.MitarbeiterKundenNichtZuordnen(kunde, mitarbeiters);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Customer/type link. The type travels as an Artikel whose ID is the type ID.
        /// </summary>
        private void KundeType(bool zuweisen, long kundeID, int typeId)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            try
            {
                Kunde kunde = new Kunde()
                {
                    ID = kundeID
                };
                List<Artikel> artikel = new List<Artikel>();
                Artikel type = new Artikel()
                {
                    ID = typeId
                };
                artikel.Add(type);
                if (zuweisen)
                    SingletonBusinessFacade.Instance.TypenKundeZuordnen(kunde, artikel);
                else
                    SingletonBusinessFacade.Instance.TypeKundenNichtZuordnen(kunde, artikel);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Project/employee link, added with MitarbeiterProjektZuordnen or removed with
        /// MitarbeiterProjektNichtZuordnen.
        /// </summary>
        private void ProjektMitarbeiter(bool zuweisen, int projektID, ulong mitarbeiterID)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            if (zuweisen)
            {
                try
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    mitarbeiters.Add(new Mitarbeiter()
                    {
                        ID = mitarbeiterID
                    });
                    Projekt projekt = new Projekt()
                    {
                        Id = projektID
                    };
                    SingletonBusinessFacade.Instance.MitarbeiterProjektZuordnen(projekt, mitarbeiters);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
            else
            {
                try
                {
                    List<Mitarbeiter> mitarbeiters = new List<Mitarbeiter>();
                    mitarbeiters.Add(new Mitarbeiter()
                    {
                        ID = mitarbeiterID
                    });
                    Projekt projekt = new Projekt()
                    {
                        Id = projektID
                    };
                    SingletonBusinessFacade.Instance.MitarbeiterProjektNichtZuordnen(projekt, mitarbeiters);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// Project/type link, again with the type wrapped as a single Artikel.
        /// </summary>
        private void ProjekteType(bool zuweisen, int projekteId, int typeId)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            try
            {
                Projekt projekt = new Projekt()
                {
                    Id = projekteId
                };
                List<Artikel> artikel = new List<Artikel>();
                Artikel type = new Artikel()
                {
                    ID = typeId
                };
                artikel.Add(type);
                if (zuweisen)
                    SingletonBusinessFacade.Instance.TypenProjektZuordnen(projekt, artikel);
                else
                    SingletonBusinessFacade.Instance.TypeProjekteNichtZuordnen(projekt, artikel);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Employee/type link. The parameter order is type ID first and employee ID second, and
        /// both call sites follow it.
        /// </summary>
        private void MitarbeiterTyp(bool zuweisen, int typID, ulong mitarbeiterID)
        {
            if (!SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                return;
            if (zuweisen)
            {
                try
                {
                    Mitarbeiter mitarbeiter = new Mitarbeiter()
                    {
                        ID = mitarbeiterID
                    };
                    List<Artikel> typen = new List<Artikel>();
                    typen.Add(new Artikel()
                    {
                        ID = typID
                    });
                    SingletonBusinessFacade.Instance.TypenMitarbeiterZuordnen(mitarbeiter, typen);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
            else
            {
                try
                {
                    Mitarbeiter mitarbeiter = new Mitarbeiter()
                    {
                        ID = mitarbeiterID
                    };
                    List<Artikel> typen = new List<Artikel>();
                    typen.Add(new Artikel()
                    {
                        ID = typID
                    });
                    SingletonBusinessFacade.Instance.MitarbeiterTypenNichtZuordnen(mitarbeiter, typen);
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }
        }

        /// <summary>
        /// Turns one checkbox click into one link change. The row comes from the checkbox's
        /// DataContext. If the sender is not a CheckBox, or its context is not a zuweisungItem, the
        /// exception is logged and item stays null. The branch depends on which list holds the
        /// selection and on the clicked row's tag type. Each of the six pair methods is reachable
        /// from either side, giving twelve branches.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            zuweisungItem item = null;
            try
            {
                item = (zuweisungItem)(sender as CheckBox).DataContext;
            }
            catch (Exception exx)
            {
                AppLogManager.Error(exx);
            }

            if (item == null)
                return;
            // Example: with customer 12 selected, checking the row of project 5 takes this branch
            // and calls KundeProjekt(true, 5, 12); unchecking it passes false instead. GetType()
            // == typeof compares exact types, so a subclass of an entity type would match no
            // branch.
            if (listKunde.SelectedItem != null && item.tag.GetType() == typeof(TimeTableProject))
            {
                // The box's state after the click decides between adding and removing.
                // IsChecked.Value throws if IsChecked is null.
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var projektID = ((TimeTableProject)item.tag).ID;
                var kundeID = ((Kunde)((zuweisungItem)listKunde.SelectedItem).tag).ID;

                KundeProjekt(zuweisen, projektID, kundeID);
            }
            else if (listProjekt.SelectedItem != null && item.tag.GetType() == typeof(Kunde))
            {
                // The reverse direction: project selected, customer row clicked. The same method
                // is called, with the IDs read from the opposite lists.
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var projektID = ((TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag).ID;
                var kundeID = ((Kunde)item.tag).ID;

                KundeProjekt(zuweisen, projektID, kundeID);
            }
            else if (listKunde.SelectedItem != null && item.tag.GetType() == typeof(User))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var kundeID = ((Kunde)((zuweisungItem)listKunde.SelectedItem).tag).ID;
                // User.ID is cast to ulong because the pair methods take employee IDs as ulong.
                var mitarbeiterID = (ulong)((User)item.tag).ID;

                KundeMitarbeiter(zuweisen, kundeID, mitarbeiterID);
            }
            else if (listMitarbeiter.SelectedItem != null && item.tag.GetType() == typeof(Kunde))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var mitarbeiterID = (ulong)((User)((zuweisungItem)listMitarbeiter.SelectedItem).tag).ID;
                var kundeID = ((Kunde)item.tag).ID;

                KundeMitarbeiter(zuweisen, kundeID, mitarbeiterID);
            }
            else if (listKunde.SelectedItem != null && item.tag.GetType() == typeof(TimeTableType))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var kundeID = ((Kunde)((zuweisungItem)listKunde.SelectedItem).tag).ID;
                var typeId = ((TimeTableType)item.tag).ID;

                KundeType(zuweisen, kundeID, typeId);
            }
            else if (listTypen.SelectedItem != null && item.tag.GetType() == typeof(Kunde))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var typeId = ((TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag).ID;
                var kundeID = ((Kunde)item.tag).ID;

                KundeType(zuweisen, kundeID, typeId);
            }
            else if (listProjekt.SelectedItem != null && item.tag.GetType() == typeof(User))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var projektID = ((TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag).ID;
                var mitarbeiterID = (ulong)((User)item.tag).ID;

                ProjektMitarbeiter(zuweisen, projektID, mitarbeiterID);
            }
            else if (listMitarbeiter.SelectedItem != null && item.tag.GetType() == typeof(TimeTableProject))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var projektID = ((TimeTableProject)item.tag).ID;
                var mitarbeiterID = (ulong)((User)((zuweisungItem)listMitarbeiter.SelectedItem).tag).ID;

                ProjektMitarbeiter(zuweisen, projektID, mitarbeiterID);
            }
            else if (listProjekt.SelectedItem != null && item.tag.GetType() == typeof(TimeTableType))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var projektID = ((TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag).ID;
                var typeId = ((TimeTableType)item.tag).ID;

                ProjekteType(zuweisen, projektID, typeId);
            }
            else if (listTypen.SelectedItem != null && item.tag.GetType() == typeof(TimeTableProject))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var typeId = ((TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag).ID;
                var projektID = ((TimeTableProject)item.tag).ID;

                ProjekteType(zuweisen, projektID, typeId);
            }
            else if (listMitarbeiter.SelectedItem != null && item.tag.GetType() == typeof(TimeTableType))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var typeId = ((TimeTableType)item.tag).ID;
                var mitarbeiteriD = (ulong)((User)((zuweisungItem)listMitarbeiter.SelectedItem).tag).ID;

                MitarbeiterTyp(zuweisen, typeId, mitarbeiteriD);
            }
            else if (listTypen.SelectedItem != null && item.tag.GetType() == typeof(User))
            {
                var zuweisen = ((CheckBox)sender).IsChecked.Value;
                var typeId = ((TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag).ID;
                var mitarbeiterID = (ulong)((User)item.tag).ID;

                MitarbeiterTyp(zuweisen, typeId, mitarbeiterID);
            }
        }

        #endregion

        #region Kunde

        /// <summary>
        /// Opens the customer dialog modally, owned by this control's window. The customer list is
        /// rebuilt and checkability recomputed only when ShowDialog returns true.
        /// </summary>
        private void btnNeuerKunde_Click(object sender, RoutedEventArgs e)
        {
            wndKunde wnd = new wndKunde();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadKunden();
                CheckSelection();
            }
        }

        #endregion

        #region Projekt

        /// <summary>
        /// Same flow for a new project: modal dialog, then a reload only when it returns true.
        /// </summary>
        private void btnNeuesProjekt_Click(object sender, RoutedEventArgs e)
        {
            wndProjekt wnd = new wndProjekt();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadProjekte();
                CheckSelection();
            }
        }
        #endregion

        #region Mitarbeiter

        private void btnNeuerMitarbeiter_Click(object sender, RoutedEventArgs e)
        {
            // Shares AddNewUser with the menu entry.
            AddNewUser();
        }

        #endregion

        #region Typen

        private void btnNeuerTyp_Click(object sender, RoutedEventArgs e)
        {
            // Same flow for a new time type.
            wndTypen wnd = new wndTypen();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadTypen();
                CheckSelection();
            }
        }

        #endregion

        #region Kunde

        private void menuKundeNew_Click(object sender, RoutedEventArgs e)
        {
            // Menu counterpart of btnNeuerKunde_Click, with identical behaviour.
            wndKunde wnd = new wndKunde();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadKunden();
                CheckSelection();
            }
        }

        private void menuKundeEdit_Click(object sender, RoutedEventArgs e)
        {
            // Without a selected customer, nothing happens. Otherwise the Kunde from the row's tag
            // is opened in the same dialog for editing.
            if (listKunde.SelectedItem != null)
            {
                Kunde kunde = (Kunde)((zuweisungItem)listKunde.SelectedItem).tag;
                wndKunde wnd = new wndKunde(kunde);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadKunden();
                    CheckSelection();
                }
            }
        }

        private void menuKundeDialog_Click(object sender, RoutedEventArgs e)
        {
            // Opens the customer/project overview. No list here is reloaded after it closes.
            wndKundenProjekte wnd = new wndKundenProjekte();
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
        }
        #endregion

        #region Projekt

        private void menuProjektNew_Click(object sender, RoutedEventArgs e)
        {
            // Menu counterpart of btnNeuesProjekt_Click.
            wndProjekt wnd = new wndProjekt();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadProjekte();
                CheckSelection();
            }
        }

        private void menuProjektEdit_Click(object sender, RoutedEventArgs e)
        {
            // Opens the selected TimeTableProject in the project dialog and reloads the project
            // list when the dialog returns true.
            if (listProjekt.SelectedItem != null)
            {
                TimeTableProject projekt = (TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag;
                wndProjekt wnd = new wndProjekt(projekt);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadProjekte();
                    CheckSelection();
                }
            }
        }

        /// <summary>
        /// Deleting needs a selected project, a facade instance, a non-null li on the main window,
        /// and project-admin rights; otherwise a no-permission message appears. After a Yes answer,
        /// DeleteTimeProject reports success as a bool. false shows an error message; an exception
        /// shows its text and is logged.
        /// </summary>
        private void menuProjektDelete_Click(object sender, RoutedEventArgs e)
        {
            if(listProjekt.SelectedItem == null)
                return;
            if (SingletonBusinessFacade.Instance != null &&
                mainWindow.li != null &&
                SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
            {
                try
                {
                    MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("MsgDeleteProject"), "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    // Answering anything but Yes returns here and skips the reload at the end.
                    if (result != MessageBoxResult.Yes)
                        return;
                    bool did = SingletonBusinessFacade.Instance.DeleteTimeProject((TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag);
                    if (!did) MessageBox.Show(SuiteI18N.Res("MsgProjectDeleteError"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    AppLogManager.Error(ex);
                }
            }
            else MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            // The reload runs after success, failure, an exception and permission denial alike.
            LoadProjekte();
            CheckSelection();
        }

        private void menuProjektDialog_Click(object sender, RoutedEventArgs e)
        {
            // Opens the project/employee overview. No list is reloaded afterwards.
            wndProjektMitarbeiter wnd = new wndProjektMitarbeiter();
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
        }
        #endregion

        #region Mitarbeiter

        private void menuMitarbeiterNew_Click(object sender, RoutedEventArgs e)
        {
            // Menu counterpart of btnNeuerMitarbeiter_Click.
            AddNewUser();
        }

        #endregion

        #region Typen

        private void menuTypNew_Click(object sender, RoutedEventArgs e)
        {
            // Menu counterpart of btnNeuerTyp_Click.
            wndTypen wnd = new wndTypen();
            wnd.Owner = Window.GetWindow(this);
            if ((bool)wnd.ShowDialog())
            {
                LoadTypen();
                CheckSelection();
            }
        }

        private void menuTypEdit_Click(object sender, RoutedEventArgs e)
        {
            // Opens the selected TimeTableType in the type dialog and reloads the type list when
            // the dialog returns true.
            if (listTypen.SelectedItem != null)
            {
                TimeTableType typ = (TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag;
                wndTypen wnd = new wndTypen(typ);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadTypen();
                    CheckSelection();
                }
            }
        }

        /// <summary>
        /// Same guard, confirmation and reload rules as menuProjektDelete_Click, applied to the
        /// selected time type through DeleteTimeType. Only a declined confirmation skips the
        /// reload.
        /// </summary>
        private void menuTypDelete_Click(object sender, RoutedEventArgs e)
        {
            if(listTypen.SelectedItem == null)
                return;
            if (SingletonBusinessFacade.Instance != null &&
                mainWindow.li != null &&
                SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
            {
                try
                {
                    MessageBoxResult result = MessageBox.Show(SuiteI18N.Res("MsgDeleteType"), "",
                        MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (result != MessageBoxResult.Yes)
                        return;
                    bool did =
                        SingletonBusinessFacade.Instance.DeleteTimeType((TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag);
                    if (!did) MessageBox.Show(SuiteI18N.Res("MsgTypeDeleteError"));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    AppLogManager.Error(ex);
                }
            }
            else MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            LoadTypen();
            CheckSelection();
        }

        private void menuTypDialog_Click(object sender, RoutedEventArgs e)
        {
            // Opens the employee/type overview. No list is reloaded afterwards.
            wndMitarbeiterTypen wnd = new wndMitarbeiterTypen();
            wnd.Owner = Window.GetWindow(this);
            wnd.ShowDialog();
        }
        #endregion Typen

        /// <summary>
        /// Reloads all four lists, because checkDeactivated decides which rows each Load method
        /// skips. The new row objects carry no check flags, and CheckSelection recomputes
        /// checkability.
        /// </summary>
        private void checkDeactivated_Click(object sender, RoutedEventArgs e)
        {
            using (new WaitCursor())
            {
                LoadKunden();   //deaktivierte anzeigen
                LoadProjekte(); //deaktivierte anzeigen
                LoadTypen(); //deaktivierte anzeigen
                LoadMitarbeiter(); //deaktivierte anzeigen
                CheckSelection();
            }
        }

        /// <summary>
        /// Opens the edit dialog for the selected entry. The four ifs are independent, so several
        /// selected lists would each open a dialog in turn; the selection handlers normally keep
        /// only one list selected.
        /// </summary>
        private void listItem_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (listKunde.SelectedItem != null)
            {
                Kunde kunde = (Kunde)((zuweisungItem)listKunde.SelectedItem).tag;
                wndKunde wnd = new wndKunde(kunde);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadKunden();
                    CheckSelection();
                }
            }
            if (listProjekt.SelectedItem != null)
            {
                TimeTableProject projekt = (TimeTableProject)((zuweisungItem)listProjekt.SelectedItem).tag;
                wndProjekt wnd = new wndProjekt(projekt);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadProjekte();
                    CheckSelection();
                }
            }
            if (listMitarbeiter.SelectedItem != null)
            {
                User user = (User)((zuweisungItem)listMitarbeiter.SelectedItem).tag;
                // The employee dialog gets the user's ID as ulong plus false, and is owned by the
                // main window. Its result is ignored, and the employee list is not reloaded.
                var wnd = new WndMitarbeiter((ulong)user.ID, false);
                wnd.Owner = mainWindow;
                wnd.ShowDialog();
            }
            if (listTypen.SelectedItem != null)
            {
                TimeTableType typ = (TimeTableType)((zuweisungItem)listTypen.SelectedItem).tag;
                wndTypen wnd = new wndTypen(typ);
                wnd.Owner = Window.GetWindow(this);
                if ((bool)wnd.ShowDialog())
                {
                    LoadTypen();
                    CheckSelection();
                }
            }
        }

        /// <summary>
        /// Shared by the new-employee button and menu entry. It opens the employee dialog with 0,
        /// owned by the main window. The employee list is not reloaded here: LoadMitarbeiter is
        /// called only from the initial load and from checkDeactivated_Click.
        /// </summary>
        private void AddNewUser()
        {
            var wnd = new WndMitarbeiter(0);
            wnd.Owner = mainWindow;
            wnd.ShowDialog();
        }
    }
}
