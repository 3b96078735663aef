/*
 * Gives typed access to shift records (Schicht), which the GruppeKontextDB base class handles as
 * group contexts made by assigning time profiles (Zeitprofil) to a group. Most methods only
 * convert between typed collections and the base's general IKontext or IGruppenKontext
 * collections. They cast each element in their foreach loops, so an element of another type throws
 * InvalidCastException. The date logic is local: IstTagImSchichtVersatz decides whether a day is
 * one of a shift's offset days, and ErmittleSchichtenDerGruppeGueltigAm uses it, together with the
 * active flag and validity range, to list the shifts that apply to a group on a given day.
 */
using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace EvroLor.CommonDatabase
{
    public class SchichtDB : GruppeKontextDB
    {
        public static ObservableCollection<Zeitprofil> ErmittleNichtZugeordneteZeitprofile(ulong gruppenId)
        {
            ObservableCollection<Zeitprofil> res = new ObservableCollection<Zeitprofil>();
            foreach (Zeitprofil tmp in ErmittleNichtZugeordneteKontexte(gruppenId, KontextTyp.Zeitprofil))
            {
                res.Add(tmp);
            }
            return res;
        }

        public static Schicht ErmittleSchicht(ulong schichtId)
        {
            return (Schicht)ErmittleGruppenkontext(schichtId);
        }

        public static ObservableCollection<Schicht> SchichtenErmitteln(ulong gruppenId)
        {
            ObservableCollection<Schicht> res = new ObservableCollection<Schicht>();
            // Asks the base for the contexts of type Zeitprofil assigned to the group and casts
            // each one to Schicht, so the base must return Schicht objects here.
            foreach (Schicht tmp in ErmittleZugeordneteKontexte(gruppenId, KontextTyp.Zeitprofil))
            {
                res.Add(tmp);
            }
            return res;
        }

        /// <summary>
        /// Copies the profiles into an IKontext collection and assigns them all to the group in one
        /// base call, with the same dates, colours, offset and priority; the id list the base
        /// returns is passed on unchanged.
        /// </summary>
        public static List<ulong> SchichtenErstellen(
            ulong            gruppenId,
            ObservableCollection<Zeitprofil> zeitprofile,
            DateTimeOffset von,
            DateTimeOffset? bis,
            bool             aktiv,
            int?             vFarbe,
            int?             hFarbe,
            int              versatzAmEnde,
            int prioritaet)
        {
            ObservableCollection<IKontext> kontexte = new ObservableCollection<IKontext>();
            foreach (Zeitprofil zp in zeitprofile)
            {
                kontexte.Add(zp);
            }

            return KontexteGruppeZuordnen(gruppenId, kontexte, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
        }

        public static List<ulong> SchichtErstellen(
            ulong gruppenId,
            Zeitprofil zeitprofil,
            DateTimeOffset von,
            DateTimeOffset? bis,
            bool aktiv,
            int? vFarbe,
            int? hFarbe,
            int versatzAmEnde,
            int prioritaet)
        {
            ObservableCollection<IKontext> kontexte = new ObservableCollection<IKontext>();
            kontexte.Add(zeitprofil);

            return KontexteGruppeZuordnen(gruppenId, kontexte, von, bis, aktiv, vFarbe, hFarbe, versatzAmEnde, prioritaet);
        }

        public static bool SchichtenLoeschen(ObservableCollection<Schicht> schichten)
        {
            ObservableCollection<IGruppenKontext> zp = new ObservableCollection<IGruppenKontext>();
            foreach (Schicht tmp in schichten)
            {
                zp.Add(tmp);
            }
            return GruppenkontexteLoeschen(zp);
        }

        public static bool SchichtLoeschen(ulong schichtId)
        {
            return GruppenkontextLoeschen(schichtId);
        }

        public static bool SchichtLoeschen(Schicht schicht)
        {
            return GruppenkontextLoeschen(schicht.Id);
        }

        public static bool SchichtAendern(Schicht schicht)
        {
            return GruppenkontextAendern(schicht);
        }

        public static ObservableCollection<Schicht> SchichtenDesZeitprofilsErmitteln(Zeitprofil zp)
        {
            ObservableCollection<Schicht> res = new ObservableCollection<Schicht>();
            foreach (Schicht tmp in ErmittleGruppenkontexte(zp))
            {
                res.Add(tmp);
            }

            return res;
        }

        public static ObservableCollection<Schicht> SchichtenErmitteln(bool auchGeloeschte)
        {
            ObservableCollection<Schicht> res = new ObservableCollection<Schicht>();
            foreach (Schicht tmp in ErmittleZugeordneteKontexte(KontextTyp.Zeitprofil, auchGeloeschte))
            {
                res.Add(tmp);
            }
            return res;
        }

        /// <summary>
        /// A shift with VersatzAmEnde above 0 runs in cycles of 7 + VersatzAmEnde days counted from
        /// GueltigVon. The first 7 days of each cycle are working days, and the rest are offset
        /// days, for which this returns true. Example with VersatzAmEnde 3: t 8 days after
        /// GueltigVon gives 8 % 10 = 8, an offset day, so true; 12 days gives 2, so false. Whole
        /// days come from truncating TotalDays, and a t before GueltigVon gives a negative
        /// remainder and so false.
        /// </summary>
        public static bool IstTagImSchichtVersatz(Schicht schicht, DateTimeOffset t)
        {
            bool ret = false;
            if (schicht.VersatzAmEnde > 0)
            {
                TimeSpan diff = t - schicht.GueltigVon;
                int mod = (int)diff.TotalDays % (schicht.VersatzAmEnde + 7);
                if (mod < 7 || mod == schicht.VersatzAmEnde + 7)
                {
                    ret =  false;
                }
                else
                {
                    ret =  true;
                }
            }
            return ret;
        }

        public static ObservableCollection<Schicht> ErmittleSchichtenDerGruppeGueltigAm(ulong gruppeId, DateTime tagesdatum)
        {
            ObservableCollection<Schicht> res = new   ObservableCollection<Schicht>();
            foreach (Schicht s in SchichtenErmitteln(gruppeId))
            {
                // Rebuilds the date and time of tagesdatum with this shift's own UTC offset, so
                // the comparisons below read the day in the shift's offset whatever tagesdatum's
                // Kind is.
                DateTimeOffset tageszeitpunkt = new DateTimeOffset(tagesdatum.Year, tagesdatum.Month, tagesdatum.Day, tagesdatum.Hour, tagesdatum.Minute, tagesdatum.Second, tagesdatum.Millisecond, s.GueltigVon.Offset);
                // A shift is included when it is active, has started by that moment and has no end
                // or an end at or after it. The day must also not be one of its offset days.
                // GueltigBis is inclusive.
                if (s.Aktiv  && s.GueltigVon <= tageszeitpunkt  )
                {
                    if (s.GueltigBis != null) 
                    {
                        if (!(s.GueltigBis.Value >= tageszeitpunkt))
                        {
                            continue;
                        } 
                    }
                    if ( !IstTagImSchichtVersatz(s,tageszeitpunkt))
                    {
                        res.Add(s);
                    }
                }
            }
            return res;
        }







    }
}
