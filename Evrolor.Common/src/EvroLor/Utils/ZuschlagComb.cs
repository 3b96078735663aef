namespace EvroLor.Utils
{
    /// <summary>
    /// Combination of the conditions a surcharge is paid for: night, Saturday, Sunday and public
    /// holiday, one bit each. Two names carry old misspellings of SamstagNacht and
    /// SonntagFeiertagNacht.
    /// </summary>
    public enum ZuschlagComb
    {
        None = 0,
        Nacht = 1,
        Samstag = 2,
        SamstagNacht = Samstag | Nacht,
        SamsatgNacht = SamstagNacht,
        Sonntag = 4,
        SonntagNacht = Sonntag | Nacht,
        Feiertag = 8,
        FeiertagNacht = Feiertag | Nacht,
        SamstagFeiertag = Samstag | Feiertag,
        SamstagFeiertagNacht = Samstag | Feiertag | Nacht,
        SonntagFeiertag = Sonntag | Feiertag,
        SonntagFeiertagNacht = Sonntag | Feiertag | Nacht,
        SonntagFeiertagNact = SonntagFeiertagNacht
    }

    /// <summary>
    /// The surcharge combinations in the order of the report columns. None and Basis both
    /// stand for "no surcharge" and get no column.
    /// </summary>
    public enum ZuschlagCombSorted
    {
        None = 0,
        Basis = None,
        Nacht,
        Samstag,
        SamstagNacht,
        SamstagFeiertag,
        SamstagFeiertagNacht,
        Sonntag,
        SonntagNacht,
        SonntagFeiertag,
        SonntagFeiertagNacht,
        Feiertag,
        FeiertagNacht
    }

    /// <summary>
    /// Day: the time a surcharge is paid for on a day; Prozent: the surcharge itself as time;
    /// monat: the surcharge as time set for the whole month at the month closing.
    /// </summary>
    public enum ZuschlagPeriod
    {
        Day = 0,
        Prozent,
        monat
    }
}
