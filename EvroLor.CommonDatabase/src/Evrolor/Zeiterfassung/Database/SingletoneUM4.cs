using System;
using EvroLor.AbsenceManagement;

namespace Evrolor.Zeiterfassung.Database
{
    /// <summary>
    /// The time tracking's reference to the user and absence manager. The program sets am to the
    /// same instance SingletoneUM holds (SuiteInstanceManager), so both see one logged-in user.
    /// </summary>
    public class SingletoneUM4
    {
        private static readonly object syncRoot = new Object();

        private static volatile SingletoneUM4 instance;

        private SingletoneUM4()
        {
        }

        public static SingletoneUM4 Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SingletoneUM4();
                        }
                    }
                }
                return instance;
            }
        }

        public AbsenceManager am { get; set; }
    }
}
