/*
 * A named list type for leave deduction rows, adding no members.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class UrlaubsTeilAbzugList : List<UrlaubsTeilAbzug>
    {
    }
}
