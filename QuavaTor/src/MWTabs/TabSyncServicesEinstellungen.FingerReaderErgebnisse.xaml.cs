/*
 * Handles the completion events of asynchronous finger reader operations started on manager, and
 * drives the employee selection workflow for a selected reader. Each handler receives its result
 * through sender: a FingerReader, a list of readers, or a dictionary keyed by FingerParameter.
 * Handlers share conectCount as a retry counter and a set of isRuns_ flags that background loops
 * poll every 50 ms until the matching handler clears the flag in its finally block. When a reader
 * reports IsError, the handler calls Reconect, issues the same call once more and leaves its flag
 * set so the waiting loop keeps polling. A second failure is logged and usually shown to the user.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using QuavaTor.MWTabs.Tools;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs when a reboot finishes. isOver decides whether isRuns_FingerReboots is cleared in
        /// finally; it stays set only while a retry is in flight.
        /// </summary>
        private void FingerRebootCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                // A null sender carries no device, so nothing is logged; isOver is still true, so
                // the flag is cleared.
                if (sender == null)
                {
                    return;
                }

                FingerReader device = (FingerReader)sender;

                // The retry happens only while conectCount is 0. The next error completion sees 1
                // and falls through to logging, so at most one reconnect-and-reboot cycle occurs.
                // The IsError flag is reset before the retry so its result is judged fresh.
                if (device.IsError && conectCount == 0)
                {
                    isOver = false;
                    conectCount++;
                    device.IsError = false;
                    manager.Reconect();
                    manager.FingerReboot(device);
                }
                else if (device.IsError)
                {
                    // Unlike the other handlers, a failed reboot is only logged here, with no
                    // message box.
                    conectCount++;
                    var msg = $"Finger reader ({device.Name}), Rebbot, Error ";
                    AppLogManager.AddLog(LogErrorTyp.Error, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, "Evrolor Suite: " + msg, "", 0);
                }
                else
                {
                    var msg = $"Finger reader ({device.Name}), Rebbot, Successfull ";
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, "Evrolor Suite:: " + msg, "", 0);

                    // Both the reader object and the stored online state are updated, so the list
                    // and the persisted status agree.
                    device.IsOnline = true;
                    SetDeviseIsOnline(device, true);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_FingerReboots = false;
            }
        }

        /// <summary>
        /// Runs when a reader search finishes; sender is the list of found readers, or null when
        /// the search yielded none.
        /// </summary>
        [STAThread]
        private void SearchFingerReadersCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                // A null result on the second attempt (conectCount already 1) ends the search;
                // finally clears isRuns_SearchFingerReaders.
                if (sender == null && conectCount == 1)
                {
                    return;
                }
                else if (sender == null)
                {
                    // When conectCount starts at 0, a first null result waits 700 ms on the
                    // current thread and searches again, keeping the running flag set.
                    conectCount++;
                    isOver = false;
                    System.Threading.Thread.Sleep(700);
                    manager.SearchFingerReaders();
                }
                else
                {
                    listVisibleReaders = (List<FingerReader>)sender;

                    // Drops readers whose MachineId matches an already connected reader, so a
                    // device is never offered twice. For example, found {5, 7} with connected {7}
                    // leaves {5}.
                    listVisibleReaders = listVisibleReaders.Where(r => !listVConnectedReaders.Any(d => d.MachineId == r.MachineId)).ToList();

                    // The completion may arrive off the UI thread, so the list view's ItemsSource
                    // is assigned through the dispatcher.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        lstvVisibleReadres.ItemsSource = listVisibleReaders;
                    }));
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_SearchFingerReaders = false;
            }
        }

        /// <summary>
        /// Runs when the user list of a device has been read. In the UpdateDeviceAndDeleteRecord
        /// context it starts a chain: delete those users, and DeleteUserCompleted then deletes all
        /// records. isRuns_GetUsersOfDevice is cleared only after that whole chain has been
        /// awaited.
        /// </summary>
        [STAThread]
        private async void GetUsersOfDeviceCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                if (sender == null)
                    return;

                // The dictionary carries the device under FingerReader and the read persons under
                // Collection.
                var parameters = (Dictionary<FingerParameter, object>)sender;
                parameters.TryGetValue(FingerParameter.FingerReader, out object obj);
                FingerReader device = (FingerReader)obj;

                // Errors are retried while conectCount differs from 1. A caller that reset the
                // counter to 0 gets one reconnect; the retry raises it to 1, so a second error
                // shows the message and stops.
                if (device.IsError && conectCount == 1)
                {
                    string msg2 = $"Communication error (GetUsersOfDevice)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                    AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    MessageBox.Show("Communication error (GetUsersOfDevice)!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (device.IsError)
                {
                    // Returning with isOver false keeps isRuns_GetUsersOfDevice set until the
                    // re-issued call completes into this handler again.
                    conectCount++;
                    device.IsError = false;
                    isOver = false;
                    manager.Reconect();
                    manager.GetUsersOfDevice(device);
                    return;
                }

                parameters.TryGetValue(FingerParameter.Collection, out obj);
                var items = (List<FingerPerson>)obj;

                // Rebuilds personsOfDevice from scratch. Each person's EmployeeId bytes are read
                // as a 64-bit integer in machine byte order and cast to ulong to look up the
                // employee record.
                personsOfDevice.Clear();
                foreach (FingerPerson fPerson in items)
                {
                    fPerson.mitarbeiter = Facade.Instance.GetMitarbeiter((ulong)BitConverter.ToInt64(fPerson.EmployeeId, 0), false);
                    personsOfDevice.Add(fPerson);
                }
                // An empty device skips deletion. This also skips the DeleteAllRecords step, which
                // is only reached through DeleteUserCompleted.
                if (device.ContextId == FingerContext.UpdateDeviceAndDeleteRecord && personsOfDevice.Count > 0)
                {
                    // The flag is set before the delete is issued, so a fast completion cannot
                    // clear it before the wait loop starts.
                    isRuns_DeleteUser = true;
                    SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerdeleteEmployeesFromDeviceProgressMsg"), personsOfDevice.Count));
                    var forDelete = personsOfDevice.Select(p => p.mitarbeiter.ID).ToList();
                    await Task.Run(() =>
                    {
                        // ContextId is set on the device so DeleteUserCompleted knows to continue
                        // with DeleteAllRecords.
                        device.ContextId = FingerContext.UpdateDeviceAndDeleteRecord;
                        manager.DeleteUser(device, forDelete);
                        // Polls until DeleteUserCompleted clears isRuns_DeleteUser. That handler
                        // clears it only after its own DeleteAllRecords wait, so this loop covers
                        // both steps.
                        while (isRuns_DeleteUser)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_GetUsersOfDevice = false;
            }
        }

        /// <summary>
        /// Runs when users have been deleted from a device. The sender dictionary holds the device
        /// and, under Collection, the deleted user IDs, which the retry reuses.
        /// </summary>
        [STAThread]
        private async void DeleteUserCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                if (sender == null)
                {
                    return;
                }

                var parameters = (Dictionary<FingerParameter, object>)sender;
                parameters.TryGetValue(FingerParameter.FingerReader, out object obj);
                FingerReader device = (FingerReader)obj;

                // Same retry rule as the other dictionary handlers: one reconnect while
                // conectCount is not 1, then an error message.
                if (device.IsError && conectCount == 1)
                {
                    string msg2 = $"Communication error (DeleteUser)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                    AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    MessageBox.Show("Communication error (DeleteUser)!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (device.IsError)
                {
                    conectCount++;
                    device.IsError = false;
                    // The original ID list is read back from the result dictionary so the retry
                    // deletes exactly the same users.
                    parameters.TryGetValue(FingerParameter.Collection, out obj);
                    List<ulong> forDelete = (List<ulong>)obj;
                    isOver = false;
                    manager.Reconect();
                    manager.DeleteUser(device, forDelete);
                    return;
                }

                // Only in the update-and-delete context does deletion continue with wiping all
                // records. Other callers, such as UserListSelect, end here.
                if (device.ContextId == FingerContext.UpdateDeviceAndDeleteRecord)
                {
                    SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerDeleteAllRecordsFromDeviceProgressMsg"), device.Name));
                    await Task.Run(() =>
                    {
                        // Set inside the task before DeleteAllRecords is called, so the flag
                        // cannot be cleared before it is raised.
                        isRuns_DeleteAllRecords = true;
                        manager.DeleteAllRecords(device);
                        // Waits for DeleteAllRecordsCompleted. isRuns_DeleteUser stays set until
                        // this loop ends, which holds any caller polling on that flag.
                        while (isRuns_DeleteAllRecords)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_DeleteUser = false;
            }
        }

        /// <summary>
        /// Runs when all records have been removed from a device. On success its only effect is
        /// clearing isRuns_DeleteAllRecords, which releases the loop in DeleteUserCompleted.
        /// </summary>
        private void DeleteAllRecordsCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                if (sender == null)
                {
                    return;
                }

                FingerReader device = (FingerReader)sender;

                // After the retry (conectCount 1), a second error is reported and the flag is
                // cleared.
                if (device.IsError && conectCount == 1)
                {
                    string msg2 = $"Communication error (DeleteAllRecords)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                    AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    MessageBox.Show("Communication error (DeleteAllRecords)!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A first error reconnects and repeats the wipe, keeping the flag set so the
                // waiting loop continues.
                if (device.IsError)
                {
                    conectCount++;
                    device.IsError = false;
                    isOver = false;
                    manager.Reconect();
                    manager.DeleteAllRecords(device);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_DeleteAllRecords = false;
            }
        }

        /// <summary>
        /// Runs when a fingerprint has been captured online at a reader. If capture succeeded and
        /// the person is still listed, it saves the print to the device and waits for
        /// SaveFPtoDeviceCompleted. isRuns_AddOnlineFP is cleared only after that save finishes.
        /// </summary>
        private async void GetOnlineFPCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                if (sender == null)
                    return;

                // The dictionary carries the device, the captured FingerData and the FingerPerson
                // the print belongs to; all three are needed to repeat or continue the operation.
                var parameters = (Dictionary<FingerParameter, object>)sender;
                parameters.TryGetValue(FingerParameter.FingerReader, out object obj);
                FingerReader device = (FingerReader)obj;
                parameters.TryGetValue(FingerParameter.FingerData, out obj);
                FingerData fData = (FingerData)obj;
                parameters.TryGetValue(FingerParameter.FingerPerson, out obj);
                FingerPerson forGetFPUser = (FingerPerson)obj;

                if (device.IsError && conectCount == 1)
                {
                    string msg2 = $"Communication error (GetOnlineFP)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                    AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    MessageBox.Show("Communication error (GetOnlineFP)!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (device.IsError)
                {
                    conectCount++;
                    device.IsError = false;
                    // The failure marker on the finger data is reset before retrying, so the
                    // retry's outcome is not masked by the earlier attempt.
                    fData.isOnlineGetFailure = false;
                    isOver = false;
                    manager.Reconect();
                    manager.GetOnlineFP(device, fData, forGetFPUser);
                    return;
                }

                // An empty or missing person list, or a person no longer in it (matched by
                // EmployeeId), ends the handler silently with the flag cleared.
                if (listView_person == null || listView_person.Count == 0)
                {
                    return;
                }

                if (!listView_person.Any(p => p.EmployeeId == forGetFPUser.EmployeeId))
                {
                    return;
                }

                // Capture failure is shown as a warning. Missing data (IsExists false) is shown as
                // an error and nothing is saved.
                if (fData.isOnlineGetFailure)
                {
                    MessageBox.Show("Online adding FP, failure", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!fData.IsExists)
                {
                    MessageBox.Show("Error1", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                isRuns_SaveFPToDevice = true;
                // conectCount is reset so the save gets its own single retry, independent of any
                // reconnect used during capture.
                conectCount = 0;
                var curUser = Facade.Instance.GetMitarbeiter(fData.UserId, false);
                // The progress text is filled with the employee's full name and the finger
                // position from the captured data.
                SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionFingerDataProgressMsg"), curUser.FullName, fData.Position));

                //Save fingerprint on device
                await Task.Run(() =>
                {
                    // ContextId SaveFPtoDevice makes SaveFPtoDeviceCompleted store the print in
                    // SQL and refresh the listed person.
                    device.ContextId = FingerContext.SaveFPtoDevice;
                    manager.SaveFPToDevice(device, fData, forGetFPUser);
                    // Released when SaveFPtoDeviceCompleted clears isRuns_SaveFPToDevice in its
                    // finally block.
                    while (isRuns_SaveFPToDevice)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                });
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_AddOnlineFP = false;
            }
        }

        /// <summary>
        /// Runs when a fingerprint has been written to a device. Depending on the device's
        /// ContextId, it stores the print in the database and updates the listed person; clearing
        /// isRuns_SaveFPToDevice releases the waiting loop in GetOnlineFPCompleted.
        /// </summary>
        private void SaveFPtoDeviceCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                if (sender == null)
                    return;

                var parameters = (Dictionary<FingerParameter, object>)sender;
                parameters.TryGetValue(FingerParameter.FingerReader, out object obj);
                FingerReader device = (FingerReader)obj;
                parameters.TryGetValue(FingerParameter.FingerData, out obj);
                FingerData fData = (FingerData)obj;
                parameters.TryGetValue(FingerParameter.FingerPerson, out obj);
                FingerPerson forGetFPUser = (FingerPerson)obj;

                if (device.IsError && conectCount == 1)
                {
                    string msg2 = $"Communication error (SaveFPtoDevice)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                    AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    MessageBox.Show("Communication error (SaveFPtoDevice)!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                else if (device.IsError)
                {
                    conectCount++;
                    device.IsError = false;
                    isOver = false;
                    manager.Reconect();
                    manager.SaveFPToDevice(device, fData, forGetFPUser);
                    return;
                }

                // A failed write reports a warning and skips all database work.
                if (fData.isOnlineGetFailure)
                {
                    MessageBox.Show("Online saving FP, failure", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                switch (device.ContextId)
                {
                    // In these two contexts this handler does nothing beyond clearing the flag.
                    case FingerContext.AddOnlineFP:
                    case FingerContext.SaveOfflineFP:
                        break;
                    case FingerContext.UpdateDataBase:
                        // The print is written to SQL before the list check, so it is stored even
                        // when the warning below is shown because the user is not listed.
                        Facade.Instance.SaveFingerDataToSQL(fData);
                        if (!listView_person.Any(p => p.mitarbeiter.ID == fData.UserId))
                        {
                            MessageBox.Show("Online saving FP, failure", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;
                        }
                        // The first listed person with the matching employee ID receives the
                        // finger data, so the view reflects the saved print.
                        listView_person.First(p => p.mitarbeiter.ID == fData.UserId).SetFingerData(fData);
                        MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
                    case FingerContext.SaveFPtoDevice:
                        // Same handling as UpdateDataBase: persist the print, then update the
                        // listed person or warn.
                        Facade.Instance.SaveFingerDataToSQL(fData);
                        if (!listView_person.Any(p => p.mitarbeiter.ID == fData.UserId))
                        {
                            MessageBox.Show("Online saving FP, failure", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Warning);
                            break;
                        }
                        listView_person.First(p => p.mitarbeiter.ID == fData.UserId).SetFingerData(fData);
                        MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
                        break;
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
                    isRuns_SaveFPToDevice = false;
            }
        }

        /// <summary>
        /// Runs when a device's online state has been checked, and updates both the reader object
        /// and the stored online state.
        /// </summary>
        private void IsDeviceOnlineCompleted(object sender, EventArgs e)
        {
            bool isOver = true;
            try
            {
                // A null sender shows a generic communication error; finally clears
                // isRuns_IsDeviceOnline.
                if (sender == null)
                {
                    MessageBox.Show("Communication error!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                FingerReader device = (FingerReader)sender;

                // One reconnect is allowed while conectCount is 0. isRuns_IsDeviceOnline is set
                // explicitly so the flag stays raised while the repeated check is pending.
                if (device.IsError && conectCount == 0)
                {
                    isOver = false;
                    conectCount++;
                    device.IsError = false;
                    isRuns_IsDeviceOnline = true;
                    manager.Reconect();
                    manager.IsDeviceOnline(device);
                    return;
                }

                if (device.IsError)
                {
                    conectCount++;
                    // The message appears only when the flag is not raised. After the retry above
                    // the flag is still set, so a failed retry marks the device offline without a
                    // message box.
                    if (!isRuns_IsDeviceOnline)
                    {
                        //app log
                        string msg2 = $"Communication error (SaveFPtoDevice)!; Gerät Name:{device.Name}; MachineId:{device.MachineId}; DevIdx:{device.DevIdx}";
                        AppLogManager.AddLog(LogErrorTyp.Warring, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                        MessageBox.Show("Communication error!", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    SetDeviseIsOnline(device, false);
                }
                else
                {
                    // IsOnline is set through the dispatcher because the completion may arrive off
                    // the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        device.IsOnline = true;
                    }));
                    SetDeviseIsOnline(device, true);
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                if (isOver)
                    isRuns_IsDeviceOnline = false;
            }
        }

        /// <summary>
        /// Lets the user choose which employees belong to the selected reader, then syncs the
        /// device and the database. It deletes deselected users, adds or edits every selected user,
        /// and reloads the list from SQL. Each device step runs on a background task that polls its
        /// isRuns_ flag, so the UI thread awaits without blocking.
        /// </summary>
        private async void UserListSelect()
        {
            if (!IsReaderSelected)
                return;

            string msg3 = $"Mitarbeiter von Zeiterfassung auswählen...gestartet";
            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg3, "", 0);
            // The combo box's selected reader is used as the target device for every step below.
            var curEvent = (FingerReader)cboSelectedFingerReader.SelectedItem;
            List<ulong> selectedUsers = new List<ulong>();

            //Get current users of the device
            if (listView_person != null)
            {
                // The current employee IDs become the dialog's preselection and the baseline for
                // the diff after it closes.
                foreach (var rowItem in listView_person)
                {
                    selectedUsers.Add((ulong)FingerManager.byte_to_int(rowItem.EmployeeId));
                }
            }

            // GetNotZEUsers supplies the employee set for the dialog's last argument.
            WndSelectUnitUsers wndSelectUser = new WndSelectUnitUsers(EnumSelectUnitUserTyp.USERS_SELECT, EnumAbtAuswahlHierarchischVisible.On, EnumButtonsVisible.Off, selectedUsers, GetNotZEUsers());
            wndSelectUser.SetBtnbntSprechenUnd(SuiteI18N.Res("SyncServiceTabFingerBntbntSprechenUnd"));
            wndSelectUser.Owner = Window.GetWindow(this);
            var isOk = wndSelectUser.ShowDialog();
            if (isOk.HasValue && isOk.Value)
            {
                // Only a confirmed dialog changes anything; a cancel restores the controls through
                // SetControls_FinegerManager_NotWork.
                SetControls_FinegerManager_Work();
                var selectedUsersNew = wndSelectUser.ListOfUsersId;

                //Delete selected users on device and DB
                var forDelete = new List<ulong>();
                // Users that were listed before but are missing from the new selection are
                // removed. For example, before {1, 2, 3} and selected {2, 4} gives forDelete {1,
                // 3}.
                foreach (var userId in selectedUsers)
                {
                    if (!wndSelectUser.ListOfUsersId.Any(m => m == userId))
                        forDelete.Add(userId);
                }
                if (forDelete.Count > 0)
                {
                    SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerdeleteEmployeesFromDeviceProgressMsg"), forDelete.Count));
                    isRuns_DeleteUser = true;
                    // conectCount is reset so the delete gets its own single reconnect attempt in
                    // DeleteUserCompleted.
                    conectCount = 0;
                    await Task.Run(() =>
                    {
                        manager.DeleteUser(curEvent, forDelete);
                        while (isRuns_DeleteUser)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    });
                    // The SQL rows are removed only after the device wait ends, keyed by the
                    // reader's MachineId and the employee ID.
                    foreach (var userId in forDelete)
                    {
                        Facade.Instance.DeleteFingerPersonToSQL((int)curEvent.MachineId, userId);
                    }
                }

                //Save new users on device and DB
                var newPersonList = new List<FingerPerson>();
                // Every selected user goes to the device, not just new ones. With the example
                // above, 2 reuses its listed FingerPerson (keeping its finger data) and 4 gets a
                // new FingerPerson.
                foreach (var userId in selectedUsersNew)
                {
                    FingerPerson newPerson;
                    if (listView_person.Any(p => BitConverter.ToInt64(p.EmployeeId, 0) == (long)userId))
                    {//already on device, save fingerdata
                        newPerson = listView_person.First(p => BitConverter.ToInt64(p.EmployeeId, 0) == (long)userId);
                    }
                    else
                    {//add new
                        newPerson = new FingerPerson(userId);
                    }
                    newPerson.mitarbeiter = Facade.Instance.GetMitarbeiter(userId, false);
                    newPersonList.Add(newPerson);
                }
                if (newPersonList.Count > 0)
                {
                    isRuns_AddOrEditUsers = true;
                    conectCount = 0;
                    SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionOfEmployeesProgressMsg"), curEvent.Name));
                    await Task.Run(() =>
                    {
                        // ContextId marks this as adding employees, so the completion handler can
                        // tell this call apart from other uses of AddOrEditUsers.
                        curEvent.ContextId = FingerContext.AddEmployeesToDevice;
                        manager.AddOrEditUsers(curEvent, newPersonList);
                        // Waits until the add-or-edit completion clears isRuns_AddOrEditUsers
                        // before anything is written to SQL.
                        while (isRuns_AddOrEditUsers)
                        {
                            System.Threading.Thread.Sleep(50);
                        }
                    });

                    foreach (var fPerson in newPersonList)
                    {
                        // Each person is saved under the reader's MachineId and marked unchanged,
                        // and the addition is logged.
                        Facade.Instance.SaveFingerPersonToSQL((int)curEvent.MachineId, fPerson);
                        fPerson.IsChanged = false;
                        string msg2 = $"Mitarbeiter {fPerson.mitarbeiter.FullName} wurde zu Gerät '{curEvent.Name}'{curEvent.MachineId} hinzugefügt.";
                        AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.SyncService, 0, (ushort)WatchDogSyncTyp.ApplicationSentLogEntry, msg2, "", 0);
                    }
                }
                // Reloads the person list from the database so the view shows the synced state.
                GetUsersOfDeficeFromSQL();

                // When the dialog's extra button was used, the finger feature is switched on and
                // the connected-reader box and finger-data tools get a tooltip. The finger-data
                // tools are disabled, and the FingerErfassungLoopCount setting is saved as "True"
                // under the finger settings type.
                if (wndSelectUser.IsBtnbntSprechenClicked)
                {
                    IsFingerEnabled = true;

                    boxConnectedReaders.ToolTip = SuiteI18N.Res("SyncServiceTabFingerErforderlichDeaktivieren");
                    boxFingerDataTool.IsEnabled = false;
                    boxFingerDataTool.ToolTip = SuiteI18N.Res("SyncServiceTabFingerErforderlichDeaktivieren");

                    SyncSetting newSetting = new SyncSetting((SyncSettingsTyp)fingerSettingsTyp, 0, SyncSettingsEnum.FingerErfassungLoopCount.ToString(), true.ToString());
                    Facade.Instance.SaveSyncServiceSetting(newSetting);
                }

                MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                SetControls_FinegerManager_NotWork();
            }
        }
    }
}
