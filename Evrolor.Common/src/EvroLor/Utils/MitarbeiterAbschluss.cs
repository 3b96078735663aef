using System;
using System.ComponentModel;
using Evrolor.Common;

namespace EvroLor.Utils
{
    /// <summary>
    /// An employee in the month closing: who, in which unit, the month's values, and whether
    /// the month can be closed. It is a row of the closing list (wndMonatAbschluss), which is
    /// filled by a background worker, so the row's state notifies the list.
    /// </summary>
    public class MitarbeiterAbschluss : INotifyPropertyChanged
    {
        /// <summary>
        /// Whether the closing list shows only employees whose month is not closed.
        /// </summary>
        public static bool NichtAbgeschlossenAnzeigen { get; set; }

        // Localised captions of the closing list, set by the month-closing window before it is shown.
        public static string LblRefresh { get; set; }
        public static string LblComment { get; set; }
        public static string LblMonatswerte { get; set; }
        public static string LblAbschliessen { get; set; }
        public static string LblFreigeben { get; set; }
        public static string LblAbgeschlossAm { get; set; }
        public static string LblGesamtAbgeschl { get; set; }
        public static string LblRest { get; set; }
        public static string LblGesamt { get; set; }
        public static string LblErfolgreich { get; set; }
        public static string LblFehler { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private bool isDataLoaded;
        private bool successfulIsVisible;
        private bool fehlerIsVisible;

        public ulong ID { get; set; }

        public string FirstName { get; set; }

        public string SurName { get; set; }

        /// <summary>
        /// First name and surname, e.g. "Anna Berg".
        /// </summary>
        public string FullName
        {
            get { return (FirstName + " " + SurName).Trim(); }
        }

        public string PersonnelNumber { get; set; }

        public string Position { get; set; }

        public int UnitId { get; set; }

        public string UnitName { get; set; }

        public DateTime month { get; set; }

        public DateTime? AbgeschlossenAm { get; set; }

        public DateTime? LetzterAbgeschMonat { get; set; }

        public bool IstVormonatMonastGeschlossen { get; set; }

        public bool IsMonatFreigebbar { get; set; }

        public int ErrorCount { get; set; }

        public int PendingCount { get; set; }

        public MonatsAllWerte UeWerte { get; set; }

        /// <summary>
        /// The standard account to close the month with, when it is set by hand.
        /// </summary>
        public TimeSpan? StandardkontoAktuellNew { get; set; }

        /// <summary>
        /// The closing comment; it is kept in the month's values.
        /// </summary>
        public string Kommentar
        {
            get { return UeWerte != null ? UeWerte.Kommentar : null; }
            set
            {
                if (UeWerte != null)
                {
                    UeWerte.Kommentar = value;
                }
            }
        }

        public ZuschlagWerte zuschlagWerte
        {
            get { return UeWerte != null ? UeWerte.ZuschlagWerte : null; }
        }

        /// <summary>
        /// The overtime account at the end of the month before it is cut at its maximum.
        /// </summary>
        public string Gesamt
        {
            get { return UeWerte != null ? TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(GesamtStunden), false) : string.Empty; }
        }

        /// <summary>
        /// The overtime account at the end of the month, as it is closed.
        /// </summary>
        public string GesamtGekappt
        {
            get { return UeWerte != null ? TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(UeWerte.StandardkontoAktuell), false) : string.Empty; }
        }

        /// <summary>
        /// What the maximum of the account cuts off.
        /// </summary>
        public string Rest
        {
            get { return UeWerte != null ? TimeSpanUtil.getTimespanFormatted(TimeSpan.FromHours(GesamtStunden - UeWerte.StandardkontoAktuell), false) : string.Empty; }
        }

        private double GesamtStunden
        {
            get { return UeWerte.UeberstundenUebertrag + UeWerte.NachEntnahme; }
        }

        /// <summary>
        /// Whether the month is closed already (the last closed month is this one or later).
        /// </summary>
        public bool IstMonatAbgeschlossen
        {
            get
            {
                return LetzterAbgeschMonat.HasValue
                    && LetzterAbgeschMonat.Value.Year * 12 + LetzterAbgeschMonat.Value.Month >= month.Year * 12 + month.Month;
            }
        }

        /// <summary>
        /// The month can be closed when its values are known, the month before is closed, and
        /// there are no booking errors and no pending requests.
        /// </summary>
        public bool KanAbschlissen
        {
            get
            {
                return UeWerte != null && IstVormonatMonastGeschlossen && !IstMonatAbgeschlossen
                    && ErrorCount == 0 && PendingCount == 0;
            }
        }

        /// <summary>
        /// The month can be released (it is over and neither closed nor released).
        /// </summary>
        public bool KanFreigeben
        {
            get { return IsMonatFreigebbar; }
        }

        /// <summary>
        /// Whether the month's values have been worked out (Abschlusspdate) for the row.
        /// </summary>
        public bool IsDataLoaded
        {
            get { return isDataLoaded; }
            set
            {
                isDataLoaded = value;
                OnPropertyChanged("IsDataLoaded");
                // The values shown beside the flag come with the loaded data.
                OnPropertyChanged("KanAbschlissen");
                OnPropertyChanged("KanFreigeben");
                OnPropertyChanged("Gesamt");
                OnPropertyChanged("GesamtGekappt");
                OnPropertyChanged("Rest");
                OnPropertyChanged("AbgeschlossenAm");
                OnPropertyChanged("Kommentar");
            }
        }

        public bool SuccessfulIsVisible
        {
            get { return successfulIsVisible; }
            set
            {
                successfulIsVisible = value;
                OnPropertyChanged("SuccessfulIsVisible");
            }
        }

        public bool FehlerIsVisible
        {
            get { return fehlerIsVisible; }
            set
            {
                fehlerIsVisible = value;
                OnPropertyChanged("FehlerIsVisible");
            }
        }

        public MitarbeiterAbschluss(DateTime month)
        {
            this.month = month;
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
