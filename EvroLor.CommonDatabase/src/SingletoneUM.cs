using EvroLor.AbsenceManagement;
using EvroLor.DataManagement;
using EvroLor.UserManagement;
using EvroLor.Utils;
using System;

namespace EvroLor.CommonDatabase
{ 
    /// <summary>
    /// Holds the single AbsenceManager that handles all delegated absence, date-list and parameter
    /// calls.
    /// </summary>
    public class SingletoneUM
    {
        private static object syncRoot = new Object();

        private static volatile SingletoneUM instance;
        private SingletoneUM()
        {

        }

        public static SingletoneUM Instance// Da Darf man nicht rein gucken
        {
            get
            {
                try
                {
                    if (instance == null)
                    {
                        lock (syncRoot)
                        {
                            if (instance == null)
                            {
                                SingletoneUM created = new SingletoneUM();
                                // The manager is created with whatever connection string is set at
                                // first access, and later changes to that string do not reach it.
                                // If creation throws, the error is written to the console and
                                // rethrown, and no instance is kept.
                                created.am = new AbsenceManager(DbEngine.MSSQLServer,SingletoneDBConnection.Instance.connectionString);
                                instance = created;
                            }
                        }
                    }

                } catch (Exception e)
                {
                    Console.WriteLine("SingletoneUM.Instance(): "+ e.Message);
                    throw;
                }
                return instance;

            }
            set
            {
               instance = value;
            }

        }

        public AbsenceManager am { get; set; }
        /// <summary>
        /// Swaps in a new manager for a different connection. Throws if Instance has never been
        /// created.
        /// </summary>
        public static void SetEmptyAmInstance(string connectionString)
        {
            instance.am = new AbsenceManager(DbEngine.MSSQLServer, connectionString);
        }

    }
}
