using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Evrolor.Common.Core;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Exceptions;
using EvroLor.CommonDatabase;
using ApplicationException = Evrolor.Zeiterfassung.Data.Exceptions.ApplicationException;


namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Service für Zeitprofile
    /// </summary>
    public class ZeitprofilService
    {
        /// <summary>
        /// Prüft ob ein Zeitprofil keiner Zuordnung unterliegt und gelöscht werden darf
        /// </summary>
        private static bool DarfZeitprofilGeloeschtWerden( ulong zpId )
        {
            bool result = true;

            // A profile may be deleted only when its ID is not in the list of profiles that have
            // an assignment.
            foreach( ulong zpWithSchicht in ZeitprofilDB.ErmittleZeitprofileMitZuordnung() )
            {
                if( zpId == zpWithSchicht )
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Erstellt oder aendert ein Zeitprofil
        /// </summary>
        public static ulong ZeitprofilErstellenAendern( Zeitprofil zeitprofil )
        {
            // Prüfen ob Zeitprofil bereits in der DB mit dem gleichen Namen und einer anderen Id vorhanden ist.
            ObservableCollection<Zeitprofil> zeitList = ZeitprofilDB.ErmittleAlleZeitprofile( false );
            foreach( Zeitprofil zeitProf in zeitList )
            {
                // The name comparison is case-sensitive and includes deleted profiles. The check
                // ignores the profile's own ID, so a save that keeps the same name passes.
                if( zeitprofil.ZeitprofilId != zeitProf.ZeitprofilId && zeitprofil.Bezeichnung.Equals( zeitProf.Bezeichnung ) )
                {
                    // The exception text is a resource key and not display text.
                    throw new ApplicationException( "FehlerZeitprofilDoppelteBezeichnung" );
                }
            }

            return ZeitprofilDB.ZeitprofilErstellenAendern(zeitprofil);
        }

        /// <summary>
        /// Löscht ein Zeitprofil
        /// </summary>
        public static ulong ZeitprofilLoeschen( ulong zeitprofilId )
        {
            // Prüfen ob Zeitprofil mit Gruppe verknüpft ist, da sonst eine Exception geworfen werden muss.
            if( DarfZeitprofilGeloeschtWerden( zeitprofilId ) == false )
            {
                Zeitprofil temp = ZeitprofilDB.ErmittleZeitprofil(zeitprofilId);
                // The profile is loaded only to put its name into the error message.
                throw new ApplicationException( "MsgZeitprofilNichtLoeschbar", temp.Bezeichnung.ToString() );
            }

            return ZeitprofilDB.ZeitprofilLoeschen( zeitprofilId );
        }

        /// <summary>
        /// Ermittelt ALLE Zeitprofile
        /// </summary>
        public static ObservableCollection<Zeitprofil> ErmittleAlleZeitprofile(bool AuchGeloeschte = false)
        {
            return ZeitprofilDB.ErmittleAlleZeitprofile(AuchGeloeschte);
        }

        /// <summary>
        /// Gibt diejenigen Zeitprofile, auf welche die Suchkriterien zutreffen
        /// </summary>
        public static ObservableCollection<Zeitprofil> ErmittleZeitprofile(ZeitprofilSuchkriterien sk, bool AuchGeloeschte = false)
        {
            ObservableCollection<Zeitprofil> zeitProfile = new ObservableCollection<Zeitprofil>();
            foreach (Zeitprofil actZeitProfil in ZeitprofilDB.ErmittleAlleZeitprofile(AuchGeloeschte))
            {
                Boolean addToCollections = false;

                // sk.Text must not be null. Outside NurInBezeichnung, Kommentar and
                // Kurzbezeichnung must not be null either.
                if (sk.NurInBezeichnung)
                {
                    if (actZeitProfil.Bezeichnung.Contains(sk.Text))
                        addToCollections = true;
                }
                else
                {
                    if (actZeitProfil.Bezeichnung.Contains(sk.Text) ||
                        actZeitProfil.Kommentar.Contains(sk.Text) ||
                        actZeitProfil.Kurzbezeichnung.Contains(sk.Text))
                        addToCollections = true;
                }

                // A Dauer bound of zero or less means that bound is not used.
                if (addToCollections && sk.VonDauer > 0)
                {
                    // VonDauer angegeben
                    if (actZeitProfil.Dauer != null)    // NULL darf nicht herausgefiltert werden
                    {
                        if (actZeitProfil.Dauer < sk.VonDauer)
                            addToCollections = false;
                    }
                }

                if (addToCollections && sk.BisDauer > 0)
                {
                    // BisDauer angegeben
                    if (actZeitProfil.Dauer != null)    // NULL darf nicht herausgefiltert werden
                    {
                        // BisDauer is an exclusive upper bound, while VonDauer is an inclusive
                        // lower bound.
                        if (actZeitProfil.Dauer >= sk.BisDauer)
                            addToCollections = false;
                    }
                }

                if (addToCollections && (sk.Status != ZeitprofilStatus.All))
                {
                    // Status ist gewünscht
                    if (sk.Status == ZeitprofilStatus.Active)
                    {
                        if (!actZeitProfil.Aktiv)
                            addToCollections = false;
                    }
                    else if (sk.Status == ZeitprofilStatus.Inactive)
                    {
                        if (actZeitProfil.Aktiv)
                            addToCollections = false;
                    }
                }


                if (addToCollections)
                {
                    zeitProfile.Add(actZeitProfil);
                }
            }
            return zeitProfile;
        }

        /// <summary>
        /// Ermittelt ein Zeitprofil
        /// </summary>
        public static Zeitprofil ErmittleZeitprofil( ulong zpId )
        {
            Zeitprofil zeitprofil = null;

            // Prüfung ob es hier um ein Standard-Zeitprofil geht
            if( zpId > 0 )
            {
                zeitprofil = ZeitprofilDB.ErmittleZeitprofil(zpId);
            }
            else
            {
                zeitprofil = ZeitprofilDB.ErmittleStandardZeitprofil();
            }

            return zeitprofil;
        }

        /// <summary>
        /// Leiert DateTime.Now(auf 00:00 Uhr gesetzr) wenn es ein neue Zeitprofile erstellt werden,
        /// sonst wird ein datum aus Datatabase, der von user angegeben wurde, genomme und das Zeit wird 
        /// auf 00:00 gesetzt.
        /// </summary>
        public static DateTime GetStandardDatumTeilDesZeitprofils()
        {
            return ZeitprofilDB.GetStandardDatumTeilDesZeitprofils();
        }

        /// <summary>
        /// Ermittelt die Mitarbeiter, die dem Zeitprofil zugeordnet sind
        /// </summary>
        public static List<Mitarbeiter> MitarbeiterDesZeitprofilsErmitteln( Zeitprofil zp )
        {
            List<Mitarbeiter> zugeordneteMitarbeiter = new List<Mitarbeiter>();

            foreach( Schicht schicht in SchichtDB.SchichtenDesZeitprofilsErmitteln( zp ) )
            {
                foreach( GruppenMitarbeiter mitarbeiter in GruppenService.ErmittleZugeordneteMitarbeiter(schicht.GruppeId) )
                {
                    // An employee who is in several groups of the profile is added only once,
                    // matched by ID.
                    if( zugeordneteMitarbeiter.Exists( m => m.ID == mitarbeiter.ID ) == false )
                    {
                        zugeordneteMitarbeiter.Add( mitarbeiter );
                    }
                }
            }

            return zugeordneteMitarbeiter;
        }
    }
}
