/*
 * Enumerations for the kind of edit, answer choices, report context, the first dialog and image
 * resources. The first three are in QuavaTor and the last two in QuavaTor.Core, so callers need
 * the matching namespace. ErsteDialogEnum and ImageNames attach a System.ComponentModel
 * Description string to each member, and reading that string requires reflection on the enum
 * field. For ImageNames every string is an image file name.
 */
using System.ComponentModel;

namespace QuavaTor
{
    /// <summary>
    /// Null is 0, so an unset EdityTyp means no edit kind.
    /// </summary>
    public enum EdityTyp
    {
        Null, Entry, Group,
        Serie
    }

    /// <summary>
    /// OK is 0 and therefore the default answer.
    /// </summary>
    public enum AnswerQuestions
    {
        OK, AllOK, NO, Cancel
    }

    /// <summary>
    /// Mein is 0 and therefore the default context.
    /// </summary>
    public enum BerichtContext
    {        
        Mein, Planung_UM, Planung_ZE
    }


}

namespace QuavaTor.Core
{
    /// <summary>
    /// ErsteDialog casts these members to int to get its ids, 0 and 1. Reordering them changes
    /// those ids and the results of ErsteDialog's int conversions.
    /// </summary>
    public enum ErsteDialogEnum
    {
        [Description("TabUMTitle")]
        MASTER_TAB_UM,
        [Description("TxtTabAbteilungenResourcen")]
        ABTEILUNGEN_RESSOURCEN_TAB
    }
    /// <summary>
    /// A file name does not identify a single member. Several members share one file, so finding a
    /// member from its Description is not unique.
    /// </summary>
    public enum ImageNames
    {
        [Description("Breezeicons-actions-22-domain-user-active.png")]
        DomainImageUser,

        [Description("Breezeicons-actions-22-domain-user-inactive.png")]
        DomainImageUserDisabled,

        [Description("Breezeicons-actions-22-kstars_supernovae.svg.png")]
        DomainImageUserGroup,



        /// <summary>
        /// SexAndStatus
        /// </summary>
        [Description("Breezeicons-actions-22-user-active-male.png")]
        SexAndStatusImageMaleActive,

        [Description("Breezeicons-actions-22-user-passive-male.png")]
        SexAndStatusImageMalePassive,

        [Description("Breezeicons-actions-22-user-active-female.png")]
        SexAndStatusImageFemaleActive,

        [Description("Breezeicons-actions-22-user-passive-female.png")]
        SexAndStatusImageFemalePassive,

        [Description("Breezeicons-actions-22-user-active-unknow.png")]
        SexAndStatusImageGenderUnknownActive,

        [Description("Breezeicons-actions-22-user-passive-unknow.png")]
        SexAndStatusImageGenderUnknownPassive,

        [Description("Breezeicons-actions-22-similarartists-amarok.svg.png")]
        SexAndStatusImageUserAlias,


        /// <summary>
        /// All eleven ContextMenu_ members point to this same file.
        /// </summary>
        [Description("Calendar with OK sign.png")]
        ContextMenu_JahresPlan,

        [Description("Calendar with OK sign.png")]
        ContextMenu_WochenPlan,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Tageslan,

        [Description("Calendar with OK sign.png")]
        ContextMenu_AddEntry,

        [Description("Calendar with OK sign.png")]
        ContextMenu_AddGropuEntrys,

        [Description("Calendar with OK sign.png")]
        ContextMenu_EditEntry,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Eigenschaften,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Eintragsuebersicht,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Genehmingen,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Ablehnen,

        [Description("Calendar with OK sign.png")]
        ContextMenu_Stornieren,



        [Description("Breezeicons-emblems-16-vcs-normal.png")]
        ActionType_MESSAGE,

        [Description("Breezeicons-emblems-16-vcs-info.png")]
        ActionType_INFO,

        [Description("Breezeicons-emblems-8-emblem-warning.png")]
        ActionType_WARNING,

        [Description("Breezeicons-emblems-16-vcs-conflicting.png")]
        ActionType_ERROR,

        /// <summary>
        /// EntryInformation
        /// </summary>
        [Description("Applicate.png")]
        EntryInformation_EintragImage,

        /// <summary>
        /// This member shares its file with EntryInformation_EintragImage.
        /// </summary>
        [Description("Applicate.png")]
        EntryInformation_BenutzerdefunierteImage,

        [Description("User.png")]
        EntryInformation_MitarbeiterImage,

        [Description("calendar_1.png")]
        EntryInformation_BetroffeneImage,

        [Description("Apply.png")]
        EntryInformation_MultipleApproval,

        [Description("network-vpn.png")]
        EntryInformation_DatenbasisImage,

        [Description("Logo-EvroLor.png")]
        EvroLor_Default_Logo       
    }


    
}
