using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class ExtendedNotificationRuleList : List<ExtendedNotificationRule>
    {
    }
}
