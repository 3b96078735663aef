/*
 * Shows a read-only summary of one calendar entry as a two-column property grid, plus the list of
 * messages tied to that entry. The constructor loads the entry and its latest change through the
 * Facade singleton, and all of this runs under a wait cursor. LoadEntryInformations then turns
 * them into an ordered list of section captions and item rows that the grid binds to.
 * SetMessageHistory and SetTitleAndHeaders fill the message list and the localized texts. calEntry
 * must be loaded before any of these run, since each of them reads it. The print button passes the
 * same entry to the report generator, and double-clicking a message opens its full text.
 */
using EvroLor.Utils;
using QuavaTor.Businnes;
using QuavaTor.Core;
using QuavaTor.Services;
using Evrolor.Common;
using Evrolor.Common.Core;
using Evrolor.Common.WPF;
using Evrolor.Suite.Core.Services;
using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils.Data.BL;
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace QuavaTor
{
    /// <summary>
    /// Interaction logic for WndEntryProperties.xaml
    /// </summary>
    public partial class WndEntryProperties : Window
    {
        private MainWindow mainWindow;
        /// <summary>
        /// Loaded once in the constructor, and never reloaded; every grid row, the title, the
        /// message list and the printed report read from this instance.
        /// </summary>
        CalendarEntry calEntry { get; set; }


        /// <summary>
        /// Most recent change of the entry, requested with details; null means none was found, and
        /// the "last changed" row then shows "-".
        /// </summary>
        private EvroLor.Utils.CalendarEntryChange lastCalendarEntryChange;


        /// <summary>
        /// Rows in display order. Caption rows open a section and carry an icon, while Item rows
        /// carry a "&gt;" prefix on their caption. The grid is given this List instance directly,
        /// and a List raises no change notifications, so rows must all be added before binding.
        /// </summary>
        List<EntryProperty> EntryPropertyCollection = new List<EntryProperty>();

        /// <summary>
        /// Loads everything in a fixed order inside one WaitCursor scope: the entry, then its last
        /// change, then the rows, the grid binding, the messages and the headers. The later steps
        /// dereference calEntry, so the entry lookup has to come first.
        /// </summary>
        public WndEntryProperties(ulong entryId)
        {
            InitializeComponent();

            this.mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            using (new Evrolor.Common.WPF.WaitCursor())
            {
                this.calEntry = QuavaTor.Businnes.Facade.Instance.GetCalendarEntryByID(entryId);
                bool includeDetails = true;
                this.lastCalendarEntryChange = QuavaTor.Businnes.Facade.Instance.GetLastEntryChange(entryId, includeDetails);
                LoadEntryInformations();



                // Bound only after LoadEntryInformations has finished, so the grid sees the
                // complete row list on its first read.
                this.dgxEntryProperties.ItemsSource = this.EntryPropertyCollection;
                SetMessageHistory();
                SetTitleAndHeaders();
            }
               
        }

        private void SetTitleAndHeaders()
        {
            // The window title joins the localized dialog title and the entry type's AbsName with
            // ": ".
            this.Title = SuiteI18N.Res("DialogEntryPropertiesTitle") + ": " + this.calEntry.Type.AbsName;
            this.ListItemProperty.Header = SuiteI18N.Res("DialogEntryPropertiesListItemProperty");
            this.ListItemValue.Header = SuiteI18N.Res("DialogEntryPropertiesListItemValue");
        }

        /// <summary>
        /// Fills StringMsgRead on each message returned for the entry before binding. Unread
        /// messages get a localized "unread" label. Read messages get the read time in the "g"
        /// pattern, which is the current culture's short date plus short time.
        /// </summary>
        private void SetMessageHistory()
        {
            List<UserMessageVer2> entryMessageLog = Facade.Instance.GetUserMessagesByCalEntry(calEntry.ID);

            foreach (UserMessageVer2 msg in entryMessageLog)
            {
                if (msg.IsUnread)
                {
                    msg.StringMsgRead = SuiteI18N.Res("DialogEntryPropertiesLabelUnread");
                }
                else
                {
                    msg.StringMsgRead = msg.MsgRead.ToString("g");
                }
            }
            this.lstMessageLog.ItemsSource = entryMessageLog;
        }

        /// <summary>
        /// Appends rows in this section order: entry, user-defined fields, employee, concerned
        /// holidays, multiple approval (only when needed), then base data. The base-data section
        /// ends the method in one of two ways. Overtime, payout and absence-days types add a single
        /// row and return early. All other types add four day and leave rows.
        /// </summary>
        private void LoadEntryInformations()
        {
            string entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelEntry");
            string entryPropertyValue = string.Empty;
            // Each section icon is a relative URI under /Images/, built from the description text
            // of an ImageNames value.
            Uri entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_EintragImage), UriKind.Relative);
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelName");
            entryPropertyValue = calEntry.Type.AbsName + "(" + calEntry.Type.ClassLabel + ")";
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabeCreationDate");
            // The first element of ChangeEntries is read as the creation record. Its changer is
            // named only when the list has at least one element; otherwise only the timestamp is
            // shown.
            if (this.calEntry.ChangeEntries.Count == 0)
                entryPropertyValue = calEntry.EntryTimeStamp.ToString("g");
            else
                entryPropertyValue = calEntry.EntryTimeStamp.ToString("g") + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + this.calEntry.ChangeEntries[0].ChangerUser.UserFullName;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelLastChanged");
            if (this.lastCalendarEntryChange == null)
                entryPropertyValue = "-";
            else
            {
                string entryChangerName = "";
                // A changer with an ID above zero is shown by full name. An ID of zero or below is
                // shown with the administrator label instead.
                if (this.lastCalendarEntryChange.ChangerUser.ID > 0)
                {
                    entryChangerName = lastCalendarEntryChange.ChangerUser.UserFullName;
                }
                else
                {
                    entryChangerName = SuiteI18N.Res("TxtAdministratorLabel");
                }

                entryPropertyValue = this.lastCalendarEntryChange.ChangeDate.ToString("g") + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + entryChangerName;
            }

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelStatus");
            // The status text comes from a resource key built by appending ActualStatus to a fixed
            // prefix. For example, status "APPROVAL" looks up "CalendarEntryChangeTypeAPPROVAL".
            entryPropertyValue = SuiteI18N.Res("CalendarEntryChangeType" + calEntry.ActualStatus);
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelPeriod");
            entryPropertyValue = calEntry.EntryDayTime.Name;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelBeginEnd");
            // Dates alone are shown when both start and end fall at hour 0 and minute 0. Otherwise
            // dates with times are shown. For example, 00:00 to 00:00 gives "date to date", while
            // an 08:30 start switches both ends to the "g" format. Seconds are not checked.
            if (calEntry.EntryStart.Hour == 0 && calEntry.EntryStart.Minute == 0 && calEntry.EntryEnd.Hour == 0 && calEntry.EntryEnd.Minute == 0)
            {
                entryPropertyValue = calEntry.EntryStart.ToShortDateString() + " " + SuiteI18N.Res("DialogEntryPropertiesLabelTo")
                          + " " + calEntry.EntryEnd.ToShortDateString();
            }
            else
            {
                entryPropertyValue = calEntry.EntryStart.ToString("g") + " " + SuiteI18N.Res("DialogEntryPropertiesLabelTo")
                           + " " + calEntry.EntryEnd.ToString("g");
            }

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelComment");
            entryPropertyValue = calEntry.Comment;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            // The user-defined fields caption is always added, even when the entry has no such
            // fields and no item rows follow it.
            entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelUserDefinedFields");
            entryPropertyValue = string.Empty;
            entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_BenutzerdefunierteImage), UriKind.Relative);
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));

            //custom fields
            var entryCustomFields = Facade.Instance.GetUserDefinedFields(calEntry.Type.ID, calEntry.ID);
            // Each field returned for the entry's type and ID adds one item row, with the field's
            // name as caption and its value as the row value.
            foreach (FeldBenutzerdefiniert customField in entryCustomFields)
            {
                entryPropertyCaption = ">" + customField.Name;
                entryPropertyValue = customField.Value;
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
            }

            entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelEmployee");
            entryPropertyValue = string.Empty;
            entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_MitarbeiterImage), UriKind.Relative);
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelUserName");
            // The employee rows read calEntry.User and its OrgUnit directly, with no null checks.
            entryPropertyValue = calEntry.User.UserFullName;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelOrgUnit");
            entryPropertyValue = calEntry.User.OrgUnit.Name;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelPersonelNumber");
            entryPropertyValue = calEntry.User.PersonalNumber;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelRegion");
            Datelist region = Facade.Instance.GetRegionOfUser(calEntry.User.ID);
            // A region with a null or empty DateListName shows the "no region assigned" label.
            // When the region has a parent with a non-blank name, the row reads "Parent (Region)".
            // Otherwise it shows the region name alone.
            if (!string.IsNullOrEmpty(region.DateListName))
            {
                if (region.Parent != null && !String.IsNullOrWhiteSpace(region.Parent.DateListName))
                {
                    entryPropertyValue = region.Parent.DateListName + " (" + region.DateListName + ")";
                }
                else
                {
                    entryPropertyValue = region.DateListName;
                }
            }
            else
            {
                entryPropertyValue = SuiteI18N.Res("DialogEntryPropertiesLabelNoRegionAssigned");
            }

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelExpirationDate");
            // The expiration is looked up for the year in which the entry starts, not the year in
            // which it ends. A missing value shows a localized "no expiration date" label.
            DateTime? leaveExpiration = Facade.Instance.GetLeaveExpiration(calEntry.User.ID, calEntry.EntryStart.Year);
            if (!leaveExpiration.HasValue)
            {
                entryPropertyValue = SuiteI18N.Res("DialogEntryPropertiesLabelNoExpirationDate");
            }
            else
            {
                entryPropertyValue = leaveExpiration.Value.ToShortDateString();
            }

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));           
                
            #region Stellvertretung
            // The first deputy row appears when Deputy exists and has a non-zero ID.
            // GetDeputyStatusString sets the ref flag on each call. Deputies 2 to 5 are each shown
            // only while that flag is still true and the next deputy exists with a non-zero ID.
            // The chain therefore stops at the first false flag or missing deputy.
            if (calEntry.Deputy != null && calEntry.Deputy.ID != 0)
            {
                bool deputyStatus2HintActive = false;
                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelDeputizedBy");
                entryPropertyValue = VariousServices.GetDeputyStatusString(calEntry.Deputy.ID, calEntry.deputyStatus1, calEntry.ActualStatus, ref deputyStatus2HintActive);
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                if (deputyStatus2HintActive && calEntry.Deputy2 != null && calEntry.Deputy2.ID != 0)
                {
                    // The caption is cleared once here and not set again for deputies 3 to 5. All
                    // follow-up deputy rows therefore have an empty caption and read as
                    // continuations of the "deputized by" row.
                    entryPropertyCaption = "";
                    entryPropertyValue = VariousServices.GetDeputyStatusString(calEntry.Deputy2.ID, calEntry.deputyStatus2, calEntry.ActualStatus, ref deputyStatus2HintActive);
                    this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                    if (deputyStatus2HintActive && calEntry.Deputy3 != null && calEntry.Deputy3.ID != 0)
                    {
                        entryPropertyValue = VariousServices.GetDeputyStatusString(calEntry.Deputy3.ID, calEntry.deputyStatus3, calEntry.ActualStatus, ref deputyStatus2HintActive);
                        this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                        if (deputyStatus2HintActive && calEntry.Deputy4 != null && calEntry.Deputy4.ID != 0)
                        {
                            entryPropertyValue = VariousServices.GetDeputyStatusString(calEntry.Deputy4.ID, calEntry.deputyStatus4, calEntry.ActualStatus, ref deputyStatus2HintActive);
                            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                            if (deputyStatus2HintActive && calEntry.Deputy5 != null && calEntry.Deputy5.ID != 0)
                            {
                                entryPropertyValue = VariousServices.GetDeputyStatusString(calEntry.Deputy5.ID, calEntry.deputyStatus5, calEntry.ActualStatus, ref deputyStatus2HintActive);
                                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
                            }
                        }
                    }
                }
            }
            else // no deputy
            {
                // With no usable first deputy, a single row with the "no substitute" label is
                // added, and the later deputies are not examined.
                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelDeputizedBy");
                entryPropertyValue = SuiteI18N.Res("DialogEntryPropertiesLabelNoSubstituteAssigned");
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
            }
            #endregion

            entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelConcernedHolidays");
            entryPropertyValue = string.Empty;
            entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_BetroffeneImage), UriKind.Relative);

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));

            // Records whether any holiday row was added, so the fallback row is written only when
            // none were.
            bool holidaysFound = false;
            // Context object for the user, with the user ID placed in both ID and KtxId and the
            // context type set to Mitarbeiter.
            Mitarbeiter ktx = new Mitarbeiter() { ID = calEntry.User.ID, KtxId = calEntry.User.ID, KtxTyp = KontextTyp.Mitarbeiter };
            foreach (CalendarDate holiday in Facade.Instance.GetHolidayListOfUser(calEntry.User.ID))
            {
                // A holiday is skipped for every year when IstSchichtbetriebAmTag returns true for
                // its DateValue in the user's context.
                if (Facade.Instance.IstSchichtbetriebAmTag(holiday.DateValue, ktx))
                    continue; // Holidays are ignored  

                // Every calendar year the entry touches is checked, because GetHolidayValue yields
                // the holiday's date for one given year. For example, an entry from Dec 20 to Jan
                // 5 checks both years, so a holiday in early January of the second year is found.
                // A holiday that matches in several years adds one row per match.
                for (int currentYear = calEntry.EntryStart.Year; currentYear <= calEntry.EntryEnd.Year; currentYear++)
                {
                    if (holiday.GetHolidayValue(currentYear) >= calEntry.EntryStart && holiday.GetHolidayValue(currentYear) <= calEntry.EntryEnd)
                    {
                        entryPropertyCaption = ">" + holiday.Name;
                        entryPropertyValue = string.Empty;
                        this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
                        holidaysFound = true;
                    }
                }
            }

            // Added when no holiday fell inside the entry's range or every holiday was skipped.
            if (!holidaysFound)
            {
                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelNoHolidays");
                entryPropertyValue = string.Empty;
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
            }

            // The multiple-approval section appears only when the user needs more than one
            // approval. With one approval or none, the whole section is left out.
            if (calEntry.User.EntryApprovalCount > 1)
            {
                entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelMultipleApproval"); ;
                entryPropertyValue = string.Empty;
                entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_MultipleApproval), UriKind.Relative);
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));

                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelApprovalRequired");
                entryPropertyValue = calEntry.User.EntryApprovalCount.ToString();
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));


                // Approval numbering starts at 1 and advances only on partial approvals.
                int partialApprovalCounter = 1;
                // Change entries are walked in list order. Each PARTIALAPPROVAL adds a numbered
                // row. The first APPROVAL adds a row with the current number and ends the loop, so
                // no later changes are listed. For example, PARTIALAPPROVAL, PARTIALAPPROVAL,
                // APPROVAL gives rows "1.", "2." and "3.".
                foreach (CalendarEntryChange calendarEntryChange in calEntry.ChangeEntries)
                {
                    if (calendarEntryChange.ChangeID == "PARTIALAPPROVAL")
                    {

                        entryPropertyCaption = ">" + partialApprovalCounter.ToString() + ". " + SuiteI18N.Res("DialogEntryPropertiesLabelApproval");
                        entryPropertyValue = calendarEntryChange.ChangeDate.ToString("g") + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + calendarEntryChange.ChangerUser.UserFullName;
                        this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                        partialApprovalCounter++;
                    }
                    else if (calendarEntryChange.ChangeID == "APPROVAL")
                    {
                        entryPropertyCaption = ">" + partialApprovalCounter.ToString() + ". " + SuiteI18N.Res("DialogEntryPropertiesLabelApproval");
                        entryPropertyValue = calendarEntryChange.ChangeDate.ToString("g") + " " + SuiteI18N.Res("DialogEntryPropertiesLabelBy") + " " + calendarEntryChange.ChangerUser.UserFullName;
                        this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
                        break;
                    }
                }

                // The next approver is looked up only while the entry still has the APPROVAL
                // status.
                if (calEntry.ActualStatus == "APPROVAL")
                {
                    // The global setting counts as on only when its value is exactly "1"; any
                    // other value counts as off. The result feeds isStellvetreterMussGenehmigt,
                    // and that result goes to the leader lookup.
                    bool deputyApprovalRequired = Facade.Instance.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.StellvertreterGenehmigungDurchAnderenFührenden), true) == "1";
                    bool mmussGenehmigt = calEntry.isStellvetreterMussGenehmigt(deputyApprovalRequired, null);
                    AbsenceUser approver = Facade.Instance.GetFirstAvailableLeaderForUserEntryMail(calEntry.User.ID, calEntry.ID, mmussGenehmigt);
                    // When no leader is returned, the user obtained from GetUserOrDefault(0,
                    // false) is shown instead.
                    if (approver == null)
                    {
                        approver = Facade.Instance.GetUserOrDefault(0, false);
                    }

                    entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelNextApproval");
                    entryPropertyValue = approver.UserFullName;
                    this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
                }
            }

            entryPropertyCaption = SuiteI18N.Res("DialogEntryPropertiesLabelBaseData");
            entryPropertyValue = string.Empty;
            entryPropertyImageUri = new Uri("/Images/" + EnumUtil.Description(ImageNames.EntryInformation_DatenbasisImage), UriKind.Relative);

            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Caption, entryPropertyCaption, entryPropertyValue, entryPropertyImageUri));


            // Localized day unit, appended after each day count in this section.
            string dayStems = SuiteI18N.Res("DialogEntryPropertiesLabelDayDays");

            // For overtime types the hours come from DisplayLength, converted as a fractional hour
            // value and then formatted. The caption is chosen by CalClass. The early return skips
            // the day counts and the remaining-leave lookup.
            if (calEntry.Type.IsOvertime)
            {
                if (calEntry.Type.CalClass == "OVERTIME_MADE")
                {
                    entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelOvertimeMade");
                }
                else if (calEntry.Type.CalClass == "OVERTIME_TAKEN")
                {
                    entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelOvertimeTaken");
                }

                entryPropertyValue = TimeSpanUtil.getTimespanFormatted(TimeSpanUtil.FromDoubleHours((double)calEntry.DisplayLength), false) + "  " + SuiteI18N.Res("DialogEntryPropertiesLabelHours");
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                return;
            }
            else if (calEntry.Type.IstAusZahlung)
            {
                entryPropertyCaption = ">" + SuiteI18N.Res("CalendarEntryClassZE_MOD_AUSZAHLUNG"); ;
                entryPropertyValue = TimeSpanUtil.ToHourMinuteString(TimeSpan.FromMinutes(calEntry.OverTimeMinutes)) + "  " + SuiteI18N.Res("TxtHours");
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                return;
            }
            else if (calEntry.Type.IsZeAbsenceDays)
            {
                entryPropertyCaption = ">" + SuiteI18N.Res("UberstundenEintragArt.Abfeiern");
                entryPropertyValue = TimeSpanUtil.ToHourMinuteString(TimeSpan.FromMinutes(calEntry.OverTimeMinutes)) + "  " + SuiteI18N.Res("TxtHours");
                this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

                return;
            }

            // All other types get four rows: calendar days, work days, deduction and remaining
            // leave.
            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelWochentage");
            entryPropertyValue = calEntry.TotalLengthInDays + " " + dayStems;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelWorkDays");
            entryPropertyValue = calEntry.TotalLengthInWorkDays + " " + dayStems;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            // LEAVEMOD_PRESENCE entries label the deduction row as a leave modification. Every
            // other class uses the deduction label.
            if (calEntry.Type.CalClass == "LEAVEMOD_PRESENCE")
                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelLeaveModificarions");
            else
                entryPropertyCaption = ">" + SuiteI18N.Res("DialogEntryPropertiesLabelAbzug");

            entryPropertyValue = calEntry.UrlaubsAbZug + " " + dayStems;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));

            // Statistics are read for the year in which the entry ends. For an entry that spans a
            // year boundary, the remaining leave shown is that of the later year, and the caption
            // names that year.
            EvroLor.AbsenceManagement.VacationYearStatistics stats = Facade.Instance.GetVacationYearStatisticsForUserWithID(calEntry.User.ID, calEntry.EntryEnd.Year);
            entryPropertyCaption = ">" + SuiteI18N.Res("DialogBerichteResturlaub") + " (" + calEntry.EntryEnd.Year + ")";
            entryPropertyValue = stats.LeaveRemaining + " " + dayStems;
            this.EntryPropertyCollection.Add(new EntryProperty(EntryPropertyRowTyp.Item, entryPropertyCaption, entryPropertyValue, null));
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closing the dialog only closes the window; there is nothing to save, because nothing
            // in this view is editable.
            this.Close();
        }

        /// <summary>
        /// Does nothing when no message is selected. Otherwise it shows the sender, recipient, sent
        /// date, subject, a blank line and the body in one message box.
        /// </summary>
        private void lstMessageLog_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.lstMessageLog.SelectedItem == null)
                return;

            // The cast relies on the list's ItemsSource being the UserMessageVer2 list bound in
            // SetMessageHistory.
            UserMessageVer2 selectedEntry = (UserMessageVer2)this.lstMessageLog.SelectedItem;

            MessageBox.Show(SuiteI18N.Res("DialogEntryPropertiesMessageBoxFrom") + ": " + selectedEntry.FromUser.UserFullName + Environment.NewLine +
              SuiteI18N.Res("DialogEntryPropertiesMessageBoxFor") + ": " + selectedEntry.ToUser.UserFullName + Environment.NewLine +
              SuiteI18N.Res("DialogEntryPropertiesMessageBoxSent") + ": " + selectedEntry.MsgDate + Environment.NewLine +
              SuiteI18N.Res("DialogEntryPropertiesMessageBoxSubject") + ": " + selectedEntry.Subject + Environment.NewLine + Environment.NewLine +
              selectedEntry.Body,
              SuiteI18N.Res("UMTitleSuite"), MessageBoxButton.OK,
              MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Builds two maps for the report generator. The first holds the report type and the
        /// current entry, and the second holds the localized labels the report layout uses.
        /// GetDeputyStatusString is passed as a delegate, so the report formats deputy status the
        /// same way the grid does.
        /// </summary>
        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                using (new Evrolor.Common.WPF.WaitCursor())
                {
                    StringHashMap parameters = new StringHashMap();
                    parameters.Add("BerichtTyp", BerichtTyp.EntryInformation);
                    parameters.Add("CalendarEntry", calEntry);                  

                    StringHashMap I18NValues = new StringHashMap();
                    I18NValues.Add("I18N.Druckdatum", SuiteI18N.Res("DialogBerichteDruckdatum"));
                    I18NValues.Add("I18N.Seite", SuiteI18N.Res("DialogBerichteSeite"));
                    I18NValues.Add("I18N.SeiteVon", SuiteI18N.Res("DialogBerichteSeiteVon"));
                    I18NValues.Add("I18N.Programtitle", SuiteI18N.Res("Programtitle"));
                    I18NValues.Add("I18N.LblBerichtErstellerDP", SuiteI18N.Res("LblBerichtErstellerDP"));

                    // The result map holds the report under the "report" key on success. If that
                    // key is missing, an error box is shown instead.
                    StringHashMap bericht = Facade.Instance.GenerateBericht(parameters, I18NValues, VariousServices.GetDeputyStatusString, null);

                    if (bericht.ContainsKey("report"))
                    {
                        StiReport report = (StiReport)bericht.Value("report");
                        // The report dictionary is synchronized, then the report is compiled,
                        // rendered and shown in this order, because rendering needs the compiled
                        // report.
                        report.Dictionary.Synchronize();
                        report.Compile();
                        report.Render();
                        report.Show();
                    }
                    else
                    {
                        MessageBox.Show(SuiteI18N.Res("MsgBerichtFail"), SuiteI18N.Res("MsgTitleError"), MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
              }
            catch (Exception ex)
            {
                // Any exception during printing is only logged. The user sees no message, and the
                // dialog stays open.
                AppLogManager.Error(ex);
            }
        }
    }
}
