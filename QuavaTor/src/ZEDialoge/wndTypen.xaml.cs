/*
 * A WPF dialog that creates a new time-table type or edits an existing one. When a type is passed
 * to the constructor, EditType copies its values into the controls. On Apply, BuildType reads the
 * controls into a fresh TimeTableType. That type is inserted when no type was passed, or stored as
 * an update under the original ID, but only after a permission check on the business facade.
 * Colors are converted between WPF media colors and packed System.Drawing ARGB integers in both
 * directions.
 */
using Evrolor.WPF.Controls;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Logic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Drawing;
using Color = System.Drawing.Color;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.ZEDialoge
{
    /// <summary>
    /// Interaktionslogik für wndTypen.xaml
    /// </summary>
    public partial class wndTypen : System.Windows.Window
    {

        /// <summary>
        /// Taken from the application's main window; used only to check that its li member is set
        /// before saving.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Null means create mode; otherwise edit mode, and its ID is reused when updating.
        /// </summary>
        private TimeTableType currentType;

        public wndTypen(TimeTableType editType = null)
        {
            InitializeComponent();
            mainWindow = Application.Current.MainWindow as MainWindow;
            currentType = editType;
            if (currentType != null)
            {
                // Runs after InitializeComponent because it writes into the controls created
                // there.
                EditType();
            }
            btnApply.Visibility = Visibility.Visible;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Title = Title;
        }

        /// <summary>
        /// Erstellt einen TimeTableType auf Grundlage der Eingaben auf dem Dialog
        /// </summary>
        /// <returns>TimeTableType Instanz</returns>
        private TimeTableType BuildType()
        {
            // The `== true` comparisons turn an unset (null) IsChecked into false.
            var newType = new TimeTableType() { Name = txtTypeName.Text.Trim(), IsAbsence = radioPauseTime.IsChecked == true, IsOutOfOffice = checkOutOfOffice.IsChecked == true };

            // Inverted mapping: a checked "disable" box gives IsEnabled false. An indeterminate
            // (null) box also gives false, because `null == false` evaluates to false.
            newType.IsEnabled = checkDisableType.IsChecked == false;
            newType.IsVisible = checkDontShow.IsChecked == false;
            // Every type built here is marked custom, including ones saved as updates.
            newType.IsCustom = true;
            //Mail versenden (true / false)
            newType.SendMail = checkSendMail.IsChecked == true;
            //Mit Exchange synchronisieren (true / false)
            newType.SyncExchange = checkSyncExchange.IsChecked == true;

            // Packs the brush channels into one ARGB int; for example, opaque red (255,255,0,0)
            // becomes 0xFFFF0000, which is -65536.
            newType.ForeColor = Color.FromArgb(colorForeground.CurrentColor.Color.A, colorForeground.CurrentColor.Color.R, colorForeground.CurrentColor.Color.G, colorForeground.CurrentColor.Color.B).ToArgb();
            newType.BackColor = Color.FromArgb(colorBackground.CurrentColor.Color.A, colorBackground.CurrentColor.Color.R, colorBackground.CurrentColor.Color.G, colorBackground.CurrentColor.Color.B).ToArgb();
            return newType;
        }

        /// <summary>
        /// Bereitet den Dialog auf das Bearbeiten eines Zeittyps vor.
        /// </summary>
        private void EditType()
        {
            txtTypeName.Text = currentType.Name;
            if (currentType.IsAbsence == true)
                radioPauseTime.IsChecked = true;
            else
                radioWorkTime.IsChecked = true;

            checkOutOfOffice.IsChecked = currentType.IsOutOfOffice;

            // Mirrors the inverted mapping in BuildType, so values survive a load-and-save round
            // trip.
            checkDontShow.IsChecked = currentType.IsVisible == false;
            checkDisableType.IsChecked = currentType.IsEnabled == false;
            checkSyncExchange.IsChecked = currentType.SyncExchange;
            checkSendMail.IsChecked = currentType.SendMail;

            // A null BackColor falls back to white; a null ForeColor falls back to black.
            if (currentType.BackColor != null)
            {
                Color c = Color.FromArgb(currentType.BackColor.Value);
                colorBackground.CurrentColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            else
            {
                colorBackground.CurrentColor = new SolidColorBrush(System.Windows.Media.Colors.White);
            }
            if (currentType.ForeColor != null)
            {
                Color c = Color.FromArgb(currentType.ForeColor.Value);
                colorForeground.CurrentColor = new SolidColorBrush(System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B));
            }
            else
            {
                colorForeground.CurrentColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
            }
        }

        /// <summary>
        /// Erstellt bzw. Aktualisiert einen Zeittypeintrag.
        /// </summary>
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            //Datensatz erstellen
            TimeTableType newType = BuildType();

            // Saving needs a facade instance, the main window's li set, and admin rights for
            // projects.
            if (SingletonBusinessFacade.Instance != null && mainWindow.li != null && SingletonBusinessFacade.Instance.LoggedUserMayAdminProjects())
            {
                try
                {
                    if (currentType == null)
                    {
                        SingletonBusinessFacade.Instance.InsertTimeType(newType);
                    }
                    else
                    {
                        // Only the ID is copied from the edited type; every other field comes from
                        // the dialog.
                        newType.ID = currentType.ID;
                        SingletonBusinessFacade.Instance.UpdateTimeType(newType);
                    }
                    MessageBox.Show(
                        SuiteI18N.Res("DialogEinstellungenMsgSpeicherungErfolgreich")
                    );
                }
                catch (Exception ex)
                {
                    // The error is shown, but the dialog still closes with a true result.
                    MessageBox.Show(ex.Message);
                }
            }
            else
            {
                MessageBox.Show(SuiteI18N.Res("MsgUserHasNoPermission"));
            }
            // Set on every path, including denied permission and failed saves.
            this.DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without touching stored data.
            this.DialogResult = false;
        }
    }
}
