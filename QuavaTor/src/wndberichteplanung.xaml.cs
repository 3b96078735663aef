/*
 * Lets the user manage scheduled report jobs in three lists: UM reports, ZE reports and e-mail
 * sends. On load it checks the automatic-reporting licence. Without it, the three sections are
 * switched off and show a licence tooltip. With it, the window fills the lists through Facade,
 * reads each section's on/off flag from the stored sync settings and starts a 10-second timer that
 * refreshes all three lists until the window closes. Each flag property writes its value back as a
 * sync setting and enables or disables its section's controls. Routed commands bound to the
 * ListViews act on the selected job: run it once, edit, delete, enable, disable or show its log.
 */
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.MWTabs;
using QuavaTor.MWTabs.Tools;
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using EvroLor.UserManagement;
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace QuavaTor
{
    /// <summary>
    /// Interaktionslogik für WndBerichtePlanung.xaml
    /// </summary>
    public partial class WndBerichtePlanung : Window, System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private MainWindow mainWindow;

        /// <summary>
        /// Reads the logged-in user's id through Facade on every access; nothing is cached.
        /// </summary>
        public ulong LoggedId => Facade.Instance.GetLoggedUser().ID;

        bool isAlleBerichte;
        /// <summary>
        /// Raises PropertyChanged only when the value really changes. Unlike the three section
        /// flags below, it has no persistence or control side effects.
        /// </summary>
        public bool IsAlleBerichte
        {
            get { return isAlleBerichte; }
            set
            {
                if (isAlleBerichte != value)
                {
                    isAlleBerichte = value;
                    NotifyPropertyChanged("IsAlleBerichte");
                }
            }
        }

        bool isUMBerichtective = true;
        public bool IsUMBerichtective
        {
            get { return isUMBerichtective; }
            // Setting a new value does three things in order: it notifies bindings, stores the
            // flag as the UmBerichteActive sync setting (as "True"/"False") and enables or
            // disables the UM controls. Assigning the current value does nothing at all.
            set
            {
                if (isUMBerichtective != value)
                {
                    isUMBerichtective = value;
                    NotifyPropertyChanged("IsUMBerichtective");

                    SaveSyncServiceSettingNew(SyncSettingsEnum.UmBerichteActive, value.ToString(), SyncSettingsTyp.UmBerichte);

                    TabUMBerichte_IsChanged();
                }
            }
        }


        bool isZEBerichtective = true;
        public bool IsZEBerichtective
        {
            get { return isZEBerichtective; }
            // Same pattern as the UM flag, with the ZeBerichteActive setting and the ZE controls.
            set
            {
                if (isZEBerichtective != value)
                {
                    isZEBerichtective = value;
                    NotifyPropertyChanged("IsZEBerichtective");

                    SaveSyncServiceSettingNew(SyncSettingsEnum.ZeBerichteActive, value.ToString(), SyncSettingsTyp.ZeBerichte);

                    TabZEBerichte_IsChanged();
                }
            }
        }


        bool isEmailSendenActive = true;
        public bool IsEmailSendenActive
        {
            get { return isEmailSendenActive; }
            // Same pattern again, with the EmailTemplatesActive setting and the e-mail send
            // controls.
            set
            {
                if (isEmailSendenActive != value)
                {
                    isEmailSendenActive = value;
                    NotifyPropertyChanged("IsEmailSendenActive");

                    SaveSyncServiceSettingNew(SyncSettingsEnum.EmailTemplatesActive, value.ToString(), SyncSettingsTyp.EmailTemplates);

                    TabEmailSenden_IsChanged();
                }
            }
        }

        private void NotifyPropertyChanged(string property)
        {
            // The null check lets the window raise notifications before any binding has
            // subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// These three collections back lstvBerichte, lstvZEBerichte and lstvEmailSenden. They are
        /// passed by ref to the Facade refresh methods, which fill them, and are assigned as
        /// ItemsSource in Window_Loaded after the first fill.
        /// </summary>
        private ObservableCollection<SyncServiceJob> listUMBerichte = new ObservableCollection<SyncServiceJob>();
        private ObservableCollection<SyncServiceJob> listZEBerichte = new ObservableCollection<SyncServiceJob>();
        private ObservableCollection<SyncServiceJob> listEmailSendene = new ObservableCollection<SyncServiceJob>();
        /// <summary>
        /// Drives the periodic list refresh. It is configured and started only on the licensed path
        /// of Window_Loaded.
        /// </summary>
        private DispatcherTimer berichtRefresh = new DispatcherTimer();

        public WndBerichtePlanung()
        {
            InitializeComponent();
            // The as-cast leaves mainWindow null if the application's main window is not a
            // MainWindow. mainWindow serves as the owner of the job option dialogs and as the
            // holder of the protocol window.
            mainWindow = Application.Current.MainWindow as MainWindow;
        }

        /// <summary>
        /// Resource template passed to both report-list refreshes. It is set only on the licensed
        /// path, which is also the only path that starts the timer that reads it.
        /// </summary>
        string detailsTemplate;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Without the licence, every section is forced off and locked. The flags default to
            // true, so each assignment to false fires its setter. That also stores false in the
            // sync settings and disables the section's controls.
            if (!Facade.Instance.IsAutomaticReportingAktiviert())
            {
                IsZEBerichtective = false;
                this.checkIsZEBerichtective.IsEnabled = false;
                this.HelpZEBerichteActive.ToolTip = Environment.NewLine + "  " + SuiteI18N.Res("TxtLizenzerforderlich") + "  " + Environment.NewLine;
                this.HelpZEBerichteActive.Visibility = System.Windows.Visibility.Visible;

                IsUMBerichtective = false;
                this.checkIsUMBerichtective.IsEnabled = false;
                this.HelpUMBerichteActive.ToolTip = Environment.NewLine + "  " + SuiteI18N.Res("TxtLizenzerforderlich") + "  " + Environment.NewLine;
                this.HelpUMBerichteActive.Visibility = System.Windows.Visibility.Visible;

                IsEmailSendenActive = false;
                checkIsEmailTemplateActive.IsEnabled = false;
                helpEmailSenden.ToolTip = Environment.NewLine + "  " + SuiteI18N.Res("TxtLizenzerforderlich") + "  " + Environment.NewLine;
                this.helpEmailSenden.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {

                // Both report lists must be filled before their ListViews get ItemsSource further
                // down.
                detailsTemplate = SuiteI18N.Res("SyncServiceTabUMTabReporDetailsTenplate");

                Facade.Instance.UMBerichteRefreshList(detailsTemplate, ref listUMBerichte);
                Facade.Instance.ZEBerichteRefreshList(detailsTemplate, ref listZEBerichte);

                this.HelpUMBerichteActive.Visibility = System.Windows.Visibility.Hidden;
                var syncSettingList = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.UmBerichte);
                // If the stored value is true, it equals the default, so the setter does nothing.
                // That is why TabUMBerichte_IsChanged is called explicitly right after.
                IsUMBerichtective = syncSettingList.ToBool(SyncSettingsEnum.UmBerichteActive);
                TabUMBerichte_IsChanged();
                lstvBerichte.ItemsSource = listUMBerichte;

                this.HelpZEBerichteActive.Visibility = System.Windows.Visibility.Hidden;
                // syncSettingList is reused for each section. It is reloaded for the matching
                // settings type before its flag is read.
                syncSettingList = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.ZeBerichte);
                IsZEBerichtective = syncSettingList.ToBool(SyncSettingsEnum.ZeBerichteActive);
                TabZEBerichte_IsChanged();
                lstvZEBerichte.ItemsSource = listZEBerichte;

                this.helpEmailSenden.Visibility = System.Windows.Visibility.Hidden;
                syncSettingList = Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.EmailTemplates);
                // E-mail jobs store only a template id. The loop below resolves each id to its
                // display name from the e-mail template settings, and an id with no matching
                // template gets an empty name.
                Facade.Instance.EmailSendelListRefreshList(ref listEmailSendene);

                EmailTemplate et;
                foreach (SyncServiceJob ssj in listEmailSendene)
                {
                    et = syncSettingList.GetEmailTemplat(ssj.EmailTemplateId);
                    if (et != null)
                    {
                        ssj.EmailTemplateName = et.Name;
                    }
                    else
                    {
                        ssj.EmailTemplateName = "";
                    }
                }

                IsEmailSendenActive = syncSettingList.ToBool(SyncSettingsEnum.EmailTemplatesActive);
                TabEmailSenden_IsChanged();
                lstvEmailSenden.ItemsSource = listEmailSendene;

                // Tick is subscribed only on this path. The Closed handler stops the timer and
                // unsubscribes, so no refresh runs against a closed window.
                berichtRefresh.Interval = TimeSpan.FromSeconds(10);
                berichtRefresh.Tick += new EventHandler(berichtRefresh_Tick);
                Closed += (s, args) => { berichtRefresh.Stop(); berichtRefresh.Tick -= berichtRefresh_Tick; };

                WpfScreen.SettingToSmallScreen(this);
                this.berichtRefresh.Start();
            }

        }


        /// <summary>
        /// The timer is stopped while the three refreshes run and restarted afterwards, so the 10
        /// seconds count from the end of a refresh. Start is reached only if all three refreshes
        /// succeed. After an exception, the error is logged and the timer stays stopped.
        /// </summary>
        private void berichtRefresh_Tick(object sender, EventArgs e)
        {
            try
            {
                this.berichtRefresh.Stop();
                Facade.Instance.UMBerichteRefreshList(detailsTemplate, ref listUMBerichte);
                Facade.Instance.ZEBerichteRefreshList(detailsTemplate, ref listZEBerichte);
                Facade.Instance.EmailSendelListRefreshList(ref listEmailSendene);

                this.berichtRefresh.Start();
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Wraps the value in a SyncSetting of the given type, keyed by the enum member's name, and
        /// saves it. For the Agentur type there is one extra step. A setting whose name contains
        /// "_1" also stores Agentur_1_Sachstandheutemachen as "True", and one containing "_2" does
        /// the same for agency 2. The "_1" test runs first, so a name containing both matches
        /// agency 1 only.
        /// </summary>
        private void SaveSyncServiceSettingNew(SyncSettingsEnum setting, string value, SyncSettingsTyp syncSettingsTyp)
        {
            var sss = new SyncSetting(syncSettingsTyp, 0, setting.ToString(), value);
            Facade.Instance.SaveSyncServiceSetting(sss);

            if (syncSettingsTyp == SyncSettingsTyp.Agentur)
            {
                if (setting.ToString().Contains("_1"))
                {
                    SyncSetting ssSStd = new SyncSetting(SyncSettingsTyp.Agentur, 0, SyncSettingsEnum.Agentur_1_Sachstandheutemachen.ToString(), true.ToString());
                    Facade.Instance.SaveSyncServiceSetting(ssSStd);
                }
                else if (setting.ToString().Contains("_2"))
                {
                    SyncSetting ssSStd = new SyncSetting(SyncSettingsTyp.Agentur, 0, SyncSettingsEnum.Agentur_2_Sachstandheutemachen.ToString(), true.ToString());
                    Facade.Instance.SaveSyncServiceSetting(ssSStd);
                }

            }
        }

        /// <summary>
        /// Mirrors IsEmailSendenActive onto the send box and its add button. It is called by the
        /// property setter and explicitly from Window_Loaded.
        /// </summary>
        private void TabEmailSenden_IsChanged()
        {
            if (IsEmailSendenActive)
            {
                boxEmailSenden.IsEnabled = true;
                btnAddEmailSenden.IsEnabled = true;
            }
            else
            {
                boxEmailSenden.IsEnabled = false;
                btnAddEmailSenden.IsEnabled = false;
            }
        }


        /// <summary>
        /// Mirrors IsZEBerichtective onto the ZE report box, its add button and its all-reports
        /// checkbox.
        /// </summary>
        private void TabZEBerichte_IsChanged()
        {
            if (IsZEBerichtective)
            {
                boxBerichteZE.IsEnabled = true;
                btnAddZEBerictTemplate.IsEnabled = true;
                chcZEIsAlleBerichte.IsEnabled = true;
            }
            else
            {
                boxBerichteZE.IsEnabled = false;
                btnAddZEBerictTemplate.IsEnabled = false;
                chcZEIsAlleBerichte.IsEnabled = false;
            }
        }


        /// <summary>
        /// Mirrors IsUMBerichtective onto the UM report box, its add button and its all-reports
        /// checkbox.
        /// </summary>
        private void TabUMBerichte_IsChanged()
        {
            if (IsUMBerichtective)
            {
                boxBerichte.IsEnabled = true;
                btnAddUMBerictTemplate.IsEnabled = true;
                chcUMIsAlleBerichte.IsEnabled = true;
            }
            else
            {
                boxBerichte.IsEnabled = false;
                btnAddUMBerictTemplate.IsEnabled = false;
                chcUMIsAlleBerichte.IsEnabled = false;
            }
        }


        /// <summary>
        /// Opens the option dialog for the selected UM job. Only when the dialog returns true is
        /// the job reloaded through Facade. Any exception is logged and does not reach the UI.
        /// </summary>
        private void lstvBerichte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstvBerichte.SelectedItem == null)
                    return;
                SyncServiceJob ssj = (SyncServiceJob)lstvBerichte.SelectedItem;

                BerichtOptionen dlg = new BerichtOptionen(ssj.SyncJobId)
                {
                    Owner = mainWindow
                };
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    Facade.Instance.RefreshServiceJob(ref ssj);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Same as the UM double-click, but for the selected ZE job.
        /// </summary>
        private void lstvZEBerichte_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstvZEBerichte.SelectedItem == null)
                    return;
                SyncServiceJob ssj = (SyncServiceJob)lstvZEBerichte.SelectedItem;
                BerichtOptionen dlg = new BerichtOptionen(ssj.SyncJobId)
                {
                    Owner = mainWindow
                };
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    Facade.Instance.RefreshServiceJob(ref ssj);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the report editor in the ZE planning context. The list is not refreshed here, so a
        /// new job appears on the next timer refresh.
        /// </summary>
        private void btnAddZEBerictTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ******* Zeit Bericht 
                WndBerichte berichte = new WndBerichte(BerichtContext.Planung_ZE)
                {
                    Owner = GetWindow(this)
                };
                berichte.ShowDialog();

            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }


        /// <summary>
        /// Shared click handler for the recipient buttons of both report lists. The button's Tag
        /// must hold the job id as a boxed int. The button's Name picks which list to search.
        /// Single throws unless exactly one job has that id, and the surrounding catch logs that.
        /// </summary>
        private void brnSendenListEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                Button btn = (Button)sender;
                int jobId = (int)btn.Tag;

                SyncServiceJob ssj;

                if (btn.Name == "brnSendenListEditZE")
                {
                    ssj = listZEBerichte.Single(l => l.SyncJobId == jobId);
                }
                else if (btn.Name == "brnSendenListEditUM")
                {
                    ssj = listUMBerichte.Single(l => l.SyncJobId == jobId);
                }
                else
                    ssj = null;

                // Reloads the job's object list from the store, so the preselection below reflects
                // the saved recipients rather than a cached copy.
                if (ssj != null)
                    ssj.HasObjectsList = Facade.Instance.GetSyncJobHasObjectList(ssj.SyncJobId);

                List<ulong> idListAlleSelectet = new List<ulong>();

                // The ids already marked to be sent become the users preselected in the selection
                // dialog.
                foreach (ulong id in ssj.HasObjectsList.GetToSentIdList())
                {
                    idListAlleSelectet.Add(id);
                }

                WndSelectUnitUsers dlg = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off,
                    idListAlleSelectet, null, EvroLor.Common.EnumAbtAuswahlHierarchisch.Ansprechpartner,
                    true, false, false)
                {
                    Owner = System.Windows.Window.GetWindow(this)
                };
                bool? erg = dlg.ShowDialog();

                // Only an explicit OK result is saved. Cancel or closing the dialog yields false
                // or null and changes nothing.
                if (erg != null && (bool)erg == true)
                {
                    List<ulong> usersFilter = new List<ulong>();

                    // ******* Speicher 
                    Facade.Instance.SaveBerichtSentList(dlg.ListOfUsersId, ssj.SyncJobId);
                    // After saving, the job's object list is read back so that the in-memory job
                    // matches the store.
                    ssj.HasObjectsList = Facade.Instance.GetSyncJobHasObjectList(ssj.SyncJobId);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }

        }



        /// <summary>
        /// Opens the report editor in the UM planning context. As with ZE, the list picks up the
        /// new job on the next timer refresh.
        /// </summary>
        private void btnAddUMBerictTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ******* Urlaubs Bericht 
                WndBerichte berichte = new WndBerichte(BerichtContext.Planung_UM)
                {
                    Owner = GetWindow(this)
                };
                berichte.ShowDialog();

            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }




        /// <summary>
        /// Starting a job once is always allowed; the Executed handler itself ignores an empty
        /// selection.
        /// </summary>
        private void JobBerichtStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Runs the selected job once by creating a new job rather than changing the selected one.
        /// The copy belongs to the logged-in user, has status Ready and a one-time interval, and
        /// points back to the source through LinkToJobId.
        /// </summary>
        private void JobBerichtStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SyncServiceJob ssjIn = (SyncServiceJob)((ListView)sender).SelectedItem;
                if (ssjIn != null)
                {
                    SyncServiceJob ssj = new SyncServiceJob()
                    {
                        UserId = Facade.Instance.GetLoggedUser().ID,
                        Name = ssjIn.Name,
                        JobTyp = ssjIn.JobTyp,
                        IntervalDaten = new IntervalObject(),
                        ContextTyp = ssjIn.ContextTyp,
                        NextTermin = default,
                        Status = JobStatus.Ready,
                        HasObjectsList = new SyncJobHasObjectList(),
                        IstNurEinaml = true,
                        LinkToJobId = ssjIn.SyncJobId,
                        EmailTemplateId = ssjIn.EmailTemplateId,
                        EmailTemplateName = ssjIn.EmailTemplateName,
                        FileTyp = ssjIn.FileTyp
                    };
                    ssj.IntervalDaten.Interval = Interval.Einmal;
                    // The next run is computed after the interval is set to Einmal, so it follows
                    // the one-time interval rather than the source job's schedule.
                    ssj.NextTermin = ssj.IntervalDaten.GetNexttermin();

                    // Each object entry is copied into a new SyncJobHasObject holding only
                    // ObjectId, ObjectStringId and ObjectTyp, so the source job's entries are not
                    // shared with the copy.
                    foreach (SyncJobHasObject sjho in ssjIn.HasObjectsList.GetAllList())
                    {
                        SyncJobHasObject sjho2 = new SyncJobHasObject()
                        {
                            ObjectId = sjho.ObjectId,
                            ObjectStringId = sjho.ObjectStringId,
                            ObjectTyp = sjho.ObjectTyp
                        };
                        ssj.HasObjectsList.Add(sjho2);
                    }

                    // The return value of UpdateSyncJob becomes the new job's id. Parameters and
                    // object entries are written only after that, so they are stored under the new
                    // id.
                    ssj.SyncJobId = Facade.Instance.UpdateSyncJob(ssj);
                    Facade.Instance.CopyParametersToNewJob(ssjIn, ssj);
                    Facade.Instance.AddJobHasObject(ssj);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Editing is always allowed; the Executed handler skips an empty selection.
        /// </summary>
        private void JobBerichtEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Command form of the double-click edit. It works for whichever ListView raised it,
        /// because the job comes from the sender's selection.
        /// </summary>
        private void JobBerichtEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SyncServiceJob ssj = (SyncServiceJob)((ListView)sender).SelectedItem;
                if (ssj != null)
                {
                    BerichtOptionen dlg = new BerichtOptionen(ssj.SyncJobId)
                    {
                        Owner = mainWindow
                    };
                    dlg.ShowDialog();
                    if (dlg.DialogResult == true)
                    {
                        Facade.Instance.RefreshServiceJob(ref ssj);
                    }
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }




        /// <summary>
        /// Deleting is always allowed; the Executed handler skips an empty selection.
        /// </summary>
        private void JobBerichtDelete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Removes the selected job from the in-memory list that belongs to the sender's ListView,
        /// then deletes it from the store. The Any check keeps Single from throwing when the job is
        /// no longer in the list.
        /// </summary>
        private void JobBerichtDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                ListView lst = (ListView)sender;
                SyncServiceJob job = (SyncServiceJob)lst.SelectedItem;
                if (job != null)
                {
                    //Wenn Datenbank entfernt, müssen auch listen entfernt werden
                    if (lst.Name == "lstvBerichte")
                    {
                        if (listUMBerichte.Any(l => l.SyncJobId == job.SyncJobId))
                            listUMBerichte.Remove(listUMBerichte.Single(l => l.SyncJobId == job.SyncJobId));
                    }
                    else if (lst.Name == "lstvZEBerichte")
                    {
                        if (listZEBerichte.Any(l => l.SyncJobId == job.SyncJobId))
                            listZEBerichte.Remove(listZEBerichte.Single(l => l.SyncJobId == job.SyncJobId));
                    }
                    if (lst.Name == "lstvEmailSenden")
                    {
                        if (listEmailSendene.Any(l => l.SyncJobId == job.SyncJobId))
                            listEmailSendene.Remove(listEmailSendene.Single(l => l.SyncJobId == job.SyncJobId));

                    }

                    // The job id is deleted under both the Berichte and the ZEXMLAll settings
                    // types, whichever list the job came from.
                    Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.Berichte, job.SyncJobId);
                    Facade.Instance.DeleteSyncServiceJob(SyncSettingsTyp.ZEXMLAll, job.SyncJobId);

                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }




        /// <summary>
        /// Allowed only for a selected job that is currently disabled. This is the mirror of
        /// SyncServiceDisable_CanExecute, so exactly one of the two commands applies to any
        /// selected job.
        /// </summary>
        private void SyncServiceEnable_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                SyncServiceJob job = (SyncServiceJob)((ListView)sender).SelectedItem;

                if (job != null)
                {
                    if (job.IsEnable == false)
                    {
                        e.CanExecute = true;
                        return;
                    }
                    else
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
                else
                {
                    e.CanExecute = false;
                    return;
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Enables the job and recomputes NextTermin from its interval if it is Ready. For Running
        /// or Error it clears NextTermin, and for any other status it leaves it unchanged. The job
        /// is then saved.
        /// </summary>
        private void SyncServiceEnable_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {


                SyncServiceJob job = (SyncServiceJob)((ListView)sender).SelectedItem;

                if (job != null)
                {
                    job.IsEnable = true;
                    if (job.Status == JobStatus.Ready)
                    {
                        job.NextTermin = job.IntervalDaten.GetNexttermin();
                    }
                    else if (job.Status == JobStatus.Running || job.Status == JobStatus.Error)
                    {
                        job.NextTermin = null;
                    }
                    Facade.Instance.UpdateSyncJob(job);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }




        /// <summary>
        /// Allowed only for a selected job that is currently enabled.
        /// </summary>
        private void SyncServiceDisable_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                SyncServiceJob job = (SyncServiceJob)((ListView)sender).SelectedItem;

                if (job != null)
                {
                    if (job.IsEnable == true)
                    {
                        e.CanExecute = true;
                        return;
                    }
                    else
                    {
                        e.CanExecute = false;
                        return;
                    }
                }
                else
                {
                    e.CanExecute = false;
                    return;
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Disables the job, with the same NextTermin rules as enabling: recompute for Ready, clear
        /// for Running or Error, keep it otherwise. The job is then saved.
        /// </summary>
        private void SyncServiceDisable_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                SyncServiceJob job = (SyncServiceJob)((ListView)sender).SelectedItem;

                if (job != null)
                {
                    job.IsEnable = false;
                    if (job.Status == JobStatus.Ready)
                    {
                        job.NextTermin = job.IntervalDaten.GetNexttermin();
                    }
                    else if (job.Status == JobStatus.Running || job.Status == JobStatus.Error)
                    {
                        job.NextTermin = null;
                    }
                    Facade.Instance.UpdateSyncJob(job);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }

        }







        // **************  EmailSenden

        private void btnAddEmailSenden_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // ******* ExportPlus 


                BerichtOptionen dto = new BerichtOptionen(BerichtTyp.ErweiterterExport, true)
                {
                    Owner = GetWindow(this)
                };
                dto.ShowDialog();

                Facade.Instance.EmailSendelListRefreshList(ref listEmailSendene);

            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }




        /// <summary>
        /// Same edit flow as the report lists, for the selected e-mail send job.
        /// </summary>
        private void lstvEmailSenden_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (lstvEmailSenden.SelectedItem == null)
                    return;
                SyncServiceJob ssj = (SyncServiceJob)lstvEmailSenden.SelectedItem;

                BerichtOptionen dlg = new BerichtOptionen(ssj.SyncJobId)
                {
                    Owner = mainWindow
                };
                dlg.ShowDialog();
                if (dlg.DialogResult == true)
                {
                    Facade.Instance.RefreshServiceJob(ref ssj);
                }
            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Showing the log is always allowed; the Executed handler skips an empty selection.
        /// </summary>
        private void JobBerichLogShow_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                e.CanExecute = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }



        /// <summary>
        /// Closes this window first, which also stops its refresh timer, and then shows the
        /// protocol for the selected job. The protocol window is stored on the main window and
        /// reused. It is created with the job the first time; later calls only change its filter to
        /// the job and show it again.
        /// </summary>
        private void JobBerichLogShow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {

                SyncServiceJob ssj = (SyncServiceJob)((ListView)sender).SelectedItem;
                if (ssj != null)
                {
                    Close();
                    if (mainWindow.dialogProtokoll == null)
                    {
                        mainWindow.dialogProtokoll = new WndProtokoll(ssj);
                        mainWindow.dialogProtokoll.Show();
                    }
                    else
                    {
                        mainWindow.dialogProtokoll.SetFilterToJob(ssj);
                        mainWindow.dialogProtokoll.MyShowDialog(true);
                    }
                }

            }
            catch (Exception ex)
            {

                AppLogManager.Error(ex);
            }
        }

        private void SbtnAusgeblendete_ValueChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
