using System.Windows.Media;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// The part of a calendar entry type the calendar grid and reports need. What kind of type it
    /// is follows from its class (ClassLabel), e.g. SICKNESS or OVERTIME_MADE.
    /// </summary>
    public class CalendarEntryTypeLight
    {
        public int Id { get; set; }

        public string AbsName { get; set; }

        public string ShortName { get; set; }

        // Kept as ARGB, so that the type (and lists of it) load where WPF is missing (Mono).
        private int foreColorArgb;
        private int backColorArgb;

        public Color ForeColor
        {
            get { return ColorUtil.ArgbToColor(foreColorArgb); }
            set { foreColorArgb = value.A << 24 | value.R << 16 | value.G << 8 | value.B; }
        }

        public Color BackColor
        {
            get { return ColorUtil.ArgbToColor(backColorArgb); }
            set { backColorArgb = value.A << 24 | value.R << 16 | value.G << 8 | value.B; }
        }

        public CalendarEntryClass ClassLabel { get; set; }

        public DeputyTypesOfActivation DeputyActivation { get; set; }

        public int prioritaet { get; set; }

        public bool Visible { get; set; }

        public bool IsAbsence { get; set; }

        public bool IsCommentVisible { get; set; }

        public bool IgnoreVisibleALTA { get; set; }

        public decimal? workdayRate { get; set; }

        public decimal? noWorkdayRate { get; set; }

        public CalendarEntryTypeLight()
        {
        }

        /// <summary>
        /// The light form of a full type. The stored colours (ARGB) become WPF colours; without
        /// a short name the first two letters of the name are used.
        /// </summary>
        public CalendarEntryTypeLight(CalendarEntryType typ)
        {
            Id = typ.ID;
            AbsName = typ.AbsName;
            ShortName = typ.AbsName != null && typ.AbsName.Length > 2 ? typ.AbsName.Substring(0, 2) : typ.AbsName;
            ClassLabel = typ.ClassLabel;
            foreColorArgb = typ.ForeColor;
            backColorArgb = typ.BackColor;
            prioritaet = typ.prioritaet;
            Visible = typ.VisibleInApp;
            IsAbsence = typ.IsAbsence;
            IgnoreVisibleALTA = typ.IgnoreVisibleALTA;
        }

        public bool IsSickness
        {
            get { return KlasseIst("SICKNESS"); }
        }

        public bool IsOvertime
        {
            get { return KlasseIst("OVERTIME_MADE") || KlasseIst("OVERTIME_TAKEN"); }
        }

        /// <summary>
        /// Overtime paid out.
        /// </summary>
        public bool IstAusZahlung
        {
            get { return KlasseIst("ZE_MOD_AUSZAHLUNG"); }
        }

        /// <summary>
        /// A one-off overtime credit.
        /// </summary>
        public bool IstGutSchrift
        {
            get { return KlasseIst("ZE_GUT_SCHRIFT"); }
        }

        /// <summary>
        /// A reduction of the overtime account.
        /// </summary>
        public bool IstReduzierung
        {
            get { return KlasseIst("ZE_REDUZIERUNG"); }
        }

        /// <summary>
        /// A surcharge booking (ZUSCHLAGE_FREE_AUS, ZUSCHLAGE_TAX_CONV, ...).
        /// </summary>
        public bool IstZusglagsTyp
        {
            get { return ClassLabel != null && ClassLabel.CalendarEntryClassID != null && ClassLabel.CalendarEntryClassID.StartsWith("ZUSCHLAGE_"); }
        }

        private bool KlasseIst(string klasse)
        {
            return ClassLabel != null && ClassLabel.CalendarEntryClassID == klasse;
        }
    }
}
