using System;
using System.Collections.Generic;

using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using Evrolor.Common;
using Evrolor.Common.Core;
using EvroLor.CommonDatabase;
using EvroLor.UserManagement;
using OrganisationalUnit = EvroLor.UserManagement.OrganisationalUnit;

namespace QuavaTor.Businnes.Service
{
	/// <summary>
	/// Keeps the precomputed table of each employee's daily work time in step with GlobalCache,
	/// which holds whether it is off, whether it is filled, and the covered range from
	/// ShadowTabelleStartDate up to, but not including, ShadowTabelleEndDate.
	/// </summary>
	public class WorkDaysShadowService
	{
		/// <summary>
		/// Fills the work days shadow table.
		/// </summary>
		public static void FillWorkDaysShadowTable( ref bool IsProgressCancel, Object sender = null, StringHashMap parameter = null )
		{
			//Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return;// Tabelle ist komplett ausgeschaltet
			}

			DateTime neueStartDatum;
			DateTime neueEndDatum;

			//Bestimmung neuen Zeitraum
			if( GlobalCache.Instance.IsShadowTabelleAktiviert )
			{
				// When the table is already filled, only the days from the old end date onward are
				// added, so existing rows are not written twice.
				neueStartDatum = GlobalCache.Instance.ShadowTabelleEndDate;
				// The start and end dates are swapped here on purpose: neueEndDatum holds the old
				// start date, and it is stored back as the start date further down.
				neueEndDatum = GlobalCache.Instance.ShadowTabelleStartDate;
			}
			else
			{
				// On a first fill, the table starts on January 1 of the year before
				// GetErsteJahrWannVerwendetUM.
				neueStartDatum = new DateTime( GlobalService.GetErsteJahrWannVerwendetUM() - 1, 1, 1 );
				neueEndDatum = neueStartDatum;
			}

			// The end is the first day of the current month plus anzahlMonateInShadowTabelle + 1
			// months. For example, with today in March 2024 and 24 months, the fill runs up to 1
			// April 2026, exclusive.
			DateTime neueEndDatum2ndStep = new DateTime( DateTime.Now.Year, DateTime.Now.Month, 1 ).AddMonths(GlobalCache.Instance.anzahlMonateInShadowTabelle+1);

			// Mitarbietervorbereitung
			List<Mitarbeiter> alleMitarbeiter = MitarbeiterService.GetAllMitarbeiters();

			// Mitarbeiterinterator
			int prograssCount = 0, percent;
			foreach( Mitarbeiter mitarbeiter in alleMitarbeiter )
			{
				// Progress is reported only when a sender is given. In that case, parameter must
				// hold the message key and sender must be a BackgroundWorker.
				if( sender != null )
				{
					// Progressfortschritt bestimmen
					prograssCount++;
					// Dividing by Count + 1 keeps the value below 100 until the loop is done. For
					// example, 3 of 3 employees gives round(3 / 4 * 100) = 75.
					percent = (int)Math.Round( ( ( (decimal)prograssCount ) / ( alleMitarbeiter.Count + 1 ) ) * 100, 0 );

					// Vorbereitung Parameter
					StringHashMap progressChangeParameter = new StringHashMap();

					// Annzahl im Progress
					string progressMesg;
					// The message is a format string whose {0} is replaced by the employee's full
					// name.
					progressMesg = (string)parameter.Value( "ProgressMsgHistorischeArbeitMitarbeiterWerdenBerechnet" );
					progressMesg = string.Format( progressMesg, mitarbeiter.FullName );
					progressChangeParameter.Add( "header", progressMesg );

					// Progress aktuallisieren
					( sender as System.ComponentModel.BackgroundWorker ).ReportProgress( percent, progressChangeParameter );

					// Pruefen ob abgebrochen werden soll
					if( IsProgressCancel )
					{
						// After a cancel, the rows already added in this run are removed and the
						// range parameters below are not saved.
						for( int i = 0; i < prograssCount - 1; i++ )
						{
							RemoveFromWorkDaysShadowTable( alleMitarbeiter[i].ID, neueStartDatum, neueEndDatum2ndStep );
						}
						return;
					}
				}

				// AddToWorkDaysShadowTable treats the end date as exclusive.
				AddToWorkDaysShadowTable( mitarbeiter.ID, neueStartDatum, neueEndDatum2ndStep );
			}

