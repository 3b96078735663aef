// Stand-in for Redemption (Outlook MAPI): a machine with no Outlook/MAPI profile, so logon fails.
using System;
using System.Runtime.InteropServices;

namespace Redemption
{
    /// <summary>Default item types of an Outlook folder (values of the MAPI folder property).</summary>
    public static class rdoDefaultItemType
    {
        public const int olAppointmentItem = 1;
    }

    public class RDOStore
    {
        public string Name { get; set; }
    }

    public class RDOFolder
    {
        public string Name { get; set; }

        public string EntryID { get; set; }

        public string StoreID { get; set; }

        public int DefaultItemType { get; set; }

        public object Parent { get; set; }

        public RDOStore Store { get; set; }
    }

    /// <summary>
    /// A MAPI session. Without an Outlook profile on this machine the logon fails with the MAPI
    /// error, and folder calls on a session that is not logged on fail the same way.
    /// </summary>
    public class RDOSession
    {
        private const int MAPI_E_NOT_INITIALIZED = unchecked((int)0x80040605);
        private const int MAPI_E_LOGON_FAILED = unchecked((int)0x80040111);

        public void Logon(object profileName = null, object password = null, object showDialog = null,
            object newSession = null, object parentWindowHandle = null, object noMail = null)
        {
            throw new COMException("No Outlook/MAPI profile is installed on this machine.", MAPI_E_LOGON_FAILED);
        }

        public RDOFolder PickFolder(object parentWindow, string caption)
        {
            throw NotLoggedOn();
        }

        public RDOFolder GetFolderFromID(string entryID, string storeID, object flags)
        {
            throw NotLoggedOn();
        }

        private COMException NotLoggedOn()
        {
            return new COMException("The MAPI session is not logged on.", MAPI_E_NOT_INITIALIZED);
        }
    }
}

namespace UMLib
{
    using Redemption;

    /// <summary>Creates Redemption objects without registering the COM library.</summary>
    public static class RedemptionLoader
    {
        public static RDOSession new_RDOSession()
        {
            return new RDOSession();
        }
    }
}
