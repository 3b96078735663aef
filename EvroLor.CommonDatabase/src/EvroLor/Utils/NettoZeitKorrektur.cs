using System;
using System.Collections.Generic;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Database;
using Evrolor.Zeiterfassung.Logic.Service;

namespace EvroLor.Utils
{
    /// <summary>
    /// The net time window of a department (per weekday, from and to as hours of the day): for
    /// employees with net time switched on (and net time on globally) a login before the window
    /// is booked at its start and a logout after it at its end; bookings outside it are refused
    /// by the terminal. The window of the employee's department applies, or of the next
    /// department above that has one.
    /// </summary>
    public static class NettoZeitKorrektur
    {
        public static bool IstTimeStampNachNettoZeit(User user, DateTimeOffset timeStamp)
        {
            KeyValuePair<double?, double?> fenster = GetNettoZeit_VonBis(user, timeStamp);
            return fenster.Value.HasValue && Stunden(timeStamp) > fenster.Value.Value;
        }

        public static bool IstTimeStampVorNettoZeit(User user, DateTimeOffset timeStamp)
        {
            KeyValuePair<double?, double?> fenster = GetNettoZeit_VonBis(user, timeStamp);
            return fenster.Key.HasValue && Stunden(timeStamp) < fenster.Key.Value;
        }

        /// <summary>
        /// The window (from, to) of the weekday of timeStamp; both null when net time does not
        /// apply to the user.
        /// </summary>
        public static KeyValuePair<double?, double?> GetNettoZeit_VonBis(User user, DateTimeOffset timeStamp)
        {
            KeyValuePair<double?, double?> keins = new KeyValuePair<double?, double?>(null, null);
            if (user == null || GlobalCache.Instance.GlobaleEinstellungen.IstNettoZeitGlobalAktiviert != true)
            {
                return keins;
            }
            int abteilungId = user.OrgUnit != null ? user.OrgUnit.ID : 0;
            if (!GlobalCache.Instance.GetMitarbeiterEinstellungen(user.ID, abteilungId).NettoZeitAktiv)
            {
                return keins;
            }
            for (int tiefe = 0; abteilungId > 0 && tiefe < 64; tiefe++)
            {
                KeyValuePair<double?, double?> fenster = Fenster(GlobalCache.Instance.GetAbteilungEinstellungen(abteilungId), timeStamp.DayOfWeek);
                if (fenster.Key.HasValue || fenster.Value.HasValue)
                {
                    return fenster;
                }
                int parent = AbteilungDB.GetParentOrganisationalUnitID(abteilungId);
                abteilungId = parent == abteilungId ? 0 : parent;
            }
            return keins;
        }

        /// <summary>
        /// Moves the booked login (or logout) into the net time window; the booking action keeps
        /// the time as booked.
        /// </summary>
        public static void IsCalculateToNettoZeit(LoginInfo login, NettoZeitKorrekturTyp typ, long? timestampId)
        {
            if (!timestampId.HasValue || login == null)
            {
                return;
            }
            TimeTableEntry stempel = ZeitstempelDB.ErmittleZeitstempel(timestampId.Value);
            if (stempel == null)
            {
                return;
            }
            KeyValuePair<double?, double?> fenster = GetNettoZeit_VonBis(login.LoggedUser, stempel.TimeStamp);
            double stunden = Stunden(stempel.TimeStamp);
            double? ziel = null;
            if (typ == NettoZeitKorrekturTyp.Login && fenster.Key.HasValue && stunden < fenster.Key.Value)
            {
                ziel = fenster.Key.Value;
            }
            else if (typ == NettoZeitKorrekturTyp.Logout && fenster.Value.HasValue && stunden > fenster.Value.Value)
            {
                ziel = fenster.Value.Value;
            }
            if (ziel.HasValue)
            {
                DateTimeOffset tag = new DateTimeOffset(stempel.TimeStamp.Date, stempel.TimeStamp.Offset);
                ZeitstempelDB.ZeitpunktSetzen(timestampId.Value, tag.AddHours(ziel.Value));
            }
        }

        private static double Stunden(DateTimeOffset zeitpunkt)
        {
            return zeitpunkt.TimeOfDay.TotalHours;
        }

        private static KeyValuePair<double?, double?> Fenster(AbteilungEinstellungen e, DayOfWeek tag)
        {
            switch (tag)
            {
                case DayOfWeek.Monday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_MO, e.NettoZeitBis_MO);
                case DayOfWeek.Tuesday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_DI, e.NettoZeitBis_DI);
                case DayOfWeek.Wednesday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_MI, e.NettoZeitBis_MI);
                case DayOfWeek.Thursday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_DO, e.NettoZeitBis_DO);
                case DayOfWeek.Friday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_FR, e.NettoZeitBis_FR);
                case DayOfWeek.Saturday: return new KeyValuePair<double?, double?>(e.NettoZeitVon_SA, e.NettoZeitBis_SA);
                default: return new KeyValuePair<double?, double?>(e.NettoZeitVon_SO, e.NettoZeitBis_SO);
            }
        }
    }
}
