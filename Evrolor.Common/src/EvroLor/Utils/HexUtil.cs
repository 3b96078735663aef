using System;

namespace EvroLor.Utils
{
    /// <summary>
    /// How a card reader shows the ID of a card: as a number, a hex string or hyphenated bytes.
    /// </summary>
    public enum CardIdFormat
    {
        AsNumber,
        AsHexString,
        AsBytes
    }

    /// <summary>
    /// Conversions of card IDs between number, hex and byte forms. "Reverse" turns the order of
    /// the ID's bytes round (up to its highest non-zero byte): 0x04A1B2C3 gives 0xC3B2A104, and
    /// turning it round again gives the ID back.
    /// </summary>
    public static class HexUtil
    {
        public static string LongToHex(long value)
        {
            return value.ToString("X");
        }

        public static long LongToReverseHexLong(long value)
        {
            byte[] bytes = BitConverter.GetBytes(value);
            int length = bytes.Length;
            while (length > 1 && bytes[length - 1] == 0)
            {
                length--;
            }
            Array.Reverse(bytes, 0, length);
            return BitConverter.ToInt64(bytes, 0);
        }

        public static string LongToReverseHex(long value)
        {
            return LongToHex(LongToReverseHexLong(value));
        }

        /// <summary>
        /// The eight bytes of the value, lowest first (BitConverter order).
        /// </summary>
        public static byte[] LongToBytes(long value)
        {
            return BitConverter.GetBytes(value);
        }

        /// <summary>
        /// The bytes of the reversed ID as "C3-B2-A1-04-00-00-00-00".
        /// </summary>
        public static string LongToReverseHexByteString(long value)
        {
            return BitConverter.ToString(LongToBytes(LongToReverseHexLong(value)));
        }

        /// <summary>
        /// A hex string (blanks allowed) read as number and reversed: the inverse of LongToReverseHex.
        /// </summary>
        public static long HexToreverseHexLong(string hex)
        {
            return LongToReverseHexLong(Convert.ToInt64(hex.Replace(" ", ""), 16));
        }
    }
}
