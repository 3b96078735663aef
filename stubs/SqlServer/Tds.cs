// Stand-in for Microsoft SQL Server: TDS packets, the token stream written back and the reader of request payloads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Reads and writes TDS messages (one or more packets each).</summary>
    internal sealed class TdsPackets
    {
        /// <summary>
        /// Responses are always cut into packets of this size, whatever packet size the login
        /// reported. SQL Server uses the negotiated size.
        /// </summary>
        public const int PacketSize = 4096;
        private readonly Stream stream;

        public TdsPackets(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>Reads one message; null when the client has gone. status holds the first packet's status byte.</summary>
        public byte[] Read(out byte type, out byte status)
        {
            var body = new MemoryStream();
            var header = new byte[8];
            type = 0;
            status = 0;
            bool first = true;
            while (true)
            {
                if (!Fill(header, 8))
                    return null;
                type = header[0];
                if (first)
                    status = header[1];
                first = false;
                int length = (header[2] << 8) | header[3];
                var chunk = new byte[length - 8];
                if (!Fill(chunk, chunk.Length))
                    return null;
                body.Write(chunk, 0, chunk.Length);
                if ((header[1] & 0x01) != 0)
                    return body.ToArray();
            }
        }

        private bool Fill(byte[] buffer, int count)
        {
            int offset = 0;
            while (offset < count)
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }

        public void Write(byte type, byte[] data)
        {
            int max = PacketSize - 8, offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Header bytes 4 and 5, the SPID field, stay zero here. SQL Server sends the
                // session's process id in them.
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
            stream.Flush();
        }
    }

    /// <summary>Builds the token stream of one response.</summary>
    internal sealed class TokenWriter
    {
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly MemoryStream ms = new MemoryStream();
        private readonly BinaryWriter w;

        public TokenWriter()
        {
            w = new BinaryWriter(ms);
        }

        public byte[] ToArray() => ms.ToArray();

        public void Byte(byte b) => w.Write(b);
        public void UShort(ushort v) => w.Write(v);
        public void Int(int v) => w.Write(v);
        public void UInt(uint v) => w.Write(v);
        public void Long(long v) => w.Write(v);
        public void ULong(ulong v) => w.Write(v);
        public void Bytes(byte[] b) => w.Write(b);
        public void Short(short v) => w.Write(v);
        public void Float(float v) => w.Write(v);
        public void Double(double v) => w.Write(v);

        public void BVarChar(string s)
        {
            s = s ?? "";
            w.Write((byte)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        public void UsVarChar(string s)
        {
            s = s ?? "";
            w.Write((ushort)s.Length);
            w.Write(Encoding.Unicode.GetBytes(s));
        }

        private void Token(byte token, TokenWriter body)
        {
            var b = body.ToArray();
            w.Write(token);
            w.Write((ushort)b.Length);
            w.Write(b);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var body = new TokenWriter();
            body.Byte(type);
            body.BVarChar(newValue);
            body.BVarChar(oldValue);
            Token(0xE3, body);
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
        {
            var body = new TokenWriter();
            body.Byte(type);
            body.Byte((byte)newValue.Length);
            body.Bytes(newValue);
            body.Byte((byte)oldValue.Length);
            body.Bytes(oldValue);
            Token(0xE3, body);
        }

        public void LoginAck(uint tdsVersion)
        {
            var body = new TokenWriter();
            body.Byte(1);
            body.Byte((byte)(tdsVersion >> 24));
            body.Byte((byte)(tdsVersion >> 16));
            body.Byte((byte)(tdsVersion >> 8));
            body.Byte((byte)tdsVersion);
            body.BVarChar("Microsoft SQL Server");
            body.Bytes(new byte[] { 16, 0, 0x03, 0xE8 });
            Token(0xAD, body);
        }

        public void Message(bool error, int number, byte cls, string text, string proc = "", int line = 1)
        {
            var body = new TokenWriter();
            body.Int(number);
            body.Byte(1);
            body.Byte(cls);
            body.UsVarChar(text);
            // The server name is always localhost, and by default the line number is 1. SQL Server
            // sends its own server name and the line within the batch or procedure.
            body.BVarChar("localhost");
            body.BVarChar(proc);
            body.Int(line);
            Token(error ? (byte)0xAA : (byte)0xAB, body);
        }

        public void DoneToken(byte token, ushort status, ushort curCmd, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(curCmd);
            w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            w.Write((byte)0x79);
            w.Write(value);
        }

        public void ColMetadata(IList<Column> cols)
        {
            w.Write((byte)0x81);
            w.Write((ushort)cols.Count);
            foreach (var c in cols)
            {
                // Every column is sent with the nullable flag set. SQL Server sends each column's
                // real nullability.
                w.Write(0u);
                w.Write((ushort)0x0001);
                TdsTypes.WriteTypeInfo(this, c);
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Column> cols, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++)
                TdsTypes.WriteValue(this, cols[i], values[i]);
        }

        public void ReturnValue(ushort ordinal, string name, Column col, object value)
        {
            w.Write((byte)0xAC);
            w.Write(ordinal);
            BVarChar(name);
            w.Write((byte)0x01);
            w.Write(0u);
            w.Write((ushort)0x0001);
            TdsTypes.WriteTypeInfo(this, col);
            TdsTypes.WriteValue(this, col, value);
        }
    }

    /// <summary>Reads the little-endian fields of a request payload.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] b;
        public int Pos;

        public TdsReader(byte[] data, int pos = 0)
        {
            b = data;
            Pos = pos;
        }

        public int Length => b.Length;
        public bool More => Pos < b.Length;
        public byte Byte() => b[Pos++];
        public ushort UShort() { var v = BitConverter.ToUInt16(b, Pos); Pos += 2; return v; }
        public short Short() { var v = BitConverter.ToInt16(b, Pos); Pos += 2; return v; }
        public int Int() { var v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
        public uint UInt() { var v = BitConverter.ToUInt32(b, Pos); Pos += 4; return v; }
        public long Long() { var v = BitConverter.ToInt64(b, Pos); Pos += 8; return v; }
        public ulong ULong() { var v = BitConverter.ToUInt64(b, Pos); Pos += 8; return v; }
        public float Float() { var v = BitConverter.ToSingle(b, Pos); Pos += 4; return v; }
        public double Double() { var v = BitConverter.ToDouble(b, Pos); Pos += 8; return v; }

        public byte[] Bytes(int n)
        {
            var r = new byte[n];
            Buffer.BlockCopy(b, Pos, r, 0, n);
            Pos += n;
            return r;
        }

        public string UString(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
        public string BVarChar() => UString(Byte());

        /// <summary>Skips the ALL_HEADERS block at the start of a batch or RPC request.</summary>
        public void SkipAllHeaders()
        {
            int total = BitConverter.ToInt32(b, Pos);
            if (total >= 4 && total <= b.Length - Pos)
                Pos += total;
        }

        public byte[] Plp()
        {
            ulong total = ULong();
            if (total == ulong.MaxValue)
                return null;
            var ms = new MemoryStream();
            while (true)
            {
                int n = (int)UInt();
                if (n == 0)
                    break;
                ms.Write(b, Pos, n);
                Pos += n;
            }
            return ms.ToArray();
        }
    }

    /// <summary>An error to be sent as an ERROR token with SQL Server's number.</summary>
    internal sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;

        public SqlError(int number, string message, byte cls = 16) : base(message)
        {
            Number = number;
            Class = cls;
        }

        public static SqlError Syntax(string near) => new SqlError(102, "Incorrect syntax near '" + near + "'.", 15);
    }
}
