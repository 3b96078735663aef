/*
 * A WPF dialog that creates or edits a time-table project. The constructor stores an optional
 * project and, when one is given, fills the name field, two checkboxes and two color pickers from
 * it. Apply builds a fresh project from those controls, then inserts it or updates it under the
 * stored ID through the business facade, but only if the logged-in user may administer projects.
 * Colors move between WPF media colors and packed ARGB integers via System.Drawing.Color. Each
 * button sets DialogResult.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaction logic for wndProjekt.xaml
    /// </summary>
    public partial class wndProjekt : Window
    {
        private MainWindow mainWindow;
        /// <summary>
        /// Null means the dialog creates a new project; otherwise the dialog edits this project and
        /// its ID is reused on save.
        /// </summary>
        private TimeTableProject currentProject = null;

        public wndProjekt(TimeTableProject editProject = null)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;

            this.Title = this.Title;

            //Initialize
            this.currentProject = editProject;

            if (currentProject != null)
            {
                EditProject();
            }

            btnApply.Visibility = Visibility.Visible;
        }

        private TimeTableProject BuildProject()
        {
            Color foreColor = colorForeground.CurrentColor.Color;
            // ToArgb packs alpha, red, green and blue into one int with alpha in the top byte, so
            // opaque white becomes 0xFFFFFFFF, which is -1 as an int.
            var dForeColor = System.Drawing.Color.FromArgb(foreColor.A, foreColor.R, foreColor.G, foreColor.B);
            var foreColorInt = dForeColor.ToArgb();

            Color backColor = colorBackground.CurrentColor.Color;
            var dBackColor = System.Drawing.Color.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B);
            var backColorInt = dBackColor.ToArgb();

            // Only a box whose IsChecked is exactly false makes the project enabled or visible; a
            // checked or indeterminate box turns the flag off. IsCustom is always true, and the
            // other flags are left null.
            var project = new TimeTableProject()
            {
                Name = txtTypeName.Text.Trim(),
                IsAbsence = null,
                IsOutOfOffice = null,
                IsEnabled = checkDisableType.IsChecked == false,
                IsVisible = checkDontShow.IsChecked == false,
                IsCustom = true,
                SendMail = null,
                SyncExchange = null,
                ForeColor = foreColorInt,
                BackColor = backColorInt,
            };

            return project;
        }

        private void EditProject()
        {
            txtTypeName.Text = currentProject.Name;

            // This is the inverse of the checkbox mapping in BuildProject, so editing and saving
            // unchanged keeps the flags.
            checkDontShow.IsChecked = !currentProject.IsVisible;
            checkDisableType.IsChecked = !currentProject.IsEnabled;

            // When no color is stored, the pickers fall back to a white background and a black
            // foreground.
            if (currentProject.BackColor != null)
            {
                // FromArgb(int) unpacks the stored integer back into its four channels, reversing
                // ToArgb in BuildProject.
                var tColor = System.Drawing.Color.FromArgb((int)currentProject.BackColor);
                Color mediaColor = Color.FromArgb(tColor.A, tColor.R, tColor.G, tColor.B);
                colorBackground.CurrentColor = new SolidColorBrush(mediaColor);
            }
            else
            {
                colorBackground.CurrentColor = new SolidColorBrush(Colors.White);
            }

            if (currentProject.ForeColor != null)
            {
                var tColor = System.Drawing.Color.FromArgb((int)currentProject.ForeColor);
                Color mediaColor = Color.FromArgb(tColor.A, tColor.R, tColor.G, tColor.B);
                colorForeground.CurrentColor = new SolidColorBrush(mediaColor);
            }
            else
            {
                colorForeground.CurrentColor = new SolidColorBrush(Colors.Black);
            }

            return;
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            var TimeTableProject = BuildProject();

            // Without facade, main window data or admin rights, nothing is saved and only a
            // permission message is shown.
            if ((SingletonBusinessFacade.Instance != null) && (mainWindow.li != null) && (SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
                )
            {
                try
                {
                    if (currentProject == null)
                    {
                        //Neues Projekt anlegen
                        SingletonBusinessFacade.Instance.InsertTimeProject(TimeTableProject);
                    }
                    else
                    {
                        //Bestehendes Projekt ändern
                        TimeTableProject.ID = currentProject.ID;
                        SingletonBusinessFacade.Instance.UpdateTimeProject(TimeTableProject);
                    }
                    MessageBox.Show(SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich"));
                }
                catch (Exception ex)
                {
                    // A failed insert or update is reported only by its exception message.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            }

            // This is set to true even after a failed save or denied permission, so the caller
            // cannot tell from the result whether anything was stored.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
