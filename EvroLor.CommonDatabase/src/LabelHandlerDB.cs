/*
 * Offers one static call taking a label key, a language string and the new label text.
 */
using System.Data.SqlClient;
using System.Xml.Serialization;
using Evrolor.CommonDatabase;

namespace EvroLor.CommonDatabase
{
    public class LabelHandlerDB
    {
        #region methods

        public static void setChangesLabel(string key, string language, string newLabel)
        {
        }

        #endregion
    }

}
