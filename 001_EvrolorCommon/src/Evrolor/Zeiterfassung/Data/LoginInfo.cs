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
    }
}
