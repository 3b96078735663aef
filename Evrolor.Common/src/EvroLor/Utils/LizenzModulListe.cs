/*
 * A plain list of licence entries; Lizenz keeps all of its entries in one.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class LizenzModulListe : List<LizenzModul>
    {
    }
}
