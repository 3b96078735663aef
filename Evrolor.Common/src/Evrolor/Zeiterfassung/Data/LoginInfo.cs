using System;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Data
{
    /// <summary>
    /// What a login hands to the client: the logged-in user, how the login was made and, for
    /// bookings made on the user's behalf, the time of the booking.
    /// </summary>
    public class LoginInfo
    {
        public User LoggedUser { get; set; }

        public LoginMethod Method { get; set; }

        public DateTimeOffset TimeStamp { get; set; }

        // the client the user logged in from (the program fills them in after login)
        public string SourceDeviceName { get; set; }

        public string SourceIpaddress { get; set; }

        public string ServerVersion { get; set; }

        public AppGeretTyp SourceGeretTyp { get; set; }

        public AppSoftwareTyp SoftwareTyp { get; set; }
    }

    /// <summary>
    /// Kind of device a login comes from.
    /// </summary>
    public enum AppGeretTyp
    {
        PC = 0
    }

    /// <summary>
    /// Program a login comes from.
    /// </summary>
    public enum AppSoftwareTyp
    {
        ZE = 0
    }
}
