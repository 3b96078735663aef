using System.Diagnostics;

namespace EvroLor.Utils
{
    /// <summary>
    /// Measures how long a piece of work takes (started with StartWatch).
    /// </summary>
    public class StopUhr
    {
        private readonly Stopwatch watch = new Stopwatch();

        public void StartWatch()
        {
            watch.Restart();
        }
    }
}
