// Stand-in for the EWS Managed API (Microsoft.Exchange.WebServices.Data): the enumerations the callers use.
namespace Microsoft.Exchange.WebServices.Data
{
    /// <summary>In the order the settings store them by number.</summary>
    public enum ExchangeVersion
    {
        Exchange2007_SP1,
        Exchange2010,
        Exchange2010_SP1,
        Exchange2010_SP2,
        Exchange2013,
        Exchange2013_SP1
    }

    public enum ConnectingIdType
    {
        SmtpAddress
    }

    public enum WellKnownFolderName
    {
        Calendar,
        MsgFolderRoot,
        PublicFoldersRoot
    }

    public enum IdFormat
    {
        EwsId,
        HexEntryId
    }

    public enum Sensitivity
    {
        Normal,
        Private
    }

    /// <summary>Busy is what a new appointment shows until told otherwise.</summary>
    public enum LegacyFreeBusyStatus
    {
        Free,
        Tentative,
        Busy,
        OOF
    }

    public enum SendInvitationsMode
    {
        SendToNone
    }

    public enum SendInvitationsOrCancellationsMode
    {
        SendToNone
    }

    public enum SendCancellationsMode
    {
        SendToNone
    }

    public enum DeleteMode
    {
        HardDelete
    }

    public enum ConflictResolutionMode
    {
        AlwaysOverwrite
    }

    public enum DefaultExtendedPropertySet
    {
        PublicStrings
    }

    public enum MapiPropertyType
    {
        Boolean,
        Long
    }

    public enum LogicalOperator
    {
        And
    }

    public enum OofState
    {
        Disabled,
        Enabled,
        Scheduled
    }

    public enum OofExternalAudience
    {
        None,
        Known,
        All
    }
}
