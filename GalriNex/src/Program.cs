using System;
using System.Threading;
using QuavaTor.Businnes;

namespace GalriNex
{
    /// <summary>
    /// Starts the sync service: GalriNex.exe "&lt;connection string&gt;". It connects to the
    /// database, queues its daily jobs (SetServicePath), runs the first cycle at once and then
    /// one every JobManager.CycleTime until Ctrl+C.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            SyncServiceInstanceManager.AppStart(args.Length > 0 ? args[0] : null);
            ServiceCycler.loginInfo = new Evrolor.Zeiterfassung.Data.LoginInfo();

            var cycler = new ServiceCycler();
            cycler.SetServicePath(AppDomain.CurrentDomain.BaseDirectory);
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };

            cycler.StartTimer();
            stop.WaitOne();
            cycler.StopTimer();
        }
    }
}
