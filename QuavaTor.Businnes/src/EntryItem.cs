/*
 * Holds one time entry's values as plain settable properties with no logic; the empty constructor
 * leaves each property at its type default until set.
 */
using System;

namespace QuavaTor.Businnes
{
    public class EntryItem
    {
        public EntryItem()
        {
        }
        public DateTimeOffset  Time { get; set; }
        public string EmployeeName { get; set; }
        public UInt64 UserID { get; set; }
        public long TimeStampID { get; set; }
        public bool IstHatError { get; set; }

        public bool IsStart { get; set; }
        public int ProjectID { get; set; }
        /// <summary>
        /// Unlike the other flags, this one is nullable, so it can stay unset instead of false.
        /// </summary>
        public bool? IsMehrMaxArtbeitZeit { get; set; }
        public bool IsMehrArbeitFehler { get; set; }
    }
}
