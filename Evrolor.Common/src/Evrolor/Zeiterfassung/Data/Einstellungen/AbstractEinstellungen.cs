using System;

namespace Evrolor.Zeiterfassung.Data.Einstellungen
{
    /// <summary>
    /// The settings every level (global, department, employee) has. They fall into two groups,
    /// each with its own inherit switch: null = take the parent's values, true = take the global
    /// values, false = the level's own values.
    /// </summary>
    public abstract class AbstractEinstellungen
    {
        public bool? SwitchAlgemeinEinstellungen { get; set; }

        public bool? SwitchUberstundenEinstellungen { get; set; }

        // General group
        public bool ZeiterfassungAktiv { get; set; }

        public DateTimeOffset? ZeiterfassungAktivSeit { get; set; }

        public int Ruestzeit { get; set; }

        public double? Kernarbeitszeit1Von { get; set; }

        public double? Kernarbeitszeit1Bis { get; set; }

        public double? Kernarbeitszeit2Von { get; set; }

        public double? Kernarbeitszeit2Bis { get; set; }

        public bool ShowBtnNewTimeTableEntry { get; set; }

        public bool PredefinedAbsence { get; set; }

        // Overtime group
        public double? UeberstundenkontoMax { get; set; }

        public double? UeberstundenMonatMax { get; set; }

        public double? UeberstundenVerfall { get; set; }

        public bool MinusstundenVerrechnen { get; set; }

        public bool UeberstundenAuszahlen { get; set; }

        // Not inherited through the switches
        public int? BerechnungsverfAutomPausenabzug { get; set; }

        public bool? PauseSettingsParent { get; set; }
    }
}
