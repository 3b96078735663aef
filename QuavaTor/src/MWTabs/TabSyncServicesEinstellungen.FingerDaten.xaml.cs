/*
 * Handles the fingerprint-reader part of the sync-service settings tab, along with some checkbox
 * and text handlers that save single settings through SaveSyncServiceSetting. For the reader
 * selected in cboSelectedFingerReader, the persons stored in SQL are loaded into listView_person
 * together with their finger data. Reader operations then send those persons to one or more
 * readers through manager on a background task. Each such task polls an isRuns_* flag every 50 ms
 * and ends only once the flag goes back to false, which none of these methods does.
 * SetControls_FinegerManager_Work locks the tool box while a task runs, and
 * SetControls_FinegerManager_NotWork unlocks it unless IsFingerEnabled is set.
 */
using EvroLor.Utils;
using EvroLor.Utils.Data.BL;
using EvroLor.Utils.SyncService;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using QuavaTor.Businnes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
		/// <summary>
		/// The button and recipient text box are enabled only while the box is checked; IsChecked
		/// is nullable, so an indeterminate (null) state counts as unchecked. The clicked checkbox
		/// is then saved as an OtherSetting, and any exception is logged rather than rethrown.
		/// </summary>
		private void chkMonitorBirgthdayMail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (chkMonitorBirgthdayMail.IsChecked == true)
                {
                    btnMailsBirthday.IsEnabled = true;
                    txtMonitorBirgthdayMail.IsEnabled = true;
                }
                else
                {
                    btnMailsBirthday.IsEnabled = false;
                    txtMonitorBirgthdayMail.IsEnabled = false;
                }
                SaveSyncServiceSetting(sender, SyncSettingsTyp.OtherSetting);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

		/// <summary>
		/// Works like the birthday handler, but for the anniversary recipients text box and its
		/// button.
		/// </summary>
		private void chkAnniversaryMail_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (chkAnniversaryMail.IsChecked == true)
				{
					btnMailsAffiliation.IsEnabled = true;
					txtAnniversaryMailRecipients.IsEnabled = true;
				}
				else
				{
					btnMailsAffiliation.IsEnabled = false;
					txtAnniversaryMailRecipients.IsEnabled = false;
				}
				SaveSyncServiceSetting(sender, SyncSettingsTyp.OtherSetting);
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// The text box itself, not the clicked button, is passed to SaveSyncServiceSetting, so the
		/// stored recipient setting becomes the empty string.
		/// </summary>
		private void btnMailsBirthday_clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                txtMonitorBirgthdayMail.Text = "";
                SaveSyncServiceSetting(txtMonitorBirgthdayMail, SyncSettingsTyp.OtherSetting);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

		private void btnMailsAffiliation_clear_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				txtAnniversaryMailRecipients.Text = "";
				SaveSyncServiceSetting(txtAnniversaryMailRecipients, SyncSettingsTyp.OtherSetting);
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		/// <summary>
		/// Each selection change of the logo position is saved at once as a FingerSetting.
		/// </summary>
		private void janain_LogoPosition_ValueChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.FingerSetting);
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

        /// <summary>
        /// rtxFocused records which rich text box had focus last: 1 for the subject, 2 for the
        /// template.
        /// </summary>
        private void rtxEmailSubject_GotFocus(object sender, RoutedEventArgs e)
        {
            rtxFocused = 1;
        }

        private void rtxEmailTemplate_GotFocus(object sender, RoutedEventArgs e)
        {
            rtxFocused = 2;
        }

        /// <summary>
        /// Unlike the mail handlers, this one saves before toggling. Unchecking only disables
        /// chkSynchronizeDeputyRequestToo and leaves its IsChecked value as it is.
        /// </summary>
        private void chkSynchronizeDeputy_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveSyncServiceSetting(sender, SyncSettingsTyp.EmployeeSyncNotificationSettings);
                if (chkSynchronizeDeputy.IsChecked == true)
                {
                    chkSynchronizeDeputyRequestToo.IsEnabled = true;
                }
                else
                {
                    chkSynchronizeDeputyRequestToo.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
        }

		private void lstvConnectedReadres_Rename_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Button btn = (Button)sender;
				// Tag must hold a boxed uint. Any other boxed type, even int, makes the cast throw
				// InvalidCastException, which the catch logs.
				uint machineId = (uint)btn.Tag;
				if (!listVConnectedReaders.Any(r => r.MachineId == machineId))
				{
					return;
				}
				FingerReader fr = listVConnectedReaders.Find(r => r.MachineId == machineId);
				WndTextHinzufugen wnd = new WndTextHinzufugen(SuiteI18N.Res("SyncServiceTabFingerRenameDevice", null), fr.Name);
				wnd.SetBtnbntSprechenUnd(SuiteI18N.Res("SyncServiceTabFingerBntbntSprechenUnd", null));
				wnd.Owner = Window.GetWindow(this);
				bool? wndResult = wnd.ShowDialog();
				// Only an explicit true dialog result counts; false or null (the window was
				// closed) skips both the rename and the enable step.
				if (wndResult.HasValue && (bool)wndResult)
				{
					// Names are compared after trimming. For example, "Gate" against the input
					// "Gate  " counts as unchanged, so no update or reload happens.
					if (fr.Name != wnd.txtText.Text.Trim())
					{
						Facade.Instance.UpdateFingerReaderName(fr, wnd.txtText.Text.Trim());
						FingerReadersLoad();
					}
					// This is checked separately from the rename, so the extra dialog button takes
					// effect even when the name is unchanged.
					if (wnd.IsBtnbntSprechenClicked)
					{
						// Once IsFingerEnabled is true, SetControls_FinegerManager_NotWork keeps
						// the tool box disabled. The flag is also persisted as
						// FingerEnableSettings with id 0 and value "True".
						IsFingerEnabled = true;
						boxConnectedReaders.ToolTip = SuiteI18N.Res("SyncServiceTabFingerErforderlichDeaktivieren", null);
						SyncSetting setting = new SyncSetting(SyncSettingsTyp.FingerEnableSettings, 0, SyncSettingsEnum.MachineState_Enable.ToString(), true.ToString());
						Facade.Instance.SaveSyncServiceSetting(setting);
					}
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

        private void btnMitarbeiterauswahlen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UserListSelect();
            }
            catch (Exception ex)
            {
                AppLogManager.Error(ex);
            }
			finally
			{
				// The finally block writes this end log entry even when UserListSelect throws.
				string msg = "Mitarbeiter von Zeiterfassung auswählen...beendet";
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, msg);
			}
		}

		private async void btnFingerDataFromSQLToDevice_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!IsReaderSelected)
				{
					return;
				}
				// The selected reader is read before the SQL load. GetUsersOfDeficeFromSQL returns
				// without loading if no reader is selected.
				SetControls_FinegerManager_Work();
				FingerReader finger = (FingerReader)this.cboSelectedFingerReader.SelectedItem;
				GetUsersOfDeficeFromSQL();
				// The persons loaded from SQL go to the reader; the FingerData branch of
				// AddOrEditUsersCompletedAsync then sends their stored fingers.
				if (listView_person.Count > 0)
				{
					// GetUsersOfDeficeFromSQL ends by calling SetControls_FinegerManager_NotWork,
					// so the controls are locked again here before the transfer starts.
					SetControls_FinegerManager_Work();
					isRuns_AddOrEditUsers = true;
					conectCount = 0;
					// The send and the 50 ms polling run on a pool thread, so the UI stays
					// responsive. The finally block unlocks the controls only after the flag has
					// been cleared.
					await Task.Run(() =>
					{
						finger.ContextId = FingerContext.FingerData;
						manager.AddOrEditUsers(finger, listView_person.ToList());
						while (isRuns_AddOrEditUsers)
							Thread.Sleep(50);
					});
				}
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

		private void lstvFingerData_IsEnabledChanged(Object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				// Any selection is dropped whenever the list's enabled state changes.
				lstvFingerData.SelectedItem = null;
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		private async void btnAddOnlineFP_Click(object sender, RoutedEventArgs e)
		{
			FingerData data = null;
			FingerReader finger = null;
			FingerPerson forGetFPUser = null;
			try
			{
				finger = (FingerReader)cboSelectedFingerReader.SelectedItem;
				MenuItem menuItem = (MenuItem)sender;
                // The context menu's DataContext is the FingerData row it was opened on; its
                // UserId has to match an employee in listView_person.
                data = (FingerData)menuItem.DataContext;
				// These early returns happen before anything is locked, but the finally block
				// still calls SetControls_FinegerManager_NotWork.
				if (listView_person == null || listView_person.Count == 0)
				{
					return;
				}
				if (!listView_person.Any(p => p.mitarbeiter.ID == data.UserId))
				{
					return;
				}
				SetControls_FinegerManager_Work();
				SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerGettingFingerFromDeviceProgressMsg", null), finger.Name));
				forGetFPUser = listView_person.First(p => p.mitarbeiter.ID == data.UserId);
				isRuns_AddOnlineFP = true;
				await Task.Run(() =>
				{
					// The failure marker is reset before each request, so only a failure from this
					// request is left on the row.
					data.isOnlineGetFailure = false;
					manager.GetOnlineFP(finger, data, forGetFPUser);
					while (isRuns_AddOnlineFP)
						Thread.Sleep(50);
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

		private async void btndeleteFP_Click(object sender, RoutedEventArgs e)
		{
			FingerData data = null;
			FingerReader finger = null;
			FingerPerson forGetFPUser = null;
			try
			{
				finger = (FingerReader)cboSelectedFingerReader.SelectedItem;
				MenuItem menuItem = (MenuItem)sender;
                data = (FingerData)menuItem.DataContext;
				if (listView_person == null || listView_person.Count == 0)
				{
					return;
				}
				if (!listView_person.Any(p => p.mitarbeiter.ID == data.UserId))
				{
					return;
				}
				if (listView_person == null || listView_person.Count == 0)
				{
					return;
				}
				if (!listView_person.Any(p => p.mitarbeiter.ID == data.UserId))
				{
					return;
				}
				SetControls_FinegerManager_Work();
				forGetFPUser = listView_person.First(p => p.mitarbeiter.ID == data.UserId);
				// Deletion is done by sending the finger entry with a null Value under the
				// DeleteUserFPData context.
				data.Value = null;
				isRuns_SaveFPToDevice = true;
				conectCount = 0;
				Mitarbeiter mit = Facade.Instance.GetMitarbeiter(data.UserId);
				// The progress text needs the employee's full name, so GetMitarbeiter must return
				// an employee for data.UserId; if it returns null, the resulting exception is
				// logged and no deletion is sent.
				SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerDeleteFingerDataProgressMsg", null), mit.FullName, data.Position));
				await Task.Run(() =>
				{
					finger.ContextId = FingerContext.DeleteUserFPData;
					manager.SaveFPToDevice(finger, data, forGetFPUser);
					while (isRuns_SaveFPToDevice)
						Thread.Sleep(50);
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

		private async void btnRestoredeviceFromSQL_Click(object sender, RoutedEventArgs e)
		{
			FingerReader finger = null;
			string msg;
			try
			{
				if (!IsReaderSelected)
				{
					return;
				}
				// Nothing is reloaded from SQL here; the persons sent are whatever listView_person
				// holds, as loaded when the reader was selected.
				SetControls_FinegerManager_Work();
				finger = (FingerReader)this.cboSelectedFingerReader.SelectedItem;
				msg = string.Format("Gerät '{0}'({1}) aus SQL wiederherstellen...gestartet", finger.Name, finger.MachineId);
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, msg);
				FingerManagaer_init();
				SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionOfEmployeesProgressMsg", null), finger.Name));
				if (listView_person.Count > 0)
				{
					isRuns_AddOrEditUsers = true;
					await Task.Run(() =>
					{
						// Unlike the other transfer handlers, conectCount is reset inside the
						// background task rather than before it.
						conectCount = 0;
						finger.ContextId = FingerContext.AddEmployeeToDevice;
						manager.AddOrEditUsers(finger, listView_person.ToList());
						while (isRuns_AddOrEditUsers)
							Thread.Sleep(50);
					});
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
			finally
			{
				// finger is still null when the method returned because no reader was selected, so
				// a generic end message is logged in that case.
				if (finger != null)
				{
					msg = string.Format("Gerät '{0}'({1}) aus SQL wiederherstellen...beendet", finger.Name, finger.MachineId);
				}
				else
				{
					msg = "Gerät aus SQL wiederherstellen...beendet";
				}	
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, msg);
				SetControls_FinegerManager_NotWork();
			}
		}

		/// <summary>
		/// Appends every person of the selected device that is not yet listed, with the employee
		/// record and finger data read from SQL. It then removes listed persons the device no
		/// longer has, and finally unlocks the controls.
		/// </summary>
		private void GetUsersOfDeficeFromSQL()
		{
			if (!IsReaderSelected)
			{
				return;
			}
			FingerManagaer_init();
			FingerReader finger = (FingerReader)this.cboSelectedFingerReader.SelectedItem;
			List<FingerPerson>  userList = Facade.Instance.GetFingerPersonOfDevice((int)finger.MachineId);
			foreach(FingerPerson user in  userList)
			{
				if(!listView_person.Any(p => p.EmployeeId == user.EmployeeId))
				{
					// EmployeeId needs at least 8 bytes, because ToInt64 reads bytes 0 to 7 in
					// machine byte order; a shorter array throws ArgumentException.
					user.mitarbeiter = Facade.Instance.GetMitarbeiter((ulong)BitConverter.ToInt64(user.EmployeeId, 0));
					byte[] fingerVal = null;
					// Every finger position of FingerDatas (0 to 9, as saved) is read. An index that
					// returns null is still passed to SetFingerData, and the remaining indexes are still
					// queried.
					int FinerIndex = 0;
					// A do-while runs its body before testing, so index 0 is requested and passed
					// to SetFingerData even when FingerDatas.Count is 0.
					do
					{
						fingerVal = Facade.Instance.GetOneFingerDataOfUser(user.mitarbeiter.ID, FinerIndex);
						user.SetFingerData(fingerVal, FinerIndex);
						FinerIndex++;
					}
					while (FinerIndex < user.FingerDatas.Count);
					listView_person.Add(user);
				}

			}
			bool ItemsUpadate = false;
			// Removing an item while the foreach is still enumerating would invalidate the
			// enumerator, so the scan breaks after each removal and starts over until a full pass
			// removes nothing. For example, with two stale entries it takes three passes.
			while (!ItemsUpadate)
			{
				ItemsUpadate = true;
				foreach (FingerPerson user in listView_person)
				{
					if (!userList.Any(p => p.EmployeeId == user.EmployeeId))
					{
						listView_person.Remove(user);
						ItemsUpadate = false;
						break;
					}
				}
			}
			// Because of this call the controls are unlocked on return, so callers that keep
			// working must lock them again.
			SetControls_FinegerManager_NotWork();
		}

		private void SetSpiningControl(bool isRunning, string text = "")
		{
			// Dispatcher.Invoke runs the update synchronously on the UI thread, so background
			// tasks can call this too. The spinner is only started if it is not running yet, while
			// the text is replaced on every call.
			Application.Current.Dispatcher.Invoke((Action)delegate
			{
				if (isRunning)
				{
					if (!spiningControl.IsRunning())
					{
						spiningControl.StartSpinning(22);
					}
					txtSpiningControl.Text = text;
				}
				else
				{
					spiningControl.StopSpinning();
					txtSpiningControl.Text = "";
				}
			});
		}

		/// <summary>
		/// Only boxFingerDataTool is disabled; boxConnectedReaders just gets the "communication
		/// running" tooltip.
		/// </summary>
		private void SetControls_FinegerManager_Work()
		{
			Application.Current.Dispatcher.Invoke((Action)delegate
			{
				boxConnectedReaders.ToolTip = string.Format(SuiteI18N.Res("SyncServiceTabFingerCommunicationRunningMsg", null), Environment.NewLine);
				boxFingerDataTool.IsEnabled = false;
				boxFingerDataTool.ToolTip = string.Format(SuiteI18N.Res("SyncServiceTabFingerCommunicationRunningMsg", null), Environment.NewLine);	
			});
		}

		public void SetControls_FinegerManager_NotWork()
		{
			// With IsFingerEnabled set, the locked state is kept and only the spinner stops.
			if (IsFingerEnabled)
			{
				SetControls_FinegerManager_Work();
				SetSpiningControl(false);
			}
			else
			{
				// The nested SetSpiningControl call happens on the UI thread, and
				// Dispatcher.Invoke from the dispatcher's own thread runs the delegate directly,
				// so it does not block.
				Application.Current.Dispatcher.Invoke((Action)delegate
				{
					boxConnectedReaders.ToolTip = null;
					boxFingerDataTool.IsEnabled = true;
					boxFingerDataTool.ToolTip = null;
					SetSpiningControl(false);			
				});
			}
		}

		/// <summary>
		/// Unlike the other SetControls helpers, this one does not go through the Dispatcher, so it
		/// has to be called on the UI thread.
		/// </summary>
		void SetControls_ProgressStatus(string status)
		{
			boxConnectedReaders.ToolTip = status + Environment.NewLine + string.Format(SuiteI18N.Res("SyncServiceTabFingerCommunicationRunningMsg", null), Environment.NewLine);
			boxFingerDataTool.ToolTip = status + Environment.NewLine + string.Format(SuiteI18N.Res("SyncServiceTabFingerCommunicationRunningMsg", null), Environment.NewLine);
		}

		private void cboSelectedFingerReader_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				// The list is emptied first, so no persons from the previous reader remain when
				// the new reader's SQL data is loaded.
				listView_person.Clear();
				cboSelectedFingerReaderSelectionChanged();
				if (IsReaderSelected)
				{
					btnMitarbeiterauswahlen.IsEnabled = true;
					btnRestoredeviceFromSQL.IsEnabled = true;
					btnAllDataToAllDevice.IsEnabled = true;
					// Copying to a target also needs a target reader whose ClientId is not 0.
					// cboTargetDevice_SelectionChanged checks the same condition, so the result
					// does not depend on which combo box is changed first.
					if(cboTargetDevice.SelectedItem!= null && ((FingerReader)cboTargetDevice.SelectedItem).ClientId!=0)
                    {
						btnAllDataTotargetDevice.IsEnabled = true;
					}
					else
                    {
						btnAllDataTotargetDevice.IsEnabled = false;
					} 
					GetUsersOfDeficeFromSQL();
				}
				else
				{
					btnMitarbeiterauswahlen.IsEnabled = false;
					btnRestoredeviceFromSQL.IsEnabled = false;
					btnAllDataTotargetDevice.IsEnabled = false;
					btnAllDataToAllDevice.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		private void cboTargetDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (cboTargetDevice.SelectedItem != null && ((FingerReader)cboTargetDevice.SelectedItem).ClientId != 0)
				{
					if (IsReaderSelected)
					{
						btnAllDataTotargetDevice.IsEnabled = true;
					}
					else
					{
						btnAllDataTotargetDevice.IsEnabled = false;
					}
				}
				else
				{
					btnAllDataTotargetDevice.IsEnabled = false;
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
			}
		}

		private async void btnAllDataTotargetDevice_Click(object sender, RoutedEventArgs e)
		{
			FingerReader targetDevice = null;
			List<FingerPerson> selectedUsers;
			string str;
			try
			{
				if (!IsReaderSelected)
				{
					return;
				}
				// Both selections are checked again at click time, because the combo boxes may
				// have changed after the button was enabled.
				if (cboTargetDevice.SelectedItem == null || ((FingerReader)cboTargetDevice.SelectedItem).ClientId == 0)
				{
					return;
				}
				str = "Alle Daten ausgewählter Benutzer auf das Zielgerät kopieren...gestartet";
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				SetControls_FinegerManager_Work();
				FingerManagaer_init();
				// The source reader is only used for logging. What gets written to the target are
				// the checked entries of listView_person, which were loaded from SQL for the
				// source reader.
				FingerReader finger = (FingerReader)this.cboSelectedFingerReader.SelectedItem;
				targetDevice = (FingerReader)this.cboTargetDevice.SelectedItem;
				str = string.Format("Quelle Gerät:'{0}'({1}); Zielgerät:'{2}'({3})", finger.Name, finger.MachineId, targetDevice.Name, targetDevice.MachineId);
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				if (!listView_person.Any(s => s.IsChecked == true))
				{
					str = "Es wurden keine Mitarbeiter ausgewählt.";
					AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
					// This return comes after the controls were locked; the finally block unlocks
					// them again.
					MessageBox.Show("Es wurden keine Mitarbeiter ausgewählt.", SuiteI18N.Res("UMTitleSuite", null), MessageBoxButton.OK, MessageBoxImage.Information);
					return;
				}
				selectedUsers = listView_person.Where(s => s.IsChecked == true).ToList();
				if (selectedUsers.Count > 0)
				{
					isRuns_AddOrEditUsers = true;
					SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionOfEmployeesProgressMsg", null), targetDevice.Name));
					await Task.Run(() =>
					{
						conectCount = 0;
						targetDevice.ContextId = FingerContext.CopyFingerDataToTargetDevice;
						manager.AddOrEditUsers(targetDevice, selectedUsers.ToList());
						while (isRuns_AddOrEditUsers)
							Thread.Sleep(50);
					});
				}
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
				// The controls are unlocked here before the modal message box is shown, and the
				// finally block unlocks them again after it.
				SetControls_FinegerManager_NotWork();
				MessageBox.Show(ex.Message, SuiteI18N.Res("UMTitleSuite", null), MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				str = "Alle Daten ausgewählter Benutzer auf das Zielgerät kopieren...beendet";
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				SetControls_FinegerManager_NotWork();
			}
		}

		private async void btnAllDataToAllDevice_Click(object sender, RoutedEventArgs e)
		{
			string str;
			try
			{
				if (!IsReaderSelected)
				{
					return;
				}
				str = "Alle Daten aller Benutzer auf alle anderen Geräte kopieren...gestartet";
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				SetControls_FinegerManager_Work();
				FingerManagaer_init();
				FingerReader finger = (FingerReader)this.cboSelectedFingerReader.SelectedItem;
				str = string.Format("Quelle Gerät:'{0}'({1})", finger.Name, finger.MachineId);
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				// Devices are processed one at a time, and each await finishes before the next
				// starts, so the shared isRuns_AddOrEditUsers flag only ever tracks one device.
				// Entries with MachineId 0 and the source reader itself are skipped.
				foreach (FingerReader device in listCboSelectedFingerReader)
				{
					if (device.MachineId != 0 && device.MachineId != finger.MachineId && listView_person.Count > 0)
					{
						isRuns_AddOrEditUsers = true;
						SetSpiningControl(true, string.Format(SuiteI18N.Res("SyncServiceTabFingerAdditionOfEmployeesProgressMsg", null), device.Name));
						await Task.Run(() =>
						{
							conectCount = 0;
							device.ContextId = FingerContext.CopyFingerDataToAllDevice;
							manager.AddOrEditUsers(device, listView_person.ToList());
							while (isRuns_AddOrEditUsers)
								Thread.Sleep(50);
						});
					}
				}
				// This message is shown even when no device matched. An exception thrown for one
				// device skips the remaining devices and goes to the catch block.
				MessageBox.Show("Successful", SuiteI18N.Res("UMTitleSuite", null), MessageBoxButton.OK, MessageBoxImage.Information);
			}
			catch (Exception ex)
			{
				AppLogManager.Error(ex);
				MessageBox.Show(ex.Message, SuiteI18N.Res("UMTitleSuite", null), MessageBoxButton.OK, MessageBoxImage.Error);
			}
			finally
			{
				str = "Alle Daten aller Benutzer auf alle anderen Geräte kopieren...beendet";
				AppLogManager.AddLog(LogErrorTyp.Information, LogAppModul.Main, 0, 205, str);
				SetControls_FinegerManager_NotWork();
			}
		}

		private void lstvFingerData_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Any selection is cleared at once, so rows never stay selected; clearing an already
			// empty selection raises no further change.
			lstvFingerData.SelectedItem = null;
		}

		/// <summary>
		/// Reads the first five bytes as a big-endian number by copying them in reverse into an
		/// 8-byte buffer whose high bytes stay zero. For example, {0,0,0,1,2} becomes
		/// {2,1,0,0,0,0,0,0}, which ToInt64 reads on a little-endian machine as 0x0102, giving
		/// "258". At least five bytes are required.
		/// </summary>
		private string Employee_array_to_srring(byte[] EmployeeId)
		{
			byte[] byteWork = new byte[8];
			for (int l = 0; l < 5; l++)
			{
				byteWork[4 - l] = EmployeeId[l];
			}
			return BitConverter.ToInt64(byteWork, 0).ToString();
		}
	}
}
