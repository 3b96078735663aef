namespace Evrolor.Common
{
    /// <summary>
    /// A user's assignment to a unit at one level, with its priority.
    /// </summary>
    public class UserLevelAssignmentBasic
    {
        public int OrgUnitId { get; }

        public ulong UserId { get; }

        public int Priority { get; }

        public UserLevelAssignmentBasic(int orgUnitId, ulong userId, int priority)
        {
            OrgUnitId = orgUnitId;
            UserId = userId;
            Priority = priority;
        }
    }
}
