/*
 * Holds a time profile: the working hours of each weekday as UhrzeitPaar values, two breaks, a
 * duration and a priority, attached to settings as an IKontext of kind Zeitprofil. The copy
 * constructor lets a Schicht start from an existing profile. GetZeitdefinition picks the pair for
 * a day's weekday and moves its clock times onto that day's date.
 */
using System;
using Evrolor.Zeiterfassung.Data;

namespace Evrolor.Common.Core
{
    /// <summary>
    /// A time profile: working hours per weekday, up to two breaks and a priority.
    /// </summary>
    public class Zeitprofil : IKontext
    {
        public ulong ZeitprofilId { get; set; }

        public ulong KtxId { get; set; }

        /// <summary>
        /// The copy constructor overwrites this default with the source profile's KtxTyp.
        /// </summary>
        public KontextTyp KtxTyp { get; set; } = KontextTyp.Zeitprofil;

        public string Bezeichnung { get; set; }

        public string Kurzbezeichnung { get; set; }

        public string Kommentar { get; set; }

        public bool Aktiv { get; set; }

        public bool Arbeitszeit { get; set; }

        public bool VorrangFeiertage { get; set; }

        public bool VorrangSonntag { get; set; }

        public UhrzeitPaar AZMontag { get; set; }

        public UhrzeitPaar AZDienstag { get; set; }

        public UhrzeitPaar AZMittwoch { get; set; }

        public UhrzeitPaar AZDonnerstag { get; set; }

        public UhrzeitPaar AZFreitag { get; set; }

        public UhrzeitPaar AZSamstag { get; set; }

        public UhrzeitPaar AZSonntag { get; set; }

        public UhrzeitPaar Pause { get; set; }

        public UhrzeitPaar Pause2 { get; set; }

        public int? Dauer { get; set; }

        public int ZeitprofilPrio { get; set; }

        public Zeitprofil()
        {
        }

        /// <summary>
        /// Copies every value of the given profile; the time pairs are shared.
        /// </summary>
        public Zeitprofil(Zeitprofil zp)
        {
            ZeitprofilId = zp.ZeitprofilId;
            KtxId = zp.KtxId;
            KtxTyp = zp.KtxTyp;
            Bezeichnung = zp.Bezeichnung;
            Kurzbezeichnung = zp.Kurzbezeichnung;
            Kommentar = zp.Kommentar;
            Aktiv = zp.Aktiv;
            Arbeitszeit = zp.Arbeitszeit;
            VorrangFeiertage = zp.VorrangFeiertage;
            VorrangSonntag = zp.VorrangSonntag;
            // The pairs are copied by reference, so editing Von or Bis of a pair through the copy
            // also changes the source profile. Pairs from GetZeitdefinition are new objects and
            // can be edited without that effect.
            AZMontag = zp.AZMontag;
            AZDienstag = zp.AZDienstag;
            AZMittwoch = zp.AZMittwoch;
            AZDonnerstag = zp.AZDonnerstag;
            AZFreitag = zp.AZFreitag;
            AZSamstag = zp.AZSamstag;
            AZSonntag = zp.AZSonntag;
            Pause = zp.Pause;
            Pause2 = zp.Pause2;
            Dauer = zp.Dauer;
            ZeitprofilPrio = zp.ZeitprofilPrio;
        }

        /// <summary>
        /// The working hours of the weekday of tag, as a new pair placed on tag's date, or null
        /// when that weekday has no complete definition. Callers may change the returned pair.
        /// </summary>
        public UhrzeitPaar GetZeitdefinition(DateTime tag)
        {
            UhrzeitPaar definition;
            switch (tag.DayOfWeek)
            {
                case DayOfWeek.Monday: definition = AZMontag; break;
                case DayOfWeek.Tuesday: definition = AZDienstag; break;
                case DayOfWeek.Wednesday: definition = AZMittwoch; break;
                case DayOfWeek.Thursday: definition = AZDonnerstag; break;
                case DayOfWeek.Friday: definition = AZFreitag; break;
                case DayOfWeek.Saturday: definition = AZSamstag; break;
                // The default branch is reached only for Sunday, the one weekday the cases above
                // leave out.
                default: definition = AZSonntag; break;
            }
            // A missing pair, or one lacking Von or Bis, gives null rather than a partial pair, so
            // callers must check for null.
            if (definition == null || !definition.IstGueltig())
            {
                return null;
            }
            // Only the time of day of the stored values is used: a stored Von of 08:00 and a tag
            // at 14:30 give 08:00 on tag's date. A night shift such as 22:00-06:00 keeps both
            // times on the same date, so Bis comes out before Von.
            return new UhrzeitPaar(tag.Date + definition.Von.Value.TimeOfDay, tag.Date + definition.Bis.Value.TimeOfDay);
        }
    }
}
