using System;
using System.Collections.Generic;
using Evrolor.Common.Core;
using Evrolor.Common.Core.Zeiterfassung.Berichte;

namespace EvroLor.Utils
{
    /// <summary>
    /// Options of the monthly attendance and absence report: the period and the kinds of
    /// attendance and absence to show.
    /// </summary>
    public class BerichtOptionenMonatlichAnwesenheitAbwesenheit : BasisBerichtOptionen
    {
        public DateTime Von { get; set; }

        public DateTime Bis { get; set; }

        public List<EvrolorAnAbwesenheitPresentationElement> AnAbwesenheiten { get; set; }
    }
}
