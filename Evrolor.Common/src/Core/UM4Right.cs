/*
 * Gives every right an enum member; no member sets a value, so each member's number is its
 * position, counted from 0.
 */
namespace Evrolor.Common.Core
{
    /// <summary>
    /// The rights a user can be given. Their description (the name) is the right as stored for
    /// the user and checked with HasAuthorisation.
    /// </summary>
    public enum UM4Right
    {
        /// <summary>
        /// Members stand in ordinal name order, uppercase before lowercase; inserting a new right
        /// in that order shifts the numbers of all later members, so ACT_AdminPass is 0 and ADMIN 1
        /// only while nothing is added before them.
        /// </summary>
        ACT_AdminPass,
        ADMIN,
        ADMINISTRATE_DATE_LISTS,
        ADMINISTRATE_ENTRYTYPES,
        ADMINISTRATE_GLOBALLOGICALUNIT,
        ADMINISTRATE_LICENCES,
        ADMINISTRATE_PROJECTS,
        ADMINISTRATE_USERS,
        AllRights,
        AusgeblendeteMitarbeiterAnzeigen,
        CAN_CREATE_APPOINTMENTS_FOR_COLLEAGUES,
        CAN_CREATE_COLLEAGUE_STATUS_FOR_PARTIAL_DAY,
        CAN_SEE_AND_WRITE_INVISIBLE_COLLEAGUE_STATUS,
        CARDID_ADD,
        CalKannHalbeFeiertageVergeben,
        ChangeTimeLine,
        EditAbsenceInSubunitOfOwnOrgUnit,
        EditAbsenceOfOwnOrgUnit,
        EditAllAbsenceOfThisOrgUnit,
        FILTER_USING,
        GSSchreiben,
        MITARBEITER_ALLE_SEHEN,
        MITARBEITER_ALLE_SEHEN_GLOBAL,
        MITARBEITER_ALLE_SEHEN_VGSETZTE_GLOBAL,
        PLANUNG_REPORTS,
        PRINT_REPORTS,
        ReportsRead,
        ShadowTabelle_Edit,
        UM_SeeAllEntries,
        UM_SeeEntriesFromCompany,
        UM_SeeEntriesFromOrganisationalUnit,
        UM_SeeEntriesFromSubordinatedOrganisationalUnit,
        UM_SeeEntriesInPast,
        UPDATE,
        UserView,
        ViewAllAbsenceSicknessInfo,
        ViewInvisibleAbsence,
        ZE_Edit_All_Overtime_Entrys,
        ZE_Edit_Overtime_Entrys_From_Organizations,
        ZE_Edit_Own_Overtime_Entrys,
        ZE_VIEW_ALLSTAFF_ADMINISTRATE_ORGUNIT,
        /// <summary>
        /// Being last, it has the highest value, 41; a member added after it leaves all existing
        /// numbers unchanged.
        /// </summary>
        notvailableRights
    }
}
