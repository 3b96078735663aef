using System.ComponentModel;

namespace EvroLor.Utils
{
    /// <summary>
    /// User attributes the program itself defines; the description is the attribute's name.
    /// </summary>
    public enum PredefinedUserAttribute
    {
        [Description("mail")]
        mail
    }
}
