/*
 * Event handlers for the finger-reader part of the sync-services settings tab. They open a
 * reader's web page, set every person's check state, refresh online status, download a reader's
 * users before an all-delete, reboot a reader and test TCP ports. Most handlers find the reader in
 * listVConnectedReaders by the UInt32 MachineId stored in the clicked button's Tag. Long manager
 * calls are paired with an isRuns_* flag that is set true first and then polled every 50 ms on a
 * pool thread, so the awaiting handler resumes only once the flag is false. Several handlers
 * bracket their work with SetControls_FinegerManager_Work and SetControls_FinegerManager_NotWork,
 * the latter in a finally block.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using QuavaTor.Businnes;
using Evrolor.Suite.Core.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl
    {
        private void GoToWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button bt = (Button)sender;
                // Tag must hold a boxed UInt32; unboxing any other type throws
                // InvalidCastException, which the catch below logs and shows to the user.
                UInt32 machineId = (UInt32)bt.Tag;
                // An unknown id returns silently, so the Find below has a match for this id.
                if (!listVConnectedReaders.Any(r => r.MachineId == machineId)) { return; }
                FingerReader fingerReader = listVConnectedReaders.Find(r => r.MachineId == machineId);
                // With UseShellExecute set, the shell opens the URL in the default browser;
                // myProcess is a shared field, so each click overwrites its StartInfo.
                myProcess.StartInfo.UseShellExecute = true;
                myProcess.StartInfo.FileName = "http://" + fingerReader.IPAddress + "/index.html";                
                myProcess.Start();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                MessageBox.Show(ex.Message, SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        
        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {

        }

        private void chcAllChecked_Click(object sender, RoutedEventArgs e)
        {
            CheckBox chc = (CheckBox)sender;
            try
            {
                foreach (FingerPerson item in listView_person)
                {
                    // IsChecked is a nullable bool; in the indeterminate state .Value throws, and
                    // the exception is only logged, leaving items set so far changed.
                    item.IsChecked = chc.IsChecked.Value;
                } 
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        private async void btnDevicesRefresh_Click(object sender, RoutedEventArgs e)
        {           
            try
            {
                // The manager is initialised before any reader is probed.
                FingerManagaer_init();
                SetControls_FinegerManager_Work();
                foreach (var device in listVConnectedReaders)
                {
                    try
                    {
                        // Reset to offline first, so a reader whose check fails or never reports
                        // stays offline.
                        device.IsOnline = false;
                        // The flag is raised per device before the call and the loop below waits
                        // for it to drop, so readers are probed one after another, never in
                        // parallel.
                        isRuns_IsDeviceOnline = true;
                        SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerStatusCheckProgressMsg"), device.Name));
                        await Task.Run(() =>
                        {
                            manager.IsDeviceOnline(device);
                            // If isRuns_IsDeviceOnline is never set false, this loop and the
                            // awaiting handler do not finish.
                            while (isRuns_IsDeviceOnline)
                            {
                                System.Threading.Thread.Sleep(50);
                            }
                        });
                    }
                    catch (Exception)
                    {
                        // A failure on one reader marks only that reader offline; the loop
                        // continues with the next one.
                        SetDeviseIsOnline(device, false);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
            finally
            {
                // Runs after success or failure, so the controls leave the busy state in either
                // case.
                SetControls_FinegerManager_NotWork();
            }

        }

        private async void lstvConnectedReadres_AllDataDelete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button bt = (Button)sender;
                UInt32 machineId = (UInt32)bt.Tag;
                if (!listVConnectedReaders.Any(r => r.MachineId == machineId)) { return; }
                FingerReader fingerReader = listVConnectedReaders.Find(r => r.MachineId == machineId);
                // Any answer other than Yes returns; because the return is inside try, the finally
                // still calls SetControls_FinegerManager_NotWork.
                if (MessageBox.Show(string.Format(SuiteI18N.Res("SyncServiceTabFingerAskForAlldelete"), fingerReader.Name),
                    SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    return;
                }
                SetControls_FinegerManager_Work();
                SetSpiningControl(true, SuiteI18N.Res("SyncServiceTabFingerDownloadEmployeesFromDeviceProgressMsg"));
                // The counter is reset to zero before a new download starts.
                conectCount = 0;
                FingerManagaer_init();
                isRuns_GetUsersOfDevice = true;
                // ContextId is set before the request, so the call carries
                // FingerContext.GetUsersOfDevice.
                fingerReader.ContextId = FingerContext.GetUsersOfDevice;
                // This request is made on the UI thread; only the wait for isRuns_GetUsersOfDevice
                // runs on a pool thread.
                manager.GetUsersOfDevice(fingerReader);
                await Task.Run(() =>
                {
                    while (isRuns_GetUsersOfDevice)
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
                SetControls_FinegerManager_NotWork();
            }
        }

        private void CheckFingerReaderSyncService()
        {
            // Nothing happens while the tab is still selected; the check only runs after the user
            // has left it.
            if (TabSyncTabZE.IsSelected == true) { return; }
            if (isTabZESelected == true)
            {
                // Cleared at once, so the question is asked at most once per visit to the tab.
                isTabZESelected = false;
                if (listVConnectedReaders.Count > 0)
                {
                    if (IsFingerEnabled == false)
                    {
                        string ask = string.Format(SuiteI18N.Res("SyncServiceTabFingerFingerleserSyncNotStarted"), Environment.NewLine);
                        string caption = SuiteI18N.Res("UMTitleSuite");
                        if (MessageBox.Show(ask, caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            IsFingerEnabled = true;
                            boxConnectedReaders.ToolTip = SuiteI18N.Res("SyncServiceTabFingerErforderlichDeaktivieren");
                            // Stores the global setting under the key IsFloorCardActive1 with the
                            // text "True", which is what true.ToString() returns.
                            SyncSetting syncSetting = new SyncSetting(SyncSettingsTyp.FingerManagerGlobal, 0, SyncSettingsEnum.IsFloorCardActive1.ToString(), true.ToString());
                            Facade.Instance.SaveSyncServiceSetting(syncSetting);
                        }
                    }
                }
            }
        }
        private void TabFingerReaders_GotFocus(object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles up from child controls, so focusing anything inside the tab sets
            // the flag.
            isTabZESelected = true;
        }

        private async void lstvConnectedReadres_Reboot_Click(object sender, RoutedEventArgs e)
        {
            FingerReader fingerReader = null;
            try
            {
                Button bt = (Button)sender;
                UInt32 machineId = (UInt32)bt.Tag;
                if (!listVConnectedReaders.Any(r => r.MachineId == machineId))
                {
                    AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Employee, 0, 205, "Evrolor Suite: Finger reader. Rebbot. No selected");
                    return;
                }
                fingerReader = listVConnectedReaders.Find(r => r.MachineId == machineId);
                // Log entries use type Info, module Employee and the fixed code 205, the same as
                // the port check.
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Employee, 0, 205, "Evrolor Suite: Finger reader(" + fingerReader.Name + "). Rebbot. Start");
                fingerReader.IsOnline = false;
                skiiprefersh = true;
                // The reader is marked offline in memory and through the facade before the reboot
                // is requested.
                Facade.Instance.UpdateFingerIsOnline(fingerReader, false);
                FingerManagaer_init();
                isRuns_FingerReboots = true;
                // Unlike the other long-running handlers, this one does not switch the controls
                // into or out of the busy state.
                await Task.Run(() =>
                {
                    // The reboot call and the wait both run on the pool thread; the handler
                    // resumes only when isRuns_FingerReboots is false.
                    manager.FingerReboot(fingerReader);
                    while (isRuns_FingerReboots)
                    {
                        System.Threading.Thread.Sleep(50);
                    }
                });

            }
            catch (Exception ex)
            {
                string finger = "-";
                // "-" remains when the failure happened before the reader was found, for example
                // on a bad Tag.
                if (fingerReader != null) { finger = fingerReader.Name; }
                AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Employee, 0, 205, "Evrolor Suite: Finger reader(" + finger + "). Rebbot. Error");
                AppLogManager.Error(ex);
            }


        }

        private void btnPortCheck_Click(object sender, RoutedEventArgs e)
        {
            string message = "";
            try
            {
                SetControls_FinegerManager_Work();
                int port;
                foreach (FingerReader fingerReader in listVConnectedReaders)
                {
                    try
                    {
                        // A reader whose Port is empty or non-numeric is skipped without a message
                        // line; port 0 is skipped as well.
                        if (int.TryParse(fingerReader.Port, out port))
                        {
                            if (port == 0) { continue; }
                            IPAddress IP = null;
                            try
                            {
                                // IPAddress.Parse accepts only literal addresses; a host name
                                // throws, the exception is swallowed, and the null check below
                                // skips the reader.
                                IP = IPAddress.Parse(fingerReader.IPAddress);
                            }
                            catch { }
                            if (IP == null) { continue; }
                            string IPPort = IP.ToString() + $":{port} - ";
                            try
                            {
                                Socket socketIPOut = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                                // Connect blocks the UI thread until the connection succeeds, is
                                // refused or times out.
                                socketIPOut.Connect(IP, port);
                                if (socketIPOut.Connected)
                                {
                                    IPPort += "Port is in use and connection is successful";
                                }
                                socketIPOut.Close();
                            }
                            catch (SocketException ex)
                            {
                                // 10061 and 10060 are the Winsock codes for a refused connection
                                // and a timed-out attempt; any other socket error is reported with
                                // its own message.
                                if (ex.ErrorCode == 10061)
                                {
                                    IPPort += "Port is unused and could not establish connection";
                                }
                                else if (ex.ErrorCode == 10060)
                                {
                                    IPPort += "Connection attempt failed";
                                }
                                else
                                {
                                    IPPort += ex.Message;
                                }
                            }
                            AppLogManager.AddLog(LogErrorTyp.Info, LogAppModul.Employee, 0, 205, "Evrolor Suite: " + IPPort + ", '" + fingerReader.Name + "'");
                            // Each tested reader adds one line of the form "address:port - result"
                            // to the summary.
                            message += IPPort + Environment.NewLine;
                        }
                    }
                    catch { }
                }

            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
                // An outer failure replaces all collected lines with that single error message.
                message = ex.Message;
            }
            finally
            {
                SetControls_FinegerManager_NotWork();
            }
            // No box is shown when no reader had a numeric, non-zero port and a parsable IP.
            if (!string.IsNullOrWhiteSpace(message))
            {
                MessageBox.Show(message);
            }
        }
    }

}
