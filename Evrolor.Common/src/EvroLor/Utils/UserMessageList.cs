/*
 * A named list type for user messages, adding no members.
 */
using System.Collections.Generic;

namespace EvroLor.Utils
{
    public class UserMessageList : List<UserMessage>
    {
    }
}
