namespace EvroLor.Utils.Data.DAL
{
    /// <summary>
    /// Fields shared by every class of the data layer.
    /// </summary>
    public abstract class GlobalFieldsDB
    {
        /// <summary>
        /// Timeout of an SQL command in seconds.
        /// </summary>
        public const int SQL_COMMAND_TIME_OUT = 300;
    }
}
