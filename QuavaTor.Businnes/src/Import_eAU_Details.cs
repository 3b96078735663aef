/*
 * Holds the outcome of importing one row: row number, personnel number, name, date range, a result
 * text and details that accumulate line by line.
 */
using System;

namespace QuavaTor.Businnes
{
    public class Import_eAU_Details
    {

        public int row = 0;
        public string personalnummer;
        public string fullName = "";
        public string actionResult = "";
        public string details = "";
        
        public DateTime? von;
        public DateTime? bis;

        /// <summary>
        /// The first non-blank text replaces blank or whitespace-only details, and later texts are
        /// appended on new lines.
        /// </summary>
        public void DetalisAdd(string newDetails)
        {
            if (String.IsNullOrWhiteSpace(details))
            {
                details = newDetails;
            }
            else
            {
                details = details + Environment.NewLine + newDetails;
            }
        }
    }
}
