using System.Collections.Generic;
using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// The notification rules of one user, gathered for display.
    /// </summary>
    public class ExtendedNotificationRuleVM
    {
        public ulong userID { get; }

        public List<ExtendedNotificationRule> notifications { get; } = new List<ExtendedNotificationRule>();

        public ExtendedNotificationRuleVM(ExtendedNotificationRule rule)
        {
            userID = rule.User.ID;
            notifications.Add(rule);
        }

        public void AddNotificationsRuleIntoExistingItem(ExtendedNotificationRule rule)
        {
            notifications.Add(rule);
        }
    }
}
