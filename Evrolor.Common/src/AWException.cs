using System;

namespace Evrolor.Common
{
    /// <summary>
    /// An error of the application layer (imported statically by the sync settings data access).
    /// </summary>
    public class AWException : Exception
    {
    }
}
