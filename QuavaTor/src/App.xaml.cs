using System;
using System.Windows;
using EvroLor.Utils.Data.BL;
using QuavaTor.Businnes;
using QuavaTor.Businnes.Service;

namespace QuavaTor
{
    /// <summary>
    /// The program's start: reads the command line, creates the main window (the first window, so
    /// it becomes Application.MainWindow, which every dialog looks up), opens the stored database
    /// and shows the window. Window_Loaded takes it from there.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CommandParameterService.Init(e.Args);

            MainWindow w = new MainWindow();
            try
            {
                SuiteInstanceManager.AppStart(w.LoadSqlConnection());
            }
            catch (Exception ex)
            {
                // A stored database that cannot be opened is treated like none: Window_Loaded then
                // offers the connection dialog (ConnStringIsNull).
                AppLogManager.Error(ex);
                SuiteInstanceManager.ResetConnString();
            }
            w.Show();
        }
    }
}
