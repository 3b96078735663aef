/*
 * Drives the fingerprint-reader and e-mail-template parts of a sync-services settings tab. Device
 * work follows one pattern: a handler sets an isRuns_* flag, starts a FingerManager call inside
 * Task.Run and polls every 50 ms until the flag turns false. For the add/edit call, the completion
 * handler in this file clears that flag. That handler retries a failed device call once through
 * conectCount, then saves the persons through Facade and sends their fingerprint records to the
 * reader one after another. E-mail templates are edited in place in listEmailTemplate, marked
 * through IsChanged and written as three settings per template on save.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        #region Mitarbeiter
        /// <summary>
        /// Zustand der Verbundene der Mitarbeiter mit den Zeitterfassung Geräten
        /// </summary>
        private async void btnUserSave_Click(object sender, RoutedEventArgs e)
        {            
            try
            {
                // SelectedItem is cast directly. With nothing selected, finger is null and the
                // failure shows up only inside the Task.Run below, where the await rethrows it and
                // the catch logs it.
                FingerReader finger = (FingerReader)cboSelectedFingerReader.SelectedItem;
                Button b = (Button)sender;
                // Tag must hold a boxed ulong; any other boxed type makes this unboxing throw
                // InvalidCastException, which the catch logs.
                ulong userId = (ulong)b.Tag;
                // These early returns still run the finally, so SetControls_FinegerManager_NotWork
                // is called even though the working state was never set.
                if (this.listView_person == null || this.listView_person.Count == 0) return;
                if (!this.listView_person.Any(p => p.mitarbeiter.ID == userId))
                {
                    return;
                }
                this.SetControls_FinegerManager_Work();
                // First returns the first entry with this ID, so the list handed to the manager
                // always holds exactly one person.
                var cons = this.listView_person.First(p => p.mitarbeiter.ID == userId);
                List<FingerPerson> oneUser = new List<FingerPerson>();
                oneUser.Add(cons);
                // The flag must be true before the manager call starts, because the wait loop
                // below ends only when the completion handler clears it; conectCount 0 lets that
                // handler retry once.
                this.isRuns_AddOrEditUsers = true;
                conectCount = 0;
                // The polling runs on a thread-pool thread, so the UI thread stays free while
                // waiting; the finally restores the controls only after the add/edit, including a
                // possible retry, has reported back.
                await Task.Run(new Action(() =>
                {
                    // ContextId selects the branch that AddOrEditUsersCompletedAsync takes once
                    // the device answers.
                    finger.ContextId = FingerContext.AddEdit_Users;
                    this.manager.AddOrEditUsers(finger, oneUser);
                    while (this.isRuns_AddOrEditUsers) // warte bis die Suche vorbei ist
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }));
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                this.SetControls_FinegerManager_NotWork();
            }
        }
        /// <summary>
        /// Subscribed to the manager's AddeUsersCompleted event; the result arrives in sender as a
        /// dictionary holding the reader and the persons that were sent to it.
        /// </summary>
        private async void AddOrEditUsersCompletedAsync(object sender, EventArgs e)
        {
            // isOver decides in the finally whether isRuns_AddOrEditUsers is cleared; it becomes
            // false only when a retry is started, so the caller keeps waiting for the second
            // completion.
            bool isOver = true;
            try
            {
                // A null sender means no result came back; the finally still clears the flag so
                // the waiting caller can finish.
                if (sender == null)
                {
                    System.Windows.MessageBox.Show("Communication error!", SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;                    
                }
                Dictionary<FingerParameter, object> dict = (Dictionary<FingerParameter, object>)sender;
                object g;
                // A missing key leaves g null, so the casts yield null and the first member access
                // throws; the catch logs it before the flag is cleared.
                dict.TryGetValue(FingerParameter.FingerReader, out g);
                FingerReader finger = (FingerReader)g;
                dict.TryGetValue(FingerParameter.Persons, out g);
                List<FingerPerson> persons = (List<FingerPerson>)g;

                // First failure: with conectCount 0 the same call is repeated once. Example: an
                // error with conectCount 0 raises it to 1 and resends; if the second answer is
                // also an error, conectCount is 1 and the branch below reports it.
                if (finger.IsError && conectCount == 0)
                {
                    /// wird versucht noch ein mal ist erst mal error false
                    this.conectCount++;
                    finger.IsError = false;
                    isOver = false;
                    this.manager.AddOrEditUsers(finger, persons);
                    return;
                }

                // Reached on an error once conectCount is no longer 0, i.e. after the single
                // retry: the reader's name, machine ID and device index are logged and the user is
                // told.
                if (finger.IsError)
                {
                    string str = string.Format("Communication error (AddOrEditUsers)!; Gerät Name:{0}; MachineId:{1}; DevIdx:{2}"
                        , finger.Name, finger.MachineId, finger.DevIdx);
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.ZeDevices, 0, 205, str);
                    System.Windows.MessageBox.Show("Communication error!", SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                    return;
                }
                // FingerContext der import ist neue Mitarbeiter beziehungsweise edit Mitarbeiter
                switch (finger.ContextId)
                {
                    // Single-user add or edit started by btnUserSave_Click: each person is stored
                    // locally and its IsChanged flag cleared so it no longer counts as edited.
                    case FingerContext.AddEdit_Users:
                        //Mitarbeiter (edit) zum MySQL (Lokaler Server) speichern
                        foreach (var user in persons)
                        {
                            // The unsigned MachineId is cast to int; in C#'s default unchecked
                            // context an ID above 2147483647 becomes negative.
                            Facade.Instance.SaveFingerPersonToSQL((int)finger.MachineId, user);
                            user.IsChanged = false;
                        }
                        System.Windows.MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        break;
                    // Full update runs two passes: all persons are saved locally first, then every
                    // existing fingerprint record is sent to the device.
                    case FingerContext.FullUpdate:
                        string str;
                        //Mitarbeiter (edit) zum MySQL (Lokaler Server) speichern
                        foreach (var user in persons)
                        {
                            Facade.Instance.SaveFingerPersonToSQL((int)finger.MachineId, user);
                        }
                        /// im gleichen Schrifft werden die Fingerdatenn an den scanner gesendet.
                        foreach (var user in persons)
                        {
                            foreach (var fpData in user.FingerDatas)
                            {
                                // Entries of a user's fingerprint list whose IsExists is false are
                                // skipped. The remaining entries are still sent for that user.
                                if (!fpData.IsExists) continue;
                                // Set before each send. The loop below waits until this flag is
                                // false again, so the records reach the device strictly one after
                                // another.
                                this.isRuns_SaveFPToDevice = true;
                                // The spinner text shows the person's full name and the finger
                                // position being sent; mitarbeiter must be a User for this cast to
                                // succeed.
                                SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionFingerDataProgressMsg")
                                        , ((User)user.mitarbeiter).FullName, fpData.Position)); ;
                                // In an async method the finally runs only after all awaits, so
                                // isRuns_AddOrEditUsers stays true until the last fingerprint
                                // upload has finished.
                                await Task.Run(new Action(() =>
                                {

                                    finger.ContextId = FingerContext.FullUpdate;
                                    this.manager.SaveFPToDevice(finger, fpData, user);
                                    // Nothing in this method clears isRuns_SaveFPToDevice, so this
                                    // loop ends only when other code sets it false; the manager's
                                    // SaveFPtoDeviceIsOver event is wired to
                                    // SaveFPtoDeviceCompleted.
                                    while (this.isRuns_SaveFPToDevice) // warte bis die Suche vorbei ist
                                    {
                                        System.Threading.Thread.Sleep(50);
                                    }
                                }));
                            }
                        }
                        // The full update ends with an information log entry rather than a success
                        // dialog.
                        str = string.Format("FingerReader:'{0}'({1}), Kopieren von Daten, erfolgreich", finger.Name, finger.MachineId);
                        AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.ZeDevices, 0, 205, str);
                        break;
                    // Copying uses the same two passes as the full update, but conectCount is
                    // reset before each send and a success dialog is shown at the end.
                    case FingerContext.Copying:
                        //Mitarbeiter (new) zum MySQL (Lokaler Server) speichern
                        foreach (var user in persons)
                        {
                            Facade.Instance.SaveFingerPersonToSQL((int)finger.MachineId, user);
                        }
                        /// im gleichen Schrifft werden die Fingerdatenn an den scanner gesendet.
                        foreach (var user in persons)
                        {
                            foreach (var fpData in user.FingerDatas)
                            {
                                if (!fpData.IsExists) continue;
                                this.isRuns_SaveFPToDevice = true;
                                conectCount = 0;
                                SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionFingerDataProgressMsg")
                                        , ((User)user.mitarbeiter).FullName, fpData.Position)); ;
                                await Task.Run(new Action(() =>
                                {
                                    finger.ContextId = FingerContext.Copying;
                                    this.manager.SaveFPToDevice(finger, fpData, user);
                                    while (this.isRuns_SaveFPToDevice) // warte bis die Suche vorbei ist
                                    {
                                        System.Threading.Thread.Sleep(50);
                                    }
                                }));
                            }
                        }
                        System.Windows.MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        break;
                    // FingerData writes nothing locally; only the fingerprint records whose
                    // IsExists is true are sent.
                    case FingerContext.FingerData:
                        /// nur die Fingerdaten werden an den scanner gesendet.
                        foreach (var user in persons)
                        {
                            foreach (var fpData in user.FingerDatas)
                            {
                                if (!fpData.IsExists) continue;
                                SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionFingerDataProgressMsg")
                                        , ((User)user.mitarbeiter).FullName, fpData.Position));
                                this.isRuns_SaveFPToDevice = true;
                                conectCount = 0;
                                await Task.Run(new Action(() =>
                                {
                                    finger.ContextId = FingerContext.FingerData;
                                    this.manager.SaveFPToDevice(finger, fpData, user);
                                    while (this.isRuns_SaveFPToDevice) // warte bis die Suche vorbei ist
                                    {
                                        System.Threading.Thread.Sleep(50);
                                    }
                                }));
                            }
                        }
                        System.Windows.MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        break;
                    // Any other context leaves the data untouched; the finally still clears the
                    // wait flag.
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                {
                    this.isRuns_AddOrEditUsers = false;
                }
            }
        }
        /// <summary>
        /// Passes the reader and its new online status to Facade.UpdateFingerIsOnline without
        /// further checks.
        /// </summary>
        private void SetDeviseIsOnline(FingerReader finger, bool newStatus)
        {
            Facade.Instance.UpdateFingerIsOnline(finger, newStatus);
        }
        #endregion
        /// <summary>
        /// Creates the FingerManager at most once. The null check also keeps each handler from
        /// being subscribed a second time, which would make it run twice per event.
        /// </summary>
        private void FingerManagaer_init()
        {
            try
            {
                if (this.manager == null)
                {
                    this.manager = new FingerManager();
                    this.manager.SearchFingerReadersCompleted += this.SearchFingerReadersCompleted;
                    this.manager.PersonListCompleted += this.GetUsersOfDeviceCompleted;
                    this.manager.DeleteUsersCompleted += this.DeleteUserCompleted;
                    // AddeUsersCompleted feeds AddOrEditUsersCompletedAsync, the handler that
                    // clears isRuns_AddOrEditUsers.
                    this.manager.AddeUsersCompleted += this.AddOrEditUsersCompletedAsync;
                    this.manager.GetOnlineFPIsOver += this.GetOnlineFPCompleted;
                    this.manager.SaveFPtoDeviceIsOver += this.SaveFPtoDeviceCompleted;
                    this.manager.IsDeviceOnlineIsOver += this.IsDeviceOnlineCompleted;
                    this.manager.DeleteAllRecordsCompleted += this.DeleteAllRecordsCompleted;
                    this.manager.DeviceConnectIsOver += this.TestConnectToDeviceCompleted;
                    this.manager.RebbotCompleted += this.FingerRebootCompleted;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        /// <summary>
        /// Searches for readers. The visible list is emptied first, the manager is created if
        /// needed, and the wait loop runs until other code clears isRuns_SearchFingerReaders.
        /// </summary>
        [STAThread]
        private async void btnReadersSearch_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled for the whole search, so a second search cannot start
            // while the first one is still polling.
            this.btnReadersSearch.IsEnabled = false;
            this.listVisibleReaders.Clear();
            this.conectCount = 0;
            try
            {
                this.FingerManagaer_init();
                this.SetControls_FinegerManager_Work();
                SetSpiningControl(true, SuiteI18N.Res("SyncServiceTabFingerReadersSearchNow"));
                // The flag must be set before the search starts so the wait loop has something to
                // wait on; the manager's SearchFingerReadersCompleted event is wired to
                // SearchFingerReadersCompleted.
                this.isRuns_SearchFingerReaders = true;
                conectCount = 0;
                await Task.Run(new Action(() =>
                {
                    this.manager.SearchFingerReaders();
                    while (this.isRuns_SearchFingerReaders) // warte bis die Suche vorbei ist
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                }));
            }
            catch { }
            finally
            {
                // The empty catch above drops every exception from the search; this finally still
                // restores the controls and the button.
                this.SetControls_FinegerManager_NotWork();
                this.btnReadersSearch.IsEnabled = true;
            }
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Um ein neun connectet Finger device in der Liste zu zufügen, sofern noch nicht dort ein device mit gleichen Namen existiert
        ///  </summary>
        private async void AddNewDevice(FingerReader f)
        {
            // With a reader from the visible list the dialog opens pre-filled; with null it opens
            // empty for manual entry.
            WndAddNewZeDevice wnd;
            if (f == null)
            {
                wnd = new WndAddNewZeDevice();
            }
            else
            {
                wnd = new WndAddNewZeDevice(f);
            }


            // Owner ties the dialog to this control's window, and ShowDialog blocks until the
            // dialog closes.
            wnd.Owner = Window.GetWindow(this);
            conectCount = 0;
            if (wnd.ShowDialog() == true)
            {
                FingerReader finger = new FingerReader();
                // uint.Parse throws on text that is not a whole number in uint range, e.g. "-1" or
                // "abc".
                finger.MachineId = uint.Parse(wnd.txtDeviceId.Text);
                finger.IPAddress = wnd.txtDeviceIP.Text;
                finger.Port = wnd.txtDevicePort.Text;
                finger.LblGoToWeb = SuiteI18N.Res("SyncServiceTabFingerGoToWeb");
                finger.LblReaderRename = SuiteI18N.Res("SyncServiceTabFingerRenameDevice");
                finger.LblReadrRemove = SuiteI18N.Res("SyncServiceTabFingerRemoveDeviceFromZE");
                finger.LblAllDataDelete = SuiteI18N.Res("SyncServiceTabFingerAllDataDelete");
                finger.LblDeviceReboot = SuiteI18N.Res("SyncServiceTabFingerReboot");
                // A blank name is replaced by a resource text formatted with the machine ID.
                if (string.IsNullOrWhiteSpace(wnd.txtDeviceName.Text))
                    finger.Name = string.Format(SuiteI18N.Res("SyncServicActionComment")
                            , finger.MachineId);
                else
                    finger.Name = wnd.txtDeviceName.Text;

                // Machine ID 0 is refused with a warning, and nothing is connected.
                if (finger.MachineId == 0)
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("SyncServiceTabEmailMsgDelete")
                        , SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                    return;
                }
                // Duplicate test: a match on either ClientId or MachineId among the connected
                // readers leads to the warning instead of a connection test.
                if (!this.listVConnectedReaders.Any(r => r.ClientId == finger.ClientId || r.MachineId == finger.MachineId))
                {
                    this.boxConnectedReaders.IsEnabled = false;
                    // The flag is set before the test starts; the loop below ends only when other
                    // code sets it false. The manager's DeviceConnectIsOver event is wired to
                    // TestConnectToDeviceCompleted.
                    this.isRuns_TestConnectToDevice = true;
                    SetSpiningControl(true, "");
                    this.FingerManagaer_init();
                    // The connection test uses the new reader object built from the dialog fields,
                    // not the one that was passed in.
                    await Task.Run(new Action(() =>
                    {
                        this.manager.TestConnectToDevice(finger);
                        while (this.isRuns_TestConnectToDevice) // warte bis die Suche vorbei ist
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    }));
                }
                else
                {
                    System.Windows.MessageBox.Show(SuiteI18N.Res("SyncServiceTabFingerDeviceIAlredyExixt")
                            , SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);

                }
            }
        }
        [STAThread]
        private void lstvVisibleReadres_Connect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selection nothing happens; the finally still re-enables the
                // connected-readers box.
                if (this.lstvVisibleReadres.SelectedItem == null)
                {
                    return;
                }
                FingerReader finger = (FingerReader)this.lstvVisibleReadres.SelectedItem;
                // Readers that are already connected are ignored silently here; AddNewDevice
                // repeats the check with the dialog's values and shows a warning there.
                if (!this.listVConnectedReaders.Any(r => r.ClientId == finger.ClientId || r.MachineId == finger.MachineId))
                {
                    // AddNewDevice is async void: the call returns once the dialog has closed, or
                    // at its first await if a test starts. The finally below can therefore run
                    // while a connection test is still in progress.
                    this.AddNewDevice(finger);
                }                
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                SetControls_FinegerManager_NotWork();
                this.boxConnectedReaders.IsEnabled = true;
            }
        }
        private void btnAddNewDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the empty dialog; as with the connect handler, control returns here before
                // any connection test ends.
                this.AddNewDevice(null);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                SetControls_FinegerManager_NotWork();
                this.boxConnectedReaders.IsEnabled = true;
            }
        }
        private void lstvConnectedReadres_RemoveDevice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button b = (Button)sender;
                // Tag must hold a boxed uint, otherwise unboxing throws and the catch logs it.
                uint machineId = (uint)b.Tag;
                if (!this.listVConnectedReaders.Any(r => r.MachineId == machineId))
                {
                    return;
                }
                // Find returns the first reader with this machine ID; the Any check above ensures
                // the result is not null.
                var reader = this.listVConnectedReaders.Find(r => r.MachineId == machineId);
                Facade.Instance.RemoveFingerReader(reader);
                // The reloads run only after the Facade removal returned; if the removal throws,
                // the lists are left as they were.
                this.FingerReadersLoad();
                this.LoadFingerReadersInTool();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void lstvEmailTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // No selection, e.g. after the last template was deleted: the editors are emptied
                // and the name box is disabled.
                if (this.lstvEmailTemplates.SelectedItem == null)
                {
                    this.txtemailTemplateName.Text = "";
                    this.rtxEmailTemplate.Document.Blocks.Clear();
                    this.rtxEmailSubject.Document.Blocks.Clear();
                    this.txtemailTemplateName.IsEnabled = false;
                    return;
                }
                // Holds the index that txtemailTemplateName_LostFocus saved when a name was too
                // short. It is cleared before SelectedIndex is set back, because that assignment
                // raises this event again; the nested call then loads the template instead of
                // looping.
                if (lastSelectedEmailTemplate != null)
                {
                    int id = (int)lastSelectedEmailTemplate;
                    /// Be sure that the event will not be rearrange if the user was editing
                    lastSelectedEmailTemplate = null;
                    this.lstvEmailTemplates.SelectedIndex = id;
                }
                else
                {
                    // The editors are cleared before appending, since AppendText adds to any
                    // existing content.
                    EmailTemplate template = (EmailTemplate)this.lstvEmailTemplates.SelectedItem;
                    this.rtxEmailTemplate.Document.Blocks.Clear();
                    this.rtxEmailTemplate.AppendText(template.Template);
                    this.rtxEmailSubject.Document.Blocks.Clear();
                    this.rtxEmailSubject.AppendText(template.SubjectTemplate);
                }
                this.txtemailTemplateName.IsEnabled = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void btnNewEmailTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // New IDs are one above the highest existing ID. Example: IDs 1, 2 and 5 give 6;
                // an empty list gives 1.
                EmailTemplate newOne = new EmailTemplate();
                if (this.listEmailTemplate.Count > 0)
                {
                    newOne.ID = this.listEmailTemplate.Max(t => t.ID) + 1;
                }
                else
                {
                    newOne.ID = 1;
                }
                newOne.Name = "New template";
                newOne.Template = "New template";
                // IsChanged true makes btnSaveEmailTemplate_Click write the new template even if
                // it is never edited.
                newOne.IsChanged = true;
                this.listEmailTemplate.Add(newOne);
                /// send to new item to have the focus on the edits
                this.lstvEmailTemplates.SelectedItem = newOne;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void btnSaveEmailTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only templates with IsChanged are written. Each produces three settings keyed by
                // the EmailTemplate type and the template ID: name, subject and body.
                bool isChanged = false;
                foreach (EmailTemplate template in this.listEmailTemplate)
                {
                    if (template.IsChanged)
                    {
                        isChanged = true;
                        /// Name
                        SyncSetting setting = new SyncSetting(SyncSettingsTyp.EmailTemplate, template.ID,
                                SyncSettingsEnum.EmailTemplateName.ToString(), template.Name);
                        Facade.Instance.SaveSyncServiceSetting(setting);
                        /// Subject
                        string subject = "";
                        // A null or whitespace subject is stored as an empty string.
                        if (!string.IsNullOrWhiteSpace(template.SubjectTemplate))
                        {
                            subject = template.SubjectTemplate;
                        }
                        setting = new SyncSetting(SyncSettingsTyp.EmailTemplate, template.ID,
                                SyncSettingsEnum.EmailTemplateSubject.ToString(), subject);
                        Facade.Instance.SaveSyncServiceSetting(setting);
                        /// Template                        
                        setting = new SyncSetting(SyncSettingsTyp.EmailTemplate, template.ID,
                                SyncSettingsEnum.EmailTemplate.ToString(), template.Template);
                        Facade.Instance.SaveSyncServiceSetting(setting);

                        /// Change in internmail
                        if (this.internaltemplateList.Count > 0 && this.internaltemplateList.Any(t => t.ID == template.ID))
                        {
                            var edit = this.internaltemplateList.Find(t => t.ID == template.ID);
                            edit.Name = template.Name;
                            edit.Template = template.Template;
                            edit.SubjectTemplate = template.SubjectTemplate;
                            if (this.cboInternalEmail.SelectedItem != null && ((EmailTemplate)this.cboInternalEmail.SelectedItem).ID == template.ID)
                            {
                                this.txtInternalMessage.Document.Blocks.Clear();
                                this.txtInternalMessage.AppendText(template.Template);
                            }
                        }
                        /// Change in ExternMail
                        if (this.externaltemplateList.Count > 0 && this.externaltemplateList.Any(t => t.ID == template.ID))
                        {
                            var edit = this.externaltemplateList.Find(t => t.ID == template.ID);
                            edit.Name = template.Name;
                            edit.Template = template.Template;
                            edit.SubjectTemplate = template.SubjectTemplate;
                            if (this.cboExternallEmail.SelectedItem != null && ((EmailTemplate)this.cboExternallEmail.SelectedItem).ID == template.ID)
                            {
                                this.txtExternalMessage.Document.Blocks.Clear();
                                this.txtExternalMessage.AppendText(template.Template);
                            }
                        }
                    }
                    // IsChanged is reset for every template, changed or not.
                    template.IsChanged = false;
                }
                // The selectable templates are reloaded from the stored Einstellungen settings
                // only when something was saved.
                if (isChanged)
                {
                    //load new slaaries eMail template
                    this.SetTemplatesForSelect(Facade.Instance.GetSyncServiceSettings(SyncSettingsTyp.Einstellungen, null));
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void btnDeleteEmailTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.lstvEmailTemplates.SelectedItem == null)
                {
                    return;
                }
                var t = (EmailTemplate)this.lstvEmailTemplates.SelectedItem;
                // Deletion needs an explicit Yes; the question text is formatted with the template
                // name.
                if (System.Windows.MessageBox.Show(string.Format(SuiteI18N.Res("SyncServiceTabEmailMsgDelete")
                        ,t.Name), SuiteI18N.Res("UMTitleSuite"), System.Windows.MessageBoxButton.YesNo, MessageBoxImage.Question)
                    != System.Windows.MessageBoxResult.Yes)
                {
                    return;
                }
                // Stored settings are removed before the list entry, so if the Facade call throws,
                // the template stays in the list.
                Facade.Instance.DeleteSyncServiceSettingsOfEmailTemplate(SyncSettingsTyp.EmailTemplate, t.ID);
                this.listEmailTemplate.Remove(t);
                // Setting index 0 or null raises SelectionChanged, which either loads the first
                // remaining template or empties the editors.
                if (this.listEmailTemplate.Count > 0)
                {
                    this.lstvEmailTemplates.SelectedIndex = 0;
                }
                else
                {
                    this.lstvEmailTemplates.SelectedItem = null;
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void txtemailTemplateName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Names shorter than two characters are rejected. Example: "A" (length 1) shows
                // the message; "AB" passes.
                if (this.txtemailTemplateName.Text.Length < 2)
                {
                    /// save this index of the templete in order tp block the rearrange event
                    this.lastSelectedEmailTemplate = this.lstvEmailTemplates.SelectedIndex;
                    MessageBox.Show(SuiteI18N.Res("SyncServiceTabEmailMsgMustLong"), SuiteI18N.Res("UMTitleSuite"),
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    // Focus is set back through the dispatcher so it happens after the current
                    // focus change has completed, which returns the user to the name box.
                    this.Dispatcher.BeginInvoke((ThreadStart)delegate ()
                    {
                        this.txtemailTemplateName.Focus();
                    });
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void txtemailTemplateName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.lstvEmailTemplates.SelectedItem == null) return;
                EmailTemplate template = (EmailTemplate)this.lstvEmailTemplates.SelectedItem;
                // IsChanged is sticky: once true it stays true; otherwise it becomes true only
                // when the text differs from the stored name. Example: renaming "A" to "B" sets
                // it, and typing "A" again leaves it set.
                bool isChange = template.IsChanged;
                string oldValue = template.Name;
                // The name is copied into the template on every keystroke, not only on save.
                template.Name = this.txtemailTemplateName.Text;
                template.IsChanged = isChange ||
                    (oldValue != this.txtemailTemplateName.Text);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void rtxEmailSubject_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.lstvEmailTemplates.SelectedItem == null) return;
                EmailTemplate template = (EmailTemplate)this.lstvEmailTemplates.SelectedItem;
                TextRange textRange = new TextRange(rtxEmailSubject.Document.ContentStart, rtxEmailSubject.Document.ContentEnd);
                // TextRange.Text over a whole FlowDocument ends with a paragraph break, which is
                // removed before the subject is stored.
                template.SubjectTemplate = textRange.Text.TrimEnd('\r', '\n');
                // The template is marked changed on every focus loss, even when the text is
                // unchanged.
                template.IsChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }
        private void rtxEmailTemplate_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.lstvEmailTemplates.SelectedItem == null) return;
                EmailTemplate template = (EmailTemplate)this.lstvEmailTemplates.SelectedItem;
                TextRange textRange = new TextRange(rtxEmailTemplate.Document.ContentStart, rtxEmailTemplate.Document.ContentEnd);
                // Unlike the subject, the body keeps the trailing paragraph break that
                // TextRange.Text adds.
                template.Template = textRange.Text;
                template.IsChanged = true;
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }        
    }
}
