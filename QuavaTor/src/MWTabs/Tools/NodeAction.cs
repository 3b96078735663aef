/*
 * Marks a node, by idNode, for adding or removing, using the integer codes ADD and REMOVE.
 */
namespace QuavaTor.MWTabs.Tools
{
    public class NodeAction
    {
        public static int REMOVE = 0;
        public static int ADD = 1;
        private int action;
        /// <summary>
        /// Any value other than the current ADD or REMOVE makes both checks return false.
        /// </summary>
        public NodeAction(int action)
        {
            this.action = action;
        }

        public int idNode { get; set; }

        public bool isAdd()
        {
            return action == ADD;
        }

        public bool isRemove()
        {
            return action == REMOVE;
        }
    }
}
