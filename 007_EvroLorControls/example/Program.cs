using System;
using System.Windows.Forms;

namespace EvroLor.Controls.Example
{
    static class Program
    {
        /// <summary>Opens the Exchange user selection dialog; it closes with its Close button.</summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new FormMsExchangeUserSelection());
        }
    }
}
