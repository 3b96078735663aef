using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class DateListCollection : List<Datelist>
    {
    }
}
