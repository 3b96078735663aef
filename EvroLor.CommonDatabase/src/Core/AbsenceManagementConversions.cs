/*
 * Extension methods that copy user-management and calendar objects into the Zeiterfassung data
 * types. ToZeiterfassungUser hands its org unit to ToZeiterfassungOrganisationalUnit. The tree
 * conversion calls itself once per sub-unit. GetOrganisationalUnit goes the other way, building a
 * user-management unit from an Abteilung. ToZeiterfassungEvent turns a calendar entry's type flags
 * and string codes into event time types and classes, and no method keeps state between calls.
 */
using Evrolor.Common.Core.Zeiterfassung;
using Evrolor.Zeiterfassung.Data;
using EvroLor.UserManagement;
using EvroLor.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using OrganisationalUnit = Evrolor.Zeiterfassung.Data.OrganisationalUnit;
using UMOrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

namespace Evrolor.CommonDatabase.Core
{
    public static class AbsenceManagementConversions
    {
        public static ZeiterfassungUser ToZeiterfassungUser(this AbsenceUser umUser)
        {
            var result = new ZeiterfassungUser();

            result.ID = umUser.ID;
            result.FirstName = umUser.FirstName;
            result.SurName = umUser.SurName;
            // The org unit goes through the extension below, which reads its ID and Name at once,
            // so a null OrgUnit throws NullReferenceException here instead of giving a user
            // without a unit.
            result.OrgUnit = umUser.OrgUnit.ToZeiterfassungOrganisationalUnit();
            result.PersonnelNumber = umUser.PersonalNumber;
            result.Email = umUser.Email;
            result.EntryDate = umUser.EntryDate;
            result.RetirementDate = umUser.RetirementDate;
            // Both flags are inverted: a user that is not Visible becomes IsDeleted, and one that
            // is not AppVisible becomes IsHidden.
            result.IsDeleted = !umUser.Visible;
            result.IsHidden = !umUser.AppVisible;
            result.LoginName = umUser.LoginName;
            result.Gender = umUser.Gender;
            result.IsActive = umUser.IsActive;
            result.OrgUnitLevel = umUser.OrgUnitLevel;
            return result;
        }

        public static OrganisationalUnit ToZeiterfassungOrganisationalUnit(this UMOrganisationalUnit umOrgUnit)
        {
            return new OrganisationalUnit
            {
                ID = umOrgUnit.ID,
                Name = umOrgUnit.Name
            };
        }

        public static TreeOrganisationalUnit ToZeiterfassungTreeOrganisationalUnit(this TreeOrgUnit umOrgUnit)
        {
            var result = new TreeOrganisationalUnit
            {
                ID = umOrgUnit.ID,
                Name = umOrgUnit.Name,
                ParentID = umOrgUnit.TreeParentID,
                TreeLevel = umOrgUnit.TreeLevel
            };
            // Recursive: each direct sub-unit is converted together with its own sub-units before
            // being added, so the whole subtree is copied and the recursion depth equals the
            // tree's depth.
            result.DirectChildren.AddRange(umOrgUnit.DirectSubUnits.Select(tu => tu.ToZeiterfassungTreeOrganisationalUnit()));
            return result;
        }

        /// <summary>
        /// Maps in the opposite direction to the methods above, taking Bezeichnung as the Name.
        /// </summary>
        public static UMOrganisationalUnit GetOrganisationalUnit(this Abteilung abteilung)
        {
            return new UMOrganisationalUnit
            {
                ID = abteilung.ID,
                Name = abteilung.Bezeichnung
            };
        }

        public static TimeTableDayEvent ToZeiterfassungEvent(this CalendarEntry calendarEntry)
        {
            // IsWorkTime is true for any non-absence type and for the absence class
            // ABSENCE_MIT_SOLLZEIT, which the switch below also maps to SickWithWorkTime.
            var result = new TimeTableDayEvent
            {
                Caption = calendarEntry.DisplayText,
                IsWorkTime = !calendarEntry.Type.IsAbsence || calendarEntry.Type.CalClass == "ABSENCE_MIT_SOLLZEIT",
                ForeColor = calendarEntry.Type.ForeColor,
                BackColor= calendarEntry.Type.BackColor,
                Comment= calendarEntry.Comment
            };

            // Overtime is tested first, so an overtime type gets UserOvertimeAddOn whatever its
            // CalClass; only this branch sets StartTime and EndTime.
            if (calendarEntry.Type.IsOvertime)
            {
                result.TimeType = EventTimeTypes.Uberstunden;
                result.StartTime = calendarEntry.EntryStart;
                result.EndTime = calendarEntry.EntryEnd;
                result.Class = EventClass.UserOvertimeAddOn;
            }
            else
            {
                // Only the three listed IDs set TimeType; any other ID leaves its default.
                // Example: ID MORNING with CalClass SICKNESS on an absence type ends as
                // MorningHalfDay, Sick, IsWorkTime false.
                switch (calendarEntry.EntryDayTime.ID)
                {
                    case "ALL_DAY":
                        result.TimeType = EventTimeTypes.WholeDay;
                        break;
                    case "MORNING":
                        result.TimeType = EventTimeTypes.MorningHalfDay;
                        break;
                    case "AFTERNOON":
                        result.TimeType = EventTimeTypes.AfternoonHalfDay;
                        break;
                }
                switch (calendarEntry.Type.CalClass)
                {
                    case "LEAVESUB_ABSENCE":
                        result.Class = EventClass.LeaveSubAbsence;
                        break;

                    case "LEAVEMOD_PRESENCE":
                        result.Class = EventClass.LeaveModPresence;
                        break;

                    case "SICKNESS":
                        result.Class = EventClass.Sick;
                        break;

                    case "ZE_MOD_ABSENCE_DAYS":
                        result.Class = EventClass.AbsenceOnDays;
                        break;

                    case "ZE_MOD_ABSENCE_TIME":
                        result.Class = EventClass.AbsenceOnTime;
                        break;

                    case "ABSENCE_MIT_SOLLZEIT":
                        result.Class = EventClass.SickWithWorkTime;
                        break;

                    // Any CalClass not listed, null included, falls back to Unkown.
                    default:
                        result.Class = EventClass.Unkown;
                        break;
                }
            }

            return result;
        }
    }
}
