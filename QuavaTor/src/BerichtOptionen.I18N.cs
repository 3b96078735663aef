/*
 * Collects the printable texts for one report kind into a StringHashMap. Each key carries the
 * prefix I18N., and each value is a SuiteI18N lookup, so the report services get strings already
 * in the user's language rather than resource keys. Only the first entry depends on berichtTyp;
 * every other entry is the same for all report kinds.
 */
using Evrolor.Common.Core;
using Evrolor.Suite.Core.Services;
using EvroLor.Utils;

namespace QuavaTor
{
    public partial class BerichtOptionen
    {
        /// <summary>
        /// The texts the reports print (I18N.* keys of the report services), in the user's
        /// language: the report's name under I18N.Bericht, the header and footer labels and the
        /// column titles the report services read.
        /// </summary>
        private StringHashMap GetI18N4Bericht(BerichtTyp berichtTyp)
        {
            StringHashMap i18n = new StringHashMap();
            // The report name takes two steps: the enum value's Description is itself a resource
            // key, and that key is then translated.
            i18n.Add("I18N.Bericht", SuiteI18N.Res(EnumUtil.Description(berichtTyp)));
            i18n.Add("I18N.Programtitle", SuiteI18N.Res("Programtitle"));
            // Most keys are the resource key with I18N. in front; Druckdatum, Seite, SeiteVon, Von
            // and Bis drop the DialogBerichte part of theirs.
            i18n.Add("I18N.Druckdatum", SuiteI18N.Res("DialogBerichteDruckdatum"));
            i18n.Add("I18N.Seite", SuiteI18N.Res("DialogBerichteSeite"));
            i18n.Add("I18N.SeiteVon", SuiteI18N.Res("DialogBerichteSeiteVon"));
            i18n.Add("I18N.Von", SuiteI18N.Res("DialogBerichteVon"));
            i18n.Add("I18N.Bis", SuiteI18N.Res("DialogBerichteBis"));
            i18n.Add("I18N.LblBerichtErstellerDP", SuiteI18N.Res("LblBerichtErstellerDP"));
            i18n.Add("I18N.LblBerichtFooterSeitenzahl", SuiteI18N.Res("LblBerichtFooterSeitenzahl"));
            i18n.Add("I18N.LblPersonalnummer", SuiteI18N.Res("LblPersonalnummer"));
            i18n.Add("I18N.DialogBerichteMitarbeiter", SuiteI18N.Res("DialogBerichteMitarbeiter"));
            i18n.Add("I18N.DialogBerichteUrlaub", SuiteI18N.Res("DialogBerichteUrlaub"));
            i18n.Add("I18N.DialogBerichteMonatsAngang", SuiteI18N.Res("DialogBerichteMonatsAngang"));
            i18n.Add("I18N.DialogBerichteMonatsEnd", SuiteI18N.Res("DialogBerichteMonatsEnd"));
            i18n.Add("I18N.DialogJahresBerichteLegende", SuiteI18N.Res("DialogJahresBerichteLegende"));
            i18n.Add("I18N.DialogJahresBerichteFeiertage", SuiteI18N.Res("DialogJahresBerichteFeiertage"));
            i18n.Add("I18N.DialogJahresBerichteFerientermine", SuiteI18N.Res("DialogJahresBerichteFerientermine"));
            return i18n;
        }
    }
}
