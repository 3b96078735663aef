namespace Evrolor.Common.WPF
{
    /// <summary>
    /// Marks the program's own editor windows (time profile, shift overview).
    /// </summary>
    public interface IEvrolorWindow
    {
    }
}
