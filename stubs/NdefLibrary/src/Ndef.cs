// Stand-in for NdefLibrary: NDEF text records and the byte form of an NDEF message (NFC Forum record layout).
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NdefLibrary.Ndef
{
    public abstract class NdefRecord
    {
        /// <summary>Type name format 1: an NFC Forum well-known type.</summary>
        internal const byte WellKnownType = 0x01;

        internal abstract byte[] Type { get; }
        internal abstract byte[] Payload { get; }
    }

    /// <summary>Well-known type "T": a status byte (UTF-16 flag, length of the language code), the language code and the text.</summary>
    public class NdefTextRecord : NdefRecord
    {
        public enum TextEncodingType
        {
            Utf8,
            Utf16
        }

        public string Text { get; set; } = "";
        public string LanguageCode { get; set; } = "en";
        public TextEncodingType TextEncoding { get; set; } = TextEncodingType.Utf8;

        internal override byte[] Type => new[] { (byte)'T' };

        internal override byte[] Payload
        {
            get
            {
                byte[] language = Encoding.ASCII.GetBytes(LanguageCode ?? "");
                byte[] text = TextEncoding == TextEncodingType.Utf16
                    ? Encoding.BigEndianUnicode.GetBytes(Text ?? "")
                    : Encoding.UTF8.GetBytes(Text ?? "");
                var payload = new byte[1 + language.Length + text.Length];
                payload[0] = (byte)((TextEncoding == TextEncodingType.Utf16 ? 0x80 : 0) | (language.Length & 0x3F));
                language.CopyTo(payload, 1);
                text.CopyTo(payload, 1 + language.Length);
                return payload;
            }
        }
    }

    public class NdefMessage : List<NdefRecord>
    {
        /// <summary>
        /// The records one after the other: a header (message begin on the first, message end on
        /// the last, short record when the payload is under 256 bytes, type name format), the type
        /// length, the payload length (one byte, or four big-endian), the type and the payload.
        /// </summary>
        public byte[] ToByteArray()
        {
            var stream = new MemoryStream();
            for (int i = 0; i < Count; i++)
            {
                byte[] type = this[i].Type;
                byte[] payload = this[i].Payload;
                bool shortRecord = payload.Length < 256;
                byte header = NdefRecord.WellKnownType;
                if (i == 0) header |= 0x80;
                if (i == Count - 1) header |= 0x40;
                if (shortRecord) header |= 0x10;
                stream.WriteByte(header);
                stream.WriteByte((byte)type.Length);
                if (shortRecord)
                {
                    stream.WriteByte((byte)payload.Length);
                }
                else
                {
                    stream.WriteByte((byte)(payload.Length >> 24));
                    stream.WriteByte((byte)(payload.Length >> 16));
                    stream.WriteByte((byte)(payload.Length >> 8));
                    stream.WriteByte((byte)payload.Length);
                }
                stream.Write(type, 0, type.Length);
                stream.Write(payload, 0, payload.Length);
            }
            return stream.ToArray();
        }
    }
}
