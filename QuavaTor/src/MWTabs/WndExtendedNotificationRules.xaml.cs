/*
 * Dialog that edits, per calendar entry type, whether mail is sent for the four statuses
 * APPLICATION, APPROVAL, DISAPPROVAL and CANCELATION. One constructor maps the rules of an
 * existing ExtendedNotificationRuleVM onto the type list's check-box flags. The other builds a
 * fresh VM with four unset rules per type, for the given user in the main window's current unit.
 * The list view binds to the type list, and BtnUebernehmen_Click writes the flags back onto the
 * matching rules and counts the ticked ones. After closing, the caller reads the public ruleVM,
 * which is null after Abbrechen.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using EvroLor.Utils;
using QuavaTor.Businnes;
using Evrolor.Common;
using Evrolor.Suite.Core.Services;

namespace QuavaTor.MWTabs
{
    /// <summary>
    /// Interaktionslogik für WndExtendedNotificationRules.xaml
    /// </summary>
    public partial class WndExtendedNotificationRules : Window
    {
        #region private Felder
        /// <summary>
        /// Set only by the userID constructor; the other constructor leaves both at their defaults.
        /// </summary>
        private ulong userID;
        private int unitID;
        private MainWindow mainWindow = Application.Current.MainWindow as MainWindow;
        /// <summary>
        /// Fetched fresh from Facade in each constructor; it is both the list view's source and the
        /// holder of the check-box flags.
        /// </summary>
        private ObservableCollection<CalendarEntryTypeVM> typeList;
        #endregion
        #region public Felder
        /// <summary>
        /// Public so the caller can read the edited rules once the window closes; it is set to null
        /// on cancel.
        /// </summary>
        public ExtendedNotificationRuleVM ruleVM;
        #endregion
        #region Konstruktoren
        public WndExtendedNotificationRules(ExtendedNotificationRuleVM ruleNotification)
        {
            InitializeComponent();
            ruleVM = ruleNotification;

            Title = GetWindowTitle(ruleVM.userFullName, ruleVM.OrgUnitName);
            typeList = Facade.Instance.GetCalendarEntryTypesVM();
            // Matches rules to types by Type.ID. A status outside the four known names is ignored,
            // and where two rules share a type and status, the later one wins.
            foreach (ExtendedNotificationRule rule in ruleVM.notifications)
            {
                foreach (CalendarEntryTypeVM type in typeList)
                {
                    if (rule.Type.ID == type.ID)
                    {
                        switch(rule.Status)
                        {
                            case "APPLICATION": type.RuleAPPLICATION = rule.SendMail;
                                break;
                            case "APPROVAL": type.RuleAPPROVAL = rule.SendMail;
                                break;
                            case "DISAPPROVAL": type.RuleDISAPPROVAL = rule.SendMail;
                                break;
                            case "CANCELATION": type.RuleCANCELATION = rule.SendMail;
                                break;
                        }

                    }
                }
            }
        }

        public WndExtendedNotificationRules(ulong userID)
        {
            InitializeComponent();
            this.userID = userID;
            // The org unit comes from whatever unit the main window currently holds, not from the
            // user.
            this.unitID = mainWindow.unitID;
            string statusName = string.Empty;
            typeList = Facade.Instance.GetCalendarEntryTypesVM();
            AbsenceUser user = Facade.Instance.GetMitarbeiter(userID).AbsUser;
            AbsenceOrganisationalUnit orgUnit = Facade.Instance.GetAbteilung(unitID);
            ruleVM = new ExtendedNotificationRuleVM(user);
            foreach (CalendarEntryTypeVM type in typeList)
            {
                // Statuses 1 to 4 map to the four status names, so each type gets four rules, all
                // with SendMail false; for example, 5 types yield 20 rules.
                for (int status = 1; status < 5; status++)
                {
                    switch (status)
                    {
                        case 1: statusName = "APPLICATION"; break;
                        case 2: statusName = "APPROVAL"; break;
                        case 3: statusName = "DISAPPROVAL"; break;
                        case 4: statusName = "CANCELATION"; break;
                        default:
                            break;
                    }
                    ExtendedNotificationRule  rule = new ExtendedNotificationRule();
                    rule.User = user;
                    rule.OrgUnit = orgUnit;
                    rule.Type = type.Type;
                    rule.SendMail = false;
                    rule.Status = statusName;
                    ruleVM.notifications.Add(rule);
                }
            }
            Title = GetWindowTitle(user.UserFullName,orgUnit.Name);
        }


        #endregion
        #region Methoden

        #region private Methoden
        #region Ereignismethoden
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lstvRules.ItemsSource = typeList;
            QuavaTor.Core.WpfScreen.SettingToSmallScreen(this);
        }
        /// <summary>
        /// Formats the resource string with the full name as argument 0 and the unit name as
        /// argument 1.
        /// </summary>
        private string GetWindowTitle(string fullName, string orgUnitName)
        {
            return String.Format(SuiteI18N.Res("DialogExtendedNotificationRulesTitle"), fullName, orgUnitName);
        }
        private void BtnUebernehmen_Click(object sender, RoutedEventArgs e)
        {
            string statusName = string.Empty;
            bool isChecked = false;
            int countRules = 0;
            ExtendedNotificationRule rule = new ExtendedNotificationRule();
            // Walks the same type-by-status grid as the constructors, so each check box is paired
            // with the first rule that has the same type ID and status name.
            foreach (CalendarEntryTypeVM type in typeList)
            {
                for (int status = 1; status < 5; status++)
                {
                    switch (status)
                    {
                        case 1:
                            statusName = "APPLICATION";
                            isChecked = type.RuleAPPLICATION;
                            break;
                        case 2:
                            statusName = "APPROVAL";
                            isChecked = type.RuleAPPROVAL;
                            break;
                        case 3:
                            statusName = "DISAPPROVAL";
                            isChecked = type.RuleDISAPPROVAL;
                            break;
                        case 4:
                            statusName = "CANCELATION";
                            isChecked = type.RuleCANCELATION;
                            break;
                        default:
                            break;
                    }
                    rule = new ExtendedNotificationRule();
                    foreach (ExtendedNotificationRule item in ruleVM.notifications)
                    {
                        if (type.ID == item.Type.ID && item.Status == statusName)
                        {
                            rule = item;
                            break;
                        }
                    }
                    // The count covers every ticked box. For example, APPLICATION and APPROVAL
                    // ticked for one type plus CANCELATION for another give CountRules 3.
                    rule.SendMail = isChecked;
                    if (isChecked)
                    {
                        countRules++;
                    }
                }
            }
            ruleVM.CountRules = countRules;
            this.Close();
        }

        private void BtnAbbrechen_Click(object sender, RoutedEventArgs e)
        {
            // A null ruleVM tells the caller the dialog was cancelled. Rules passed to the first
            // constructor stay untouched, because the flags live in typeList and are copied back
            // only in BtnUebernehmen_Click.
            ruleVM = null;
            this.Close();
        }

        #endregion
        #endregion
        #endregion

        private void lstvRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void lstvRules_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The flexible column takes the list width less 290 units; for example, an 800-wide
            // list gives it 510.
            this.flexColumn.Width = lstvRules.ActualWidth - 290;
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }
    }
}
