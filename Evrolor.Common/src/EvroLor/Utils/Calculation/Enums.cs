namespace EvroLor.Utils.Calculation
{
    /// <summary>
    /// What a pending recalculation recalculates.
    /// </summary>
    public enum CalculationTyp
    {
        Zuschlag = 1
    }

    public enum CalculationWorkStatus
    {
        Open = 0
    }
}
