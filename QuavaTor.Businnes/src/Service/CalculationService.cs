/*
 * Reads pending calculation jobs and collapses them to one job per user and type. Jobs of type
 * `Zuschlag` then trigger a rebuild of that user's work-days shadow table. A failure for one user
 * is logged and does not stop the others. Afterwards the processed jobs are deleted up to the
 * highest remaining job id.
 */
using EvroLor.Utils.Calculation;
using EvroLor.Utils.Data.BL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavaTor.Businnes.Service
{
    /// <summary>
    /// Summary description for CalculationService
    /// </summary>
    public class CalculationService
    {

        public static List<CalculationWork> GetAllOpenCalculationWorks()
        {
            return GetAllCalculationWorks(CalculationWorkStatus.Open);
        }

        /// <summary>
        /// Methode läd von der CacheUpdate Tabelle alle Werte und gibt 
        /// nur die unteschiedlichen zurück.
        /// </summary>
        public static List<CalculationWork> GetAllCalculationWorks(CalculationWorkStatus status)
        {
            // Each job read here is compared against the jobs already kept, so the cost grows with
            // the square of the job count.
            List<CalculationWork> temp = CalculationManager.GetAllCalculationWorks(status);
            List<CalculationWork> retWorks = new List<CalculationWork>();
            bool found;
            foreach (CalculationWork work in temp)
            {
                found = false;
                foreach (CalculationWork retwork in retWorks)
                {
                    // A later job with the same user and type is merged into the first kept job
                    // and is then dropped. For example, starts of 5 and 3 merge to 3.
                    if (work.userid == retwork.userid && work.typ == retwork.typ)
                    {
                        // A null start wins over any date. Once the kept start is null,
                        // `work.start < null` is false, so it stays null.
                        if (work.start != null)
                        {
                            if (work.start != null && work.start < retwork.start)
                            {
                                retwork.start = work.start;
                            }
                        }
                        else
                        {
                            retwork.start = null;
                        }
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    // Only the kept, first-seen job receives its display string.
                    work.typString = "CalculationTyp-" + work.typ.ToString();
                    retWorks.Add(work);
                }

            }

            return retWorks;
        }

        public static void UpdateMitarbeiterCacheMitWorks()
        {
            List<CalculationWork> works = GetAllOpenCalculationWorks();
            // The early return also matters below, because `Max` on an empty list would throw.
            if (works.Count == 0)
            {
                return;
            }

            foreach (CalculationWork work in works)
            {
                try
                {
                    switch (work.typ)
                    {
                        // Other job types are read and deleted without any processing.
                        case (int)CalculationTyp.Zuschlag:
                            WorkDaysShadowService.UpdateWorkDaysShadowTable(work.userid);
                            break;

                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    AppLogManager.Error(ex);
                }
            }

            // This deletes the works read above, including ones that failed or were merged away as
            // duplicates; works written since then stay for the next run.
            CalculationManager.AllDelete(works.Max(w => w.workId));
        }
    }
}
