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

        /// <summary>
        /// Whether the rules may be edited and removed in the unit dialog.
        /// </summary>
        public bool IsEnabled { get; set; } = true;

        public ExtendedNotificationRuleVM(ExtendedNotificationRule rule)
        {
            userID = rule.User.ID;
            user = rule.User;
            notifications.Add(rule);
        }

        /// <summary>
        /// The rules of user, none yet.
        /// </summary>
        public ExtendedNotificationRuleVM(AbsenceUser user)
        {
            userID = user.ID;
            this.user = user;
        }

        private readonly AbsenceUser user;

        /// <summary>
        /// The number of rules that send a mail (set by the rules dialog).
        /// </summary>
        public int CountRules { get; set; }

        public string userFullName
        {
            get { return user != null ? user.UserFullName : string.Empty; }
        }

        /// <summary>
        /// The name of the unit of the first rule.
        /// </summary>
        public string OrgUnitName
        {
            get { return notifications.Count > 0 && notifications[0].OrgUnit != null ? notifications[0].OrgUnit.Name : string.Empty; }
        }

        public void AddNotificationsRuleIntoExistingItem(ExtendedNotificationRule rule)
        {
            notifications.Add(rule);
        }
    }
}
