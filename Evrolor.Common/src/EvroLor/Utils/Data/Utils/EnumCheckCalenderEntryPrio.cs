namespace EvroLor.Utils.Data.Utils
{
    /// <summary>
    /// Outcome of checking a calendar entry (e.g. an imported sick note) against the entries
    /// already there: create, change, split, stop, ...
    /// </summary>
    public enum EnumCheckCalenderEntryPrio
    {
        None = 0,
        Andern,
        DirectSave,
        Erstellen,
        LangerEixistiert,
        Prio_Clean_Company,
        Prio_Clean_Customer_Nachmittag,
        Prio_Clean_Customer_Voll,
        Prio_Clean_Customer_Vormittag,
        Prio_Clean_Sonstige,
        Prio_Split_Antrag,
        Prio_Split_geaendert,
        SaveOnlyAndReloadNonSerial,
        SaveOnlyAndReloadUserChangeOrgUnit,
        SaveOnlyAndReloadWarningDeputy,
        SaveReloadSerialRelation,
        UserChangeOrgUnit,
        WarningOucChangeDeputy,
        go_add,
        go_add_new,
        go_add_pending,
        go_change_pending,
        go_möte,
        go_mötte,
        go_on,
        go_stop,
        no_prio_defined
    }
}
