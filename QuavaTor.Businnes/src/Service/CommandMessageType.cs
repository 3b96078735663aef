/*
 * Holds a message text plus the action and button types that go with it.
 */
namespace QuavaTor.Businnes.Service
{
    public class CommandMessageType
    {
        public string Message { get; set; }

        public AktionTypeEnum AktionType { get; set; }

        public ButtonTypeEnum ButtonType { get; set; }
    }
}
