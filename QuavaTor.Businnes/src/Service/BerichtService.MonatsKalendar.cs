using Evrolor.Zeiterfassung.Data;
using EvroLor.Utils;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    public partial class BerichtService
    {
        #region new pdf and xlsx

        /// <summary>
        /// Bericht Monats Kalendar
        /// <br/> [ Monat Bericht aller Mitarbeiter für Anwesenheitstunden, Abwesenheitstunden, Absolvierbare Sollstunden, Absolvierte Sollstunden ]
        /// </summary>
        private static StringHashMap BerichtMonatsKalendar(StringHashMap berichtParameter, StringHashMap i18N, string lang)
        {
            var berichtstyle = (BerichteFileTyp)berichtParameter.Value("BerichteFileTyp");

            //wenn checkbox disple Org wählen --> Mitarbeiter sind vorsortiert!!! nicht erneutes sortieren
            if ((bool)berichtParameter.Value("chkDisplayOrgUnits") == false)
            {
                // Sorting applies only when staff are not grouped by organisational unit; grouped
                // input keeps its order. The list is replaced with a new sorted collection, not
                // sorted in place.
                var mitarbeiters = (ObservableCollection<Mitarbeiter>)berichtParameter.Value("Mitarbeiter"); // sortiert nach FullName2
                mitarbeiters = new ObservableCollection<Mitarbeiter>(mitarbeiters.OrderBy(m => m.FullName2));
                // Remove precedes Add so the key is never added twice.
                berichtParameter.Remove("Mitarbeiter");
                berichtParameter.Add("Mitarbeiter", mitarbeiters);
            }

            // The culture is built from lang before dispatch and throws if lang names no known
            // culture.
            var _dataLang = new CultureInfo(lang);
            // Any file type other than Excel produces a PDF.
            return berichtstyle == BerichteFileTyp.Excel
                   ? BerichtMonatsKalendar_xls(berichtParameter, i18N, _dataLang)
                   : BerichtMonatsKalendar_pdf(berichtParameter, i18N, _dataLang);
        }
        #endregion
    }
}
