using EvroLor.Utils;

namespace Evrolor.Common
{
    /// <summary>
    /// An action message as WndActionMessages lists it: a copy of the message that shows its
    /// short text in the list.
    /// </summary>
    public class ActionMessageObject : ActionMessageEX
    {
        public ActionMessageObject(ActionMessageEX message)
        {
            ActionType = message.ActionType;
            ShortText = message.ShortText;
            LongText = message.LongText;
            AssociatedUser = message.AssociatedUser;
            dontAskTyp = message.dontAskTyp;
        }

        public override string ToString()
        {
            return ShortText;
        }
    }
}