			// The settings are saved before GlobalCache is updated. LoadShadovTableParameters
			// reads them back in the round-trip "s" format.
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabellePreCalculated ), "true" );
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleStartDate ), neueEndDatum.ToString( "s" ) );
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleEndDate ), neueEndDatum2ndStep.ToString( "s" ) );

			// Setzen der neuen Parameter
			GlobalCache.Instance.ShadowTabelleEndDate = neueEndDatum2ndStep;
			// The start date is set only on a first fill. A later extension keeps the original
			// start.
			if( GlobalCache.Instance.IsShadowTabelleAktiviert == false )
			{
				GlobalCache.Instance.ShadowTabelleStartDate = neueStartDatum;
			}

			// Markierung das Tabelle vorhanden ist
			GlobalCache.Instance.IsShadowTabelleAktiviert = true;
		}

		/// <summary>
        /// Ermittelt WorkDayShadowData
        /// </summary>
        public static List<WorkDayShadow> ErmittleIsWorkDayData( ulong userId, DateTime startDate, DateTime endDate )
        {
			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return new List<WorkDayShadow>(); // Tabelle ist komplett ausgeschaltet
			}

            return WorkDayShadowDB.ErmittleWorkDayShadowData( userId, startDate, endDate );
        }

        /// <summary>
        /// WorkDayShadow Tabelle erstellen
        /// </summary>
        public static ulong OneWorkDayShadowDataErstellen( ulong userId, WorkDayShadow oneWorkDay )
        {
            return WorkDayShadowDB.OneWorkDayShadowDataErstellen( userId, oneWorkDay );
        }

        /// <summary>
        /// Liefert ob das arbeitzeit in dem gegebenen Tag für Mitarbeiter gefunden wurde
        /// </summary>
        public static WorkDayShadow GetArbeitsZeitUndIsWorkDay( Mitarbeiter mitarbeiter, DateTime tag )
        {
            // The result stays null when neither the shift module nor the historical work time
            // gives a value. Callers then write no row for that day.
            WorkDayShadow result = null;
            Decimal worktime = 0;
            bool isWorktimefindCorrectly = false;

            // Shift data takes precedence. The historical work time is used only when no shift
            // work time was found.
            if (GlobalCache.Instance.IsSchichtenModulAktiv)
            {
	            WorktimeInfo worktimeInfo = MitarbeiterService.GetWorktime( tag, mitarbeiter );
	            if (worktimeInfo.Worktime.HasValue)
	            {
		            // Arbeitsstunden
		            worktime = worktimeInfo.Worktime.Value;

		            // Gruppenname
		            if (worktimeInfo.Schichten.Count > 0)
		            {
			            // This sets the group name on the first shift so that it is stored in the
			            // row.
			            worktimeInfo.Schichten[0].GruppeName = Facade.Instance.GetGruppe( worktimeInfo.Schichten[0].GruppeId ).Bezeichnung;
		            }

		            // Regsitrierung
		            result = worktimeInfo.Schichten.Count > 0
			            ? new WorkDayShadow( mitarbeiter.ID, tag, (int)worktime, worktimeInfo.Schichten[0] )
			            : new WorkDayShadow( mitarbeiter.ID, tag, (int)worktime );

		            // Markierung um Alternativ rechnungg auszuschliessen
		            isWorktimefindCorrectly = true;
	            }
            }

			// Normale historische Arbeitzeit
			if( !isWorktimefindCorrectly && mitarbeiter.IstHistorischeArbeitszeitAktiv )
            {
                int? dbWorktime = WorkDaysService.ErmittleArbeitszeitFuerTagUndMitarbeiter( mitarbeiter.ID, tag );
                worktime = dbWorktime.HasValue ? dbWorktime.Value : 0;
                result = new WorkDayShadow( mitarbeiter.ID, tag, (int)worktime );
            }

            return result;
        }

        /// <summary>
        /// Liefert ob das ein Arbeitstag für Mitarbeiter gegebenen Tag gefunden wurde
        /// </summary>
        public static bool? GetIsUserWorkDay( ulong absenceUserId, DateTime tag )
        {
            // The value is returned only as true or false, never as null.
            bool? result = false;
            Decimal worktime = 0;

            // Only the basic employee data is loaded, so the ID and context fields are set here by
            // hand before they are used for the work time lookup.
            Mitarbeiter mitarbeiter = MitarbeiterService.GetMitarbeiter( absenceUserId, false, false, false );
            mitarbeiter.ID = absenceUserId;
            mitarbeiter.KtxId = absenceUserId;
            mitarbeiter.KtxTyp = KontextTyp.Mitarbeiter;
            bool isWorktimefindCorrectly = false;

            if( GlobalCache.Instance.IsSchichtenModulAktiv )
            {
				// Bestimmung ob es ein Arbeitstag in Schicht Modul ist
				decimal? decWorktime = null;
	            decWorktime = MitarbeiterService.GetWorktime( tag, mitarbeiter ).Worktime;
	            if (decWorktime.HasValue)
	            {
		            worktime = decWorktime.Value;
		            // A shift work time of zero counts as a day off.
		            result = ( worktime > 0 );

		            // Markierung um Alternativ rechnungg auszuschliessen
		            isWorktimefindCorrectly = true;
	            }
            }


			// Bestimmung ob es ein Arbeitstag in hxZeit Modul ist
			if ( !isWorktimefindCorrectly )
			{
				// Without historical work time, the answer comes from the weekday rule of the
				// absence user.
				if( mitarbeiter.IstHistorischeArbeitszeitAktiv )
	            {
	                // Historische ARbeitszeit
	                int? intArbeitstag = WorkDaysService.ErmittleArbeitszeitFuerTagUndMitarbeiter( absenceUserId, tag );
	                worktime = intArbeitstag.HasValue ? intArbeitstag.Value : 0;
	                result = worktime > 0;
	            }
	            else
	            {
	                // Absence
	                result = mitarbeiter.AbsUser.IsWorkDay( tag.DayOfWeek );
	            }
			}

            return result;
        }

		/// <summary>
		/// Deletes all revord of the Shadow Tabelle
		/// </summary>
		public static void DeleteAllRecord()
		{
			// When the table is off, nothing is deleted and the settings are left as they are.
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return;// Tabelle ist komplett ausgeschaltet
			}

            // Tabellemarkierung das Tabelle ungültig ist
            GlobalCache.Instance.IsShadowTabelleAktiviert = false;

			// alles löschen
			WorkDayShadowDB.DeleteAllRecord();

			// After this reset, the empty start and end dates fail to parse in
			// LoadShadovTableParameters, which falls back to today.
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabellePreCalculated ), "false" );
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleStartDate ), "" );
			Facade.Instance.SetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleEndDate ), "" );
		}

		/// <summary>
		/// Fuegt Mitarbeiter zu der Workday Shadow Tabelle hinzu
		/// </summary>
		private static void AddToWorkDaysShadowTable( ulong userId, DateTime startDatum, DateTime endDatum )
		{
			Mitarbeiter mitarbeiter = MitarbeiterService.GetMitarbeiter( userId, false, false, false );
			mitarbeiter.ID = userId;
			mitarbeiter.KtxId = userId;
			mitarbeiter.KtxTyp = KontextTyp.Mitarbeiter;

			WorkDayShadow result;;
			// The end date is exclusive. If startDatum is not earlier than endDatum, no row is
			// written.
			for( DateTime worknDate = startDatum; worknDate < endDatum; worknDate = worknDate.AddDays( 1 ) )
			{
				result = GetArbeitsZeitUndIsWorkDay( mitarbeiter, worknDate );
				if( result != null )
				{
					OneWorkDayShadowDataErstellen( userId, result );
				}
			}
		}

		/// <summary>
		/// User aktualisierung in der Shadow Table
		/// </summary>
		public static void AddToWorkDaysShadowTableFull( ulong userId )
		{
			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return;// Tabelle ist komplett ausgeschaltet
			}

			DateTime startDatum = GlobalCache.Instance.ShadowTabelleStartDate;
			DateTime endDatum = GlobalCache.Instance.ShadowTabelleEndDate;

			// This adds rows without removing old ones first, so calling it for a user who is
			// already in the table repeats their days.
			AddToWorkDaysShadowTable( userId, startDatum, endDatum );
        }

		/// <summary>
		/// Entfert einem User aus der ShadowTabelle für die gegebenen Zeitraum
		/// </summary>
		public static void RemoveFromWorkDaysShadowTable( ulong userId, DateTime startDatum, DateTime endDatum )
		{
			WorkDayShadowDB.RemoveFromWorkDaysShadowTable( userId, startDatum, endDatum );
		}

		/// <summary>
		/// Updatet tage in einem User in den Globalenzeitraum der Shadow Tabelle
		/// </summary>
		public static void UpdateWorkDaysShadowTable( ulong userId)
		{
			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.IsShadowTabelleAktiviert == false )
			{
				// This checks IsShadowTabelleAktiviert and not ShadowTabelleIsOFF, so nothing
				// happens until a fill has run.
				return;// Tabelle ist nicht vorkalkuliert
			}

			DateTime startDatum = GlobalCache.Instance.ShadowTabelleStartDate;
			DateTime endDatum = GlobalCache.Instance.ShadowTabelleEndDate;
			// The old rows of the range are removed before they are rebuilt, so each day ends up
			// with a single row.
			RemoveFromWorkDaysShadowTable(userId, startDatum, endDatum);
			AddToWorkDaysShadowTable(userId, startDatum, endDatum);
		}

		/// <summary>
		/// Bei Spaltenaenderung von UMGlobaleEinstellungen
		/// </summary>
		public static void UMGlobalEinstelungenUpdateWorkDaysShadowTable()
		{
			// urspruengliche Daten in der ShodowTabelle löschen
			DeleteAllRecord();
		}

		/// <summary>
		/// Shadow Tabellekalkulation auf Abteilungsbasis
		/// </summary>
		public static void ZEAbteilungUpdateWorkDaysShadowTable( int unitId )
		{
			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return;// Tabelle ist komplett ausgeschaltet
			}

			// Unitbestmmung
			AbsenceOrganisationalUnit orgUnit = (AbsenceOrganisationalUnit)AbteilungService.GetAuthOrgUnits( true ).GetOrganisationalUnitByIDInTrees( unitId );

			// Rekursiver Tabellenkalkulaiton
			ZERecursiveUpdateShadowTable( orgUnit );
		}

		/// <summary>
		/// Rekursiver Tabellenkalkulaiton
		/// </summary>
		private static void ZERecursiveUpdateShadowTable( OrganisationalUnit orgUnit)
		{
			// Alle Subeinheiten Bestimmen
			foreach( OrganisationalUnit actOrgUnit in orgUnit.OrganisationalUnits )
			{
				// Rekursiver Aufruf von Subeinheiten
				ZERecursiveUpdateShadowTable( actOrgUnit );
			}

			// Alle Mitarbeiter von dieser Unit Ermitteln
			foreach( Mitarbeiter actMitarbeiter in MitarbeiterService.GetMitarbeiterListeMitEinstelungen( orgUnit.ID, true ) )
			{
				// Alias-Mitarbeiter ueberspringen um jede User nur eine mal zu holen
				if( !actMitarbeiter.IsAlias )
				{
					// Neurerstellung der User Tage Cache.
					UpdateWorkDaysShadowTable(actMitarbeiter.ID);
				}
			}
		}

		/// <summary>
		/// Pruefung ob die Shadow Tabelle leer ist
		/// </summary>
		private static bool IstShadowTabelleLeer()
		{
			return WorkDayShadowDB.IsShadowTableEmpty();
		}

        /// <summary>
        /// Pruefung ob die Prekalkulation der Shadow Tabelle notwendig ist.
        /// </summary>
        public static bool IsNeedShadowTabelleKalkulation()
        {
            bool isNeedShadowTabelleKalkulation = false;


			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return isNeedShadowTabelleKalkulation;
			}

			// Pruefung ob die Shadow Tabelle uberhaupt vorkalkulaiert wurde
			if( GlobalCache.Instance.IsShadowTabelleAktiviert )
			{
				// pruefung ob die prekalkulierte Zeitlaenge kleiner gleich der benötigten Zeitraum
                int endDantePlusZwischenErgebnis = GlobalCache.Instance.ShadowTabelleEndDate.Year - DateTime.Now.Year;
                endDantePlusZwischenErgebnis *= 12;
                int beidenMonateAbzug = GlobalCache.Instance.ShadowTabelleEndDate.Month - DateTime.Now.Month;
                endDantePlusZwischenErgebnis = endDantePlusZwischenErgebnis + beidenMonateAbzug - 1;


                // A new calculation is needed once fewer months remain than
                // anzahlMonateInShadowTabelle.
                if( GlobalCache.Instance.anzahlMonateInShadowTabelle > endDantePlusZwischenErgebnis )
				{
                    isNeedShadowTabelleKalkulation = true;
                }
			}
			else
			{
				// nicht kalkuliert
				isNeedShadowTabelleKalkulation = true;
			}

            return isNeedShadowTabelleKalkulation;
        }

		/// <summary>
		/// Pruefung ob die Prekalkulation der Shadow Tabelle geloescht wurde.
		/// </summary>
		public static bool IsShadowTabelleLeer()
		{
			bool result = false;


			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return result;
			}

			// Pruefung ob die Shadow Tabelle uberhaupt vorkalkulaiert wurde
			if( GlobalCache.Instance.IsShadowTabelleAktiviert )
			{
				// pruefung ob die prekalkulierte Zeitlaenge kleiner gleich der benötigten Zeitraum
				int endDantePlusZwischenErgebnis = GlobalCache.Instance.ShadowTabelleEndDate.Year - DateTime.Now.Year;
				endDantePlusZwischenErgebnis *= 12;
				int beidenMonateAbzug = GlobalCache.Instance.ShadowTabelleEndDate.Month - DateTime.Now.Month;
				endDantePlusZwischenErgebnis = endDantePlusZwischenErgebnis + beidenMonateAbzug - 1;


				// The table counts as empty when the interval is not positive or the end date is
				// at most one month ahead.
				if( GlobalCache.Instance.anzahlMonateInShadowTabelle <= 0 || endDantePlusZwischenErgebnis <= 0)
				{
					result = true;
				}
			}
			else
			{
				// nicht kalkuliert
				result = true;
			}

			return result;
		}

		/// <summary>
		/// Pruefung ob die Shadow Tabelle nicht voll ist.
		/// </summary>
		public static bool IsShadowTabelleNichtVoll()
		{
			bool result = false;

            // This returns null when the table is off or not filled, and in that case the table is
            // not reported as "not full".
            int? anzahlEmptyMonate = ShadowTabelleAnzahlMonateIstLeer();
			if (anzahlEmptyMonate.HasValue && anzahlEmptyMonate.Value > 0)
			{
                return true;
            }

			return result;
		}

		/// <summary>
		/// liefert AnzahlMonate vom Leerzustand
		/// </summary>
		public static Int32? ShadowTabelleAnzahlMonateIstLeer()
		{
            Int32? result = null;


			// Pruefen ob die Shadow Tabelle uberhaupt verwendet werden soll
			if( GlobalCache.Instance.ShadowTabelleIsOFF )
			{
				return result;
			}

			// Pruefung ob die Shadow Tabelle uberhaupt vorkalkulaiert wurde
			if( GlobalCache.Instance.IsShadowTabelleAktiviert )
			{
				// pruefung ob die prekalkulierte Zeitlaenge kleiner gleich der benötigten Zeitraum
                int endDantePlusZwischenErgebnis = GlobalCache.Instance.ShadowTabelleEndDate.Year - DateTime.Now.Year;
                endDantePlusZwischenErgebnis *= 12;
                int beidenMonateAbzug = GlobalCache.Instance.ShadowTabelleEndDate.Month - DateTime.Now.Month;
                endDantePlusZwischenErgebnis = endDantePlusZwischenErgebnis + beidenMonateAbzug - 1;


				// The result is the number of missing months. It is zero or negative when the
				// table reaches far enough.
				result = GlobalCache.Instance.anzahlMonateInShadowTabelle - endDantePlusZwischenErgebnis;
			}

			return result;
		}

		/// <summary>
		/// Initialisierung des Modules
		/// </summary>
		public static void LoadShadovTableParameters()
		{
            // Ausschaltvariable ShadowTabelle
            if( Facade.Instance.GetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleIsOFF ), true ) == "1" )
            {
                // Shadow Tabelle ist OFF
                GlobalCache.Instance.ShadowTabelleIsOFF = true;
            }
            else
            {
                // Shadow Tabelle ist eingeschaltet
                GlobalCache.Instance.ShadowTabelleIsOFF = false;
            }

            // Shadowtabelle ist vorkalkulaiert
			bool boolTemp;
			// If the value cannot be parsed, boolTemp is false, so the table is treated as not
			// filled.
			bool.TryParse( EinstellungenService.GetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabellePreCalculated ), true ), out boolTemp );
			GlobalCache.Instance.IsShadowTabelleAktiviert = boolTemp;

			// Anzal Monate
			string stringTemp;
			int intTemp;
			// An unreadable interval clears the whole table and uses 24 months instead.
			if (!int.TryParse(EinstellungenService.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ShadowTabelleInterval), true), out intTemp))
            {
                // DeleteAllRecord returns at once when ShadowTabelleIsOFF is set, which happens
                // earlier in this method.
                DeleteAllRecord();
                GlobalCache.Instance.anzahlMonateInShadowTabelle = 24; // default
            }
            else
            {
				GlobalCache.Instance.anzahlMonateInShadowTabelle = intTemp;
			}

			// Startdatum
			stringTemp = EinstellungenService.GetGlobalParameter( EnumUtil.Description( UM4GlobaleEinstellung.ShadowTabelleStartDate ), true );
			DateTime dateTimeTemp;
			// A missing or unreadable start date also clears the table. The same applies to the
			// end date below.
			if( string.IsNullOrWhiteSpace( stringTemp ) || !DateTime.TryParse( stringTemp, out dateTimeTemp ) )
			{
                DeleteAllRecord();
                GlobalCache.Instance.ShadowTabelleStartDate = DateTime.Now.Date;
            }
			else
			{
				GlobalCache.Instance.ShadowTabelleStartDate = dateTimeTemp;
			}

			// Enddatum
            stringTemp = EinstellungenService.GetGlobalParameter(EnumUtil.Description(UM4GlobaleEinstellung.ShadowTabelleEndDate), true);
            if (string.IsNullOrWhiteSpace(stringTemp) || !DateTime.TryParse(stringTemp, out dateTimeTemp))
			{
                DeleteAllRecord();
                GlobalCache.Instance.ShadowTabelleEndDate = DateTime.Now.Date;
            }
			else
			{
				GlobalCache.Instance.ShadowTabelleEndDate = dateTimeTemp;
			}
		}
	}
}
