namespace EvroLor.Utils.ChangeLog
{
    /// <summary>
    /// The program a change was made in (column app of LogChange).
    /// </summary>
    public enum ChangeLogApp
    {
        ZE = 0,
        QuavaTor = 1
    }

    /// <summary>
    /// What kind of object was changed (column typ of LogChange).
    /// </summary>
    public enum ChangeLogTyp
    {
        Settings = 1,
        Edit,
        Mitarbeiter,
        Abteilungen,
        Uberstunden,
        User,
        UserConfig,
        DepartmentConfig,
        Wawi
    }

    /// <summary>
    /// Finer kind of a change (column subTyp of LogChange); AlleTypen stands for every sub type
    /// when the log is read.
    /// </summary>
    public enum ChangeLogSubTyp
    {
        AlleTypen = -1,
        Undefiniert = 0,
        Empty,
        Standard,
        Info,
        User,
        UberstundenChange,
        ArcPauseConfigs,
        TimeConfigMG1,
        TimeConfigMG2,
        WawiPriceChange,
        WawiServerConectChange,
        WawiWerkzeugPassChange
    }

    /// <summary>
    /// The property that was changed (column property of LogChange, stored by name);
    /// AlleEigenschaften stands for every property when the log is read.
    /// </summary>
    public enum ChangeLogProperty
    {
        AlleEigenschaften = -1,
        Undefiniert = 0,
        Null,
        Empty,
        Configuration_Value,
        SystemSetting,
        AdminVisible,
        AbteilungenMitarbeiter,
        MitarbeiterZusatzurlaub,
        UberstundenChange,
        CompensationPause_AzVon,
        CompensationPause_AzBis,
        CompensationPause_Moment,
        CompensationPause_ValidFrom,
        CompensationPause_Deletion,
        WawiPrice,
        WawiStockLevel,
        WawiMinimumStockReached,
        WawiSynchronisation,
        WawiServiceCommandExecuted
    }
}
