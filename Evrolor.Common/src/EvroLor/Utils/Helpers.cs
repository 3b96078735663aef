namespace EvroLor.Utils
{
    /// <summary>
    /// Small shared definitions of the absence management.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// The function a user holds in a unit, as its unit user level: the leader approves
        /// (Freigabe), the assistant plans (Planung).
        /// </summary>
        public enum Funktion
        {
            Freigabe = 1,
            Planung = 2
        }
    }
}
