/*
 * Reads and stores the time-tracking settings for the facade. Global and department settings come
 * through EinstellungenLeser, while automatic break deductions and surcharges go straight to
 * EinstellungenDB and ZuschlagDB. Break rules come in two sets, standard and for young workers.
 * Each set is addressed by a context: id 0 with KontextTyp.Global, or a department id with
 * KontextTyp.Abteilung. Saving a department's break rules writes them first and then removes that
 * department's entry from GlobalCache.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Evrolor.CommonDatabase;
using Evrolor.Zeiterfassung.Data;
using Evrolor.Zeiterfassung.Data.Einstellungen;
using Evrolor.Zeiterfassung.Logic.Service;
using EvroLor.CommonDatabase;
using EvroLor.Utils;

namespace Evrolor.Zeiterfassung.Logic
{
    public partial class SingletonBusinessFacade
    {
        /// <summary>
        /// The global time-tracking settings as stored.
        /// </summary>
        public GlobaleEinstellungen ErmittleGlobaleEinstellungen()
        {
            return EinstellungenLeser.LadeGlobal();
        }

        /// <summary>
        /// The department's own settings as stored (PauseSettingsParent: null takes the break
        /// rules of the department above, true the global ones, false its own).
        /// </summary>
        public AbteilungEinstellungen GetAbteilungEinstellungen(ulong abteilungId)
        {
            // The department id is narrowed from ulong to int for the reader, so the caller must
            // pass an id that fits in an int.
            return EinstellungenLeser.LadeAbteilung((int)abteilungId);
        }

        public List<PausenabzugDefinition> ErmittlePausenGlobalEinstellungStandard()
        {
            // Global break rules belong to no entity, so 0 stands in the id position, together
            // with KontextTyp.Global.
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeStandard(0, KontextTyp.Global);
        }

        public List<PausenabzugDefinition> ErmittlePausenGlobalEinstellungJugendlichen()
        {
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeJugendlichen(0, KontextTyp.Global);
        }

        public List<PausenabzugDefinition> ErmittlePausenAbteilungEinstellungStandard(int abteilungId)
        {
            // The same int id the callers use is widened to ulong, and KontextTyp.Abteilung
            // selects the department context.
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeStandard((ulong)abteilungId, KontextTyp.Abteilung);
        }

        public List<PausenabzugDefinition> ErmittlePausenAbteilungEinstellungJugendlichen(int abteilungId)
        {
            return EinstellungenDB.ErmittleEinstellungAutoPausenabzuegeJugendlichen((ulong)abteilungId, KontextTyp.Abteilung);
        }

        public bool AbteilungEinstellungAutoPausenabzuegeStandardSpeichern(List<PausenabzugDefinition> definitionen, int abteilungId)
        {
            // The list is wrapped in a new ObservableCollection for the save call, and the
            // logged-in user's id goes along with it.
            bool result = EinstellungenDB.EinstellungAutoPausenabzuegeStandardSpeichern(new ObservableCollection<PausenabzugDefinition>(definitionen), (ulong)abteilungId, KontextTyp.Abteilung, AngemeldeterBenutzer.ID);
            // The cache entry is removed after the write, whatever the bool result. An exception
            // from the save skips this step.
            GlobalCache.Instance.AbteilungEntfernen(abteilungId);
            return result;
        }

        public bool AbteilungEinstellungAutoPausenabzuegeJugendlicheSpeichern(List<PausenabzugDefinition> definitionen, int abteilungId)
        {
            bool result = EinstellungenDB.EinstellungAutoPausenabzuegeJugendlicheSpeichern(new ObservableCollection<PausenabzugDefinition>(definitionen), (ulong)abteilungId, KontextTyp.Abteilung, AngemeldeterBenutzer.ID);
            // As for the standard rules, the department is removed from the cache only once the
            // write has returned.
            GlobalCache.Instance.AbteilungEntfernen(abteilungId);
            return result;
        }

        /// <summary>
        /// Sets the surcharge rate of its combination from its date on; 0 percent removes it.
        /// </summary>
        public void SaveZuschlagEinstellungen(Zuschlag zuschlag)
        {
            // No check is done here; the surcharge is passed on to ZuschlagDB unchanged.
            ZuschlagDB.ZuschlagSpeichern(zuschlag);
        }

        public ZuschlagEinstellungen GetZuschlagEinstellungen()
        {
            return ZuschlagDB.ErmittleZuschlaege();
        }
    }
}
