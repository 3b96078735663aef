using System.Diagnostics;

namespace QuavaTor
{
    /// <summary>
    /// One stopwatch for the whole program; the login starts it.
    /// </summary>
    public static class StopUhrStatic
    {
        private static readonly Stopwatch stopwatch = new Stopwatch();

        public static void Start()
        {
            stopwatch.Restart();
        }
    }
}
