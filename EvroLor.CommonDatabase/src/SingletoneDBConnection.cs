/*
 * Holds one process-wide connection string that the database classes here read each time they open
 * a connection. The single instance is created lazily with double-checked locking. The string is a
 * plain settable property, so it must be set before the first query, and SingletoneUM reads it
 * once when it first builds its AbsenceManager.
 */
using EvroLor.Utils;
using System;

namespace EvroLor.CommonDatabase
{
    public class SingletoneDBConnection
    {
        private static object syncRoot = new Object();

        /// <summary>
        /// Marked volatile so that a thread passing the unlocked null check sees a fully
        /// constructed instance.
        /// </summary>
        private static volatile SingletoneDBConnection instance;
        private SingletoneDBConnection()
        {

        }

        public static SingletoneDBConnection Instance// Da Darf man nicht rein gucken
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SingletoneDBConnection();
                        }

                    }
                }

                return instance;
            }

        }
        public string connectionString { get; set; }

    }
}
