namespace EvroLor.Utils
{
    /// <summary>
    /// A key with two values, e.g. a user with the unit it was found in and its priority.
    /// </summary>
    public class KeyValueValue
    {
        public ulong Key { get; private set; }

        public int Value1 { get; private set; }

        public int Value2 { get; private set; }

        public KeyValueValue(ulong key, int value1, int value2)
        {
            Key = key;
            Value1 = value1;
            Value2 = value2;
        }
    }
}
