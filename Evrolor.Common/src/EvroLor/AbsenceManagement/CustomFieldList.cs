/*
 * Gives a list of CustomField entries its own type, adding no members.
 */
using System.Collections.Generic;

namespace EvroLor.AbsenceManagement
{
    public class CustomFieldList : List<CustomField>
    {
    }
}
