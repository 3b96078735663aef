/*
 * Translates a list of key/value pairs read from the registry into sync-service settings and
 * persists them through Facade.Instance.SaveSyncServiceSetting. A first pass over the list
 * switches on each item's key and fills in the item's setting name, setting group and converted
 * value (valueNew), encrypting passwords, turning clock times into fractional hours and mapping
 * names to numeric codes. A few keys are saved on the spot instead, or write extra state flags,
 * and are then marked NA so the second pass skips them. The second pass saves every item that
 * ended up fully mapped, and two EWS flags are written last in all cases.
 */
using QuavaTor.Businnes;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Utils = EvroLor.Utils;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaction logic for TabSyncServicesEinstellungen.xaml
    /// </summary>
    public partial class TabSyncServicesEinstellungen : UserControl, INotifyPropertyChanged
    {
        #region saveSyncRegDataToNewServiceSetting

        /// <summary>
        /// Messes registry data into new Services setting
        /// </summary>
        private void SaveSyncRegDataToNewSyncService(ref List<SyncRegItem> regData)
        {
            // First pass: only mutates the items and saves the few keys handled immediately.
            // SyncRegItem must be a reference type, since the foreach variable's fields are
            // assigned, so the caller's list sees every change; the ref on the parameter is not
            // needed for that because the list itself is never replaced.
            foreach (var item in regData)
            {
                // Items with a null value are skipped here and filtered again in the second pass,
                // so a missing registry value never overwrites a stored setting.
                if (item.value != null)
                {
                    // Keys are matched exactly and case-sensitively. A key with no matching case
                    // leaves the item's setting, settingTyp and valueNew as they were, so whether
                    // it is saved later depends only on those prior values.
                    switch (item.key)
                    {
                        // The connection string does not become a SyncSetting. It goes straight to
                        // SaveSqlConnection, and the item's fields stay untouched.
                        case "serviceConnectionstring":
                            SaveSqlConnection(item.value);
                            break;
                        // The log cleanup day count is copied as text under the Options group; no
                        // numeric check is made here.
                        case "myNumDeleteLogDays":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SyncCleanDays;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Options;
                            item.valueNew = item.value;
                            break;
                        // The seven weekday keys all land in the IP group, each under its own day
                        // setting, with the registry text copied unchanged.
                        case "myMonday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Montag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myTuesday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Dienstag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myWednesday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Mittwoch;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myThursday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Donnerstag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myFriday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Freitag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "mySaturday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Samstag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "mySunday":
                            item.setting = Utils.SyncService.SyncSettingsEnum.Sonntag;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        // The four TF time bounds are copied as raw strings, unlike the morning,
                        // afternoon and all-day times further down, which are parsed and converted
                        // to hours.
                        case "myTF1From":
                            item.setting = Utils.SyncService.SyncSettingsEnum.TFTime_1_from;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myTF2From":
                            item.setting = Utils.SyncService.SyncSettingsEnum.TFTime_2_from;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myTF1To":
                            item.setting = Utils.SyncService.SyncSettingsEnum.TFTime_1_to;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;
                        case "myTF2To":
                            item.setting = Utils.SyncService.SyncSettingsEnum.TFTime_2_to;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.IP;
                            item.valueNew = item.value;
                            break;

                        // The logo is stored directly by SaveLogoToSQL rather than as a setting.
                        case "logoPath":
                            try
                            {
                                // A failure here is logged as an Info line plus the exception and
                                // then swallowed, so the remaining items are still mapped and
                                // saved.
                                SaveLogoToSQL(item.value);
                            }
                            catch (Exception ex)
                            {
                                Utils.Data.BL.AppLogManager.Info("SyncService.Setup: Logo nicht gespeichert!", Utils.LogAppModul.Administration);
                                Utils.Data.BL.AppLogManager.Error(ex, Utils.LogAppModul.Administration);
                            }
                            break;

                        // These two flags select the mail login type: one goes to the SMTP group,
                        // the other to the EWS group.
                        case "isSMTPChecked365":
                            item.setting = Utils.SyncService.SyncSettingsEnum.isSMTP;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "isChecked365":
                            item.setting = Utils.SyncService.SyncSettingsEnum.O365isCheckedEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The user ID is never saved itself. Its presence only marks both the SMTP
                        // and EWS states as saved, so that a change of login type is picked up on
                        // both sides.
                        case "m365userID":
                            {
                                //in case of Login Type change
                                var setting = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.SMTP, 0, Utils.SyncService.SyncSettingsEnum.isSMTPStateSaved.ToString(), true.ToString());
                                // Saved immediately, during the first pass, so these flags are
                                // written before any of the mapped items of the second pass.
                                Facade.Instance.SaveSyncServiceSetting(setting);
                                setting = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.EWS, 0, Utils.SyncService.SyncSettingsEnum.isEWSStateSaved.ToString(), true.ToString());
                                Facade.Instance.SaveSyncServiceSetting(setting);

                                // Setting both fields to NA makes the second-pass filter skip this
                                // item, because there is nothing left to store for it.
                                item.setting = Utils.SyncService.SyncSettingsEnum.NA;
                                item.settingTyp = Utils.SyncService.SyncSettingsTyp.NA;
                                break;
                            }
                        // The password is encrypted once and then stored under two settings:
                        // DefaultSenderMail in the SMTP group and LocalSchedulerUserOptions365PWD
                        // in the EWS group.
                        case "m365Pass":
                            item.setting = Utils.SyncService.SyncSettingsEnum.DefaultSenderMail;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            // cryptor.Encrypt runs on the non-null registry value; only the
                            // encrypted text is ever placed in valueNew.
                            item.valueNew = cryptor.Encrypt(item.value);

                            {
                                //in case of Login Type change
                                var setting = new Utils.SyncService.SyncSetting(item.settingTyp, 0, item.setting.ToString(), item.valueNew);
                                // First save, using the SMTP mapping assigned just above.
                                Facade.Instance.SaveSyncServiceSetting(setting);

                                // The same item is re-pointed to the EWS mapping so the same
                                // encrypted value can be saved a second time.
                                item.setting = Utils.SyncService.SyncSettingsEnum.LocalSchedulerUserOptions365PWD;
                                item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;

                                setting = new Utils.SyncService.SyncSetting(item.settingTyp, 0, item.setting.ToString(), item.valueNew);
                                // Both saves have happened by now. The item is then reset to NA so
                                // the second pass does not write the EWS copy a third time.
                                Facade.Instance.SaveSyncServiceSetting(setting);

                                item.setting = Utils.SyncService.SyncSettingsEnum.NA;
                                item.settingTyp = Utils.SyncService.SyncSettingsTyp.NA;

                                break;
                            }
                        // The credential user name maps to DefaultSenderName and is saved later in
                        // the second pass; the SMTP state flag is written now.
                        case "myCredentialsUserName":
                            item.setting = Utils.SyncService.SyncSettingsEnum.DefaultSenderName;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            {
                                //in case of Login Type change
                                var setting = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.SMTP, 0, Utils.SyncService.SyncSettingsEnum.isSMTPStateSaved.ToString(), true.ToString());
                                // Marks the SMTP state as saved whenever a user name is present,
                                // so a changed login is treated as a new SMTP state.
                                Facade.Instance.SaveSyncServiceSetting(setting);
                            }
                            break;
                        // The SMTP password is encrypted before storage. Unlike the user name, it
                        // writes no state flag.
                        case "myCredentialsPassword":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvPassword;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = cryptor.Encrypt(item.value);

                            break;
                        // A server name also writes the SMTP state flag, so a changed server
                        // counts as a new SMTP state.
                        case "mySMTPsrvName":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvName;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;

                            {
                                //in case of Server change
                                var setting = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.SMTP, 0, Utils.SyncService.SyncSettingsEnum.isSMTPStateSaved.ToString(), true.ToString());
                                Facade.Instance.SaveSyncServiceSetting(setting);
                            }

                            break;
                        // Ports, the auth mode and the SSL switch are stored as the registry text,
                        // without parsing or range checks.
                        case "mySMTPsrvPortSSL":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvPortSSL;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPsrvPort":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvPort;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPsrvAuth":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvAuth;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        // The default sender address and name for messages are plain copies in the
                        // SMTP group.
                        case "msgDefaultSenderMail":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPsMsgDefaultSenderMail;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "msgDefaultSenderName":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPsMsgDefaultSenderName;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPTrustedDomain":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvTrustAllCertificates;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        // The body colour goes to the SMTPMsgColorSubHead setting as text.
                        case "bodyColor":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPMsgColorSubHead;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPSynchronizeEmails":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvSynchronizeEmails;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPsrvEnableSSL":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPSrvEnableSSL;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "msgSendAs":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPMsgSendAs;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "msgSenderAsCC":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPMsgSenderAsCC;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        // The web access flag and the link text are stored separately; nothing
                        // here checks that the link exists when the flag is set.
                        case "mySMTPLinkToWebAccess":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPMsgIsLinkToWebAccess;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        case "mySMTPStringToWebAccess":
                            item.setting = Utils.SyncService.SyncSettingsEnum.SMTPMsgWebAccessLinkSTring;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.SMTP;
                            item.valueNew = item.value;
                            break;
                        // Monitoring group: the master switch and the birthday options are
                        // one-to-one copies of the registry values.
                        case "MonitoringEnabled":
                            item.setting = Utils.SyncService.SyncSettingsEnum.MonitoringEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "BirthdayEnabled":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        // BirthdayAL is stored as the birthday absence type, with the value copied
                        // unchanged.
                        case "BirthdayAL":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayAbsenceType;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "BirthdayMail":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayMailEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "BirthdayMailRecipients":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayMailRecipients;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        // The number of days before a birthday for the mail is stored as text; it
                        // is not parsed here.
                        case "BirthdayDaysBefore":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayMailDayBefore;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;

                        // Anniversary options follow the same pattern. Each five-year step from 5
                        // to 50 has its own setting, so every step can be switched on or off
                        // independently.
                        case "AnniversaryEnabled":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary5Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears5;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary10Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears10;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary15Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears15;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary20Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears20;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary25Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears25;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary30Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears30;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary35Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears35;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary40Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears40;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary45Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears45;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "Anniversary50Years":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryYears50;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        // AnniversaryAL is stored as the anniversary absence type, mirroring
                        // BirthdayAL.
                        case "AnniversaryAL":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryAbsenceType;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "AnniversaryMail":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryMailEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "AnniversaryMailRecipients":
                            item.setting = Utils.SyncService.SyncSettingsEnum.BirthdayMailRecipients;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        case "AnniversaryDaysBefore":
                            item.setting = Utils.SyncService.SyncSettingsEnum.AnniversaryMailDayBefore;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.Monitoring;
                            item.valueNew = item.value;
                            break;
                        // EWS group: connection details and sync options. Most are copied
                        // unchanged; the version, OOF mode and time fields are converted below.
                        case "ewsServer":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSServer;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The version is stored as the numeric value of the Exchange Web Services
                        // ExchangeVersion enum, not as its name.
                        case "ewsServerVersion":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSServerVersion;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;

                            // This local, like t1 further down, is scoped to the whole switch
                            // block rather than to this case.
                            bool found = false;
                            // Walks every member of ExchangeVersion. OfType gives a typed sequence
                            // so each value can be compared by name.
                            foreach (Microsoft.Exchange.WebServices.Data.ExchangeVersion eValue in Enum.GetValues(typeof(Microsoft.Exchange.WebServices.Data.ExchangeVersion)).OfType<Microsoft.Exchange.WebServices.Data.ExchangeVersion>())
                            {
                                // The comparison is exact and case-sensitive, so the registry text
                                // must spell an enum member exactly; for example "Exchange2013"
                                // matches that member and stores its integer as text.
                                if (eValue.ToString() == item.value)
                                {
                                    item.valueNew = ((int)eValue).ToString();
                                    found = true;
                                    break;
                                }
                            }

                            // On a match, leave the switch section so the fallback below is not
                            // applied.
                            if (found)
                                break;

                            // Any unknown or misspelled version name falls back to the integer of
                            // Exchange2010_SP2.
                            item.valueNew = $"{(int)Microsoft.Exchange.WebServices.Data.ExchangeVersion.Exchange2010_SP2}";
                            break;

                        case "ewsSyncPublicFolders":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncPublicFolders;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The EWS user name is saved in the second pass. The EWS state flag is
                        // written now so that a changed user name is recognised.
                        case "ewsUserName":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSUserName;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            {
                                //in case of username change
                                var setting = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.EWS, 0, Utils.SyncService.SyncSettingsEnum.isEWSStateSaved.ToString(), true.ToString());
                                Facade.Instance.SaveSyncServiceSetting(setting);
                            }
                            break;
                        // The EWS password is encrypted with cryptor before storage, as the SMTP
                        // and Microsoft 365 passwords are.
                        case "ewsPassWord":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSPassWord;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = cryptor.Encrypt(item.value);

                            break;
                        case "ewsDomain":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSDomain;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsPrimaryDC":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSPrimaryDC;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The out-of-office switches and message texts are copied as they are; the
                        // message texts may contain any characters and are not checked here.
                        case "oofEnabled":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSOOFEnabled;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "oofAutoDeactivation":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSOOFAutoDeactivation;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "oofInternalMessage":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSOOFInternalMessage;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "oofExternalMessage":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSOOFExternalMessage;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The external OOF mode is stored as a code: MAILBOX_STANDARD to "0",
                        // KNOWN_CONTACTS to "1", ALWAYS to "2", DEACTIVATE to "3".
                        case "oofExternalMode":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSOOFExtMode;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            switch (item.value)
                            {
                                case "MAILBOX_STANDARD":
                                    item.valueNew = "0";
                                    break;
                                case "KNOWN_CONTACTS":
                                    item.valueNew = "1";
                                    break;
                                case "ALWAYS":
                                    item.valueNew = "2";
                                    break;
                                case "DEACTIVATE":
                                    item.valueNew = "3";
                                    break;
                                // Any other text, including a differently cased name, is stored as
                                // "0", the same code as MAILBOX_STANDARD.
                                default:
                                    item.valueNew = "0";
                                    break;
                            }
                            break;
                        // The morning and afternoon bounds are converted from clock text into
                        // fractional hours of the day.
                        case "morningFrom":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSMorningFrom;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            // t1 is declared in this section but is in scope for the whole switch.
                            // Every later time case reuses it and assigns it before use, so
                            // deleting or moving this declaration stops the later cases from
                            // compiling.
                            DateTime t1;

                            try
                            {
                                // DateTime.Parse follows the current culture. A time-only string
                                // such as "08:30" gets today's date, which does not matter because
                                // only the time part is used.
                                t1 = DateTime.Parse(item.value);
                            }
                            catch
                            {
                                // Unparseable text falls back to 08:00. The date part of the
                                // fallback is ignored as well.
                                t1 = new DateTime(1900, 1, 1, 8, 0, 0);
                            }

                            // Rebuilds a pure time of day from hour, minute and second, dropping
                            // the date and any fractions of a second.
                            TimeSpan serverDefaultTS1 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                            // TotalHours turns the time into a decimal; for example 08:30 becomes
                            // 8.5 and 13:45 becomes 13.75. double.ToString uses the current
                            // culture, so the decimal separator can be a comma.
                            item.valueNew = serverDefaultTS1.TotalHours.ToString();
                            break;
                        case "morningTo":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSMorningTo;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            try
                            {
                                t1 = DateTime.Parse(item.value);
                            }
                            catch
                            {
                                // The morning end falls back to 12:00, stored as 12.
                                t1 = new DateTime(1900, 1, 1, 12, 0, 0);
                            }
                            TimeSpan serverDefaultTS2 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                            item.valueNew = serverDefaultTS2.TotalHours.ToString();
                            break;
                        case "afternoonFrom":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSAfternoonFrom;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            try
                            {
                                t1 = DateTime.Parse(item.value);
                            }
                            catch
                            {
                                // The afternoon start falls back to 13:00, stored as 13.
                                t1 = new DateTime(1900, 1, 1, 13, 0, 0);
                            }
                            TimeSpan serverDefaultTS3 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                            item.valueNew = serverDefaultTS3.TotalHours.ToString();
                            break;
                        case "afternoonTo":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSAfternoonTo;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            try
                            {
                                t1 = DateTime.Parse(item.value);
                            }
                            catch
                            {
                                // The afternoon end falls back to 17:00, stored as 17.
                                t1 = new DateTime(1900, 1, 1, 17, 0, 0);
                            }
                            TimeSpan serverDefaultTS4 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                            item.valueNew = serverDefaultTS4.TotalHours.ToString();

                            break;
                        // The hide and sync switches below are stored as the registry text, with
                        // no conversion.
                        case "ewsHideSickness":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSHideSickness;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsHideAllEntries":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSHidePresences;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSyncDeputy":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncDeputyies;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSyncPersonal":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncPesonal;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSyncTeamLeader":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncTeamLeaders;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // Three radio-style keys share the single setting
                        // EWSSyncTeamLeadersSetting: first team leader gives "0", own unit gives
                        // "1", all team leaders gives "2".
                        case "ewsSyncFirstTeamLeader":
                            try
                            {
                                // bool.Parse accepts "True" or "False" in any casing. When the
                                // value is false, the item's mapping is left untouched.
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "0";
                                }
                            }
                            catch
                            {

                            }

                            // Text that is not a boolean throws, and the empty catch ignores it,
                            // so the item keeps whatever mapping it already had.
                            break;
                        // The own-unit variant stores "1" under the same shared setting. If
                        // several of these keys are true, each is saved in list order.
                        case "ewsSyncTeamLeaderOwnUnit":
                            try
                            {
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "1";
                                }
                            }
                            catch
                            {

                            }

                            break;
                        // The all-team-leaders variant stores "2" under the shared setting.
                        case "ewsSyncAllTeamLeader":
                            try
                            {
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "2";
                                }

                            }
                            catch
                            {

                            }
                            break;
                        // The reminder switch and its minutes are stored as text; the minutes are
                        // not checked for being a number.
                        case "ewsReminder":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSChortCareReminder;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsReminderMinutes":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSChortCareReminderMinutes;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsImpersonationPrivateFolder":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSImpersonationOnPrivateFolders;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSynchronizePlannedEntries":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSynchronizePlannedAbsences;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The birthday sync switches for the tool, private and public targets each
                        // map to their own setting.
                        case "ewsBirthdayTool":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSynchronizeBirthday;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSynchronizeBirthdaysPrivate":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSynchronizeBirthdayPrivate;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSynchronizeBirthdaysPublic":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSynchronizeBirthdayPublic;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsSynchronizeBirthdays":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSSynchronizeBirthdays;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The same three-way scheme as the team leader keys, here for
                        // EWSSyncBirthTeamLeadersSetting: "0", "1" or "2", set only by the key
                        // whose value parses as true.
                        case "ewsSyncBirthFirtLeader":
                            try
                            {
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncBirthTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "0";
                                }
                            }
                            catch
                            {

                            }
                            break;
                        // The own-org-unit leader key stores "1". Non-boolean text is ignored by
                        // the empty catch.
                        case "ewsSyncBirthOwnOrgUnitLeader":
                            try
                            {
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncBirthTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "1";
                                }
                            }
                            catch
                            {

                            }
                            break;
                        // The all-leaders key stores "2" under the shared birthday leader setting.
                        case "ewsSyncBirthAllLeader":
                            try
                            {
                                if (bool.Parse(item.value))
                                {
                                    item.setting = Utils.SyncService.SyncSettingsEnum.EWSSyncBirthTeamLeadersSetting;
                                    item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                    item.valueNew = "2";
                                }

                            }
                            catch
                            {

                            }
                            break;
                        case "ewsBirthdayReminder":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSBirthdayReminder;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsBirthdayReminderMinutes":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSBirthdayReminderMinutes;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The proxy server, user, password and on/off switch are copied unchanged
                        // into the EWS group.
                        case "ewsProxyServer":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSProxyServer;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsProxyUser":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSProxyUser;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsProxyPWD":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSProxyPWD;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsProxy":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSProxy;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        // The all-day event switch is stored as text; the start and end times
                        // below are converted to hours the same way as the morning and afternoon
                        // bounds.
                        case "ewsAllDayEvent":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSAllDayEvent;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            item.valueNew = item.value;
                            break;
                        case "ewsAllDayEventFrom":
                            {
                                // This case body sits in braces only to scope serverDefaultTS5; t1
                                // is still the variable declared in the morningFrom section.
                                item.setting = Utils.SyncService.SyncSettingsEnum.EWSAllDayEventFrom;
                                item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                                
                                try
                                {
                                    t1 = DateTime.Parse(item.value);
                                }
                                catch
                                {
                                    // The all-day event start falls back to 08:00, stored as 8.
                                    t1 = new DateTime(1900, 1, 1, 8, 0, 0);
                                }

                                var serverDefaultTS5 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                                item.valueNew = serverDefaultTS5.TotalHours.ToString();
                                break;
                            }
                        case "ewsAllDayEventTo":
                            item.setting = Utils.SyncService.SyncSettingsEnum.EWSAllDayEventTo;
                            item.settingTyp = Utils.SyncService.SyncSettingsTyp.EWS;
                            
                            try
                            {
                                t1 = DateTime.Parse(item.value);
                            }
                            catch
                            {
                                // The all-day event end falls back to 17:00, stored as 17.
                                t1 = new DateTime(1900, 1, 1, 17, 0, 0);
                            }

                            var serverDefaultTS6 = new TimeSpan(t1.Hour, t1.Minute, t1.Second);
                            item.valueNew = serverDefaultTS6.TotalHours.ToString();
                            break;
                    }
                }
            }


            // Second pass: writes every item the first pass mapped completely.
            foreach (var item in regData)
            {
                // An item is saved only when both values are non-null and neither the setting nor
                // its group is NA. This drops unmatched keys, the entries already written directly
                // and the team leader keys whose value was false.
                if (item.value != null && item.valueNew != null && item.setting != Utils.SyncService.SyncSettingsEnum.NA && item.settingTyp != Utils.SyncService.SyncSettingsTyp.NA)
                {
                    // The setting name is the enum member's name. Every SyncSetting built in this
                    // method passes 0 as the second constructor argument.
                    var setting = new Utils.SyncService.SyncSetting(item.settingTyp, 0, item.setting.ToString(), item.valueNew);
                    // One save per item, in list order, so if two items map to the same setting,
                    // the later one is written last.
                    Facade.Instance.SaveSyncServiceSetting(setting);

                }
            }

            // These two EWS flags are written after everything else, even when the list is empty
            // or nothing was mapped.
            var setting1 = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.EWS, 0, Utils.SyncService.SyncSettingsEnum.isEWSStateSaved.ToString(), true.ToString());
            Facade.Instance.SaveSyncServiceSetting(setting1);
            // Marks the EWS settings as needing a refresh, so consumers that read this flag see
            // that new values were stored.
            setting1 = new Utils.SyncService.SyncSetting(Utils.SyncService.SyncSettingsTyp.EWS, 0, Utils.SyncService.SyncSettingsEnum.isEWSSettingNeedRefresh.ToString(), true.ToString());
            Facade.Instance.SaveSyncServiceSetting(setting1);


        }
        #endregion
    }
}
