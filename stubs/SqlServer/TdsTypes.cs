// Stand-in for Microsoft SQL Server: SQL types, their TDS encodings and the values kept in SQLite.
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal enum SqlType { Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, NVarChar, VarChar, VarBinary, DateTime, DateTime2, Date, Time, DateTimeOffset, Guid }

    /// <summary>A T-SQL type with its length, precision and scale.</summary>
    internal sealed class TypeSpec
    {
        public SqlType Type;
        public byte Precision = 18, Scale;
        public bool Max;
        public int Length = -1;

        public TypeSpec(SqlType type, bool max = false)
        {
            Type = type;
            Max = max;
        }

        public bool IsText => Type == SqlType.NVarChar || Type == SqlType.VarChar;

        /// <summary>Parses "nvarchar(max)", "decimal(18, 2)", "bigint", ...; null for an unknown name.</summary>
        public static TypeSpec Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            string s = text.Replace("[", "").Replace("]", "").Replace(" ", "").ToLowerInvariant();
            string name = s, args = null;
            int p = s.IndexOf('(');
            if (p >= 0)
            {
                name = s.Substring(0, p);
                args = s.Substring(p + 1).TrimEnd(')');
            }
            TypeSpec t;
            switch (name)
            {
                case "int": case "integer": t = new TypeSpec(SqlType.Int); break;
                case "bigint": t = new TypeSpec(SqlType.BigInt); break;
                case "smallint": t = new TypeSpec(SqlType.SmallInt); break;
                case "tinyint": t = new TypeSpec(SqlType.TinyInt); break;
                case "bit": t = new TypeSpec(SqlType.Bit); break;
                // Any float(n) stays an eight-byte float here, because Length is not read for
                // float. SQL Server makes float(1) to float(24) a four-byte real.
                case "float": t = new TypeSpec(SqlType.Float); break;
                case "real": t = new TypeSpec(SqlType.Real); break;
                case "decimal": case "numeric": case "dec": t = new TypeSpec(SqlType.Decimal); break;
                // money and smallmoney become decimals, so clients see these columns described as
                // decimal(19,4) and decimal(10,4) instead of as money types.
                case "money": t = new TypeSpec(SqlType.Decimal) { Precision = 19, Scale = 4 }; break;
                case "smallmoney": t = new TypeSpec(SqlType.Decimal) { Precision = 10, Scale = 4 }; break;
                case "char": case "varchar": t = new TypeSpec(SqlType.VarChar); break;
                case "text": t = new TypeSpec(SqlType.VarChar, true); break;
                case "nchar": case "nvarchar": case "sysname": t = new TypeSpec(SqlType.NVarChar); break;
                // xml becomes nvarchar(max) and is described as nvarchar. SQL Server has a
                // separate xml type with its own TDS encoding.
                case "ntext": case "xml": t = new TypeSpec(SqlType.NVarChar, true); break;
                case "binary": case "varbinary": case "timestamp": case "rowversion": t = new TypeSpec(SqlType.VarBinary); break;
                case "image": t = new TypeSpec(SqlType.VarBinary, true); break;
                // smalldatetime becomes datetime, so its columns are described and written as
                // eight-byte datetime. SQL Server sends four bytes rounded to the minute.
                case "datetime": case "smalldatetime": t = new TypeSpec(SqlType.DateTime); break;
                case "datetime2": t = new TypeSpec(SqlType.DateTime2); break;
                case "date": t = new TypeSpec(SqlType.Date); break;
                case "time": t = new TypeSpec(SqlType.Time); break;
                case "datetimeoffset": t = new TypeSpec(SqlType.DateTimeOffset); break;
                case "uniqueidentifier": t = new TypeSpec(SqlType.Guid); break;
                default: return null;
            }
            if (args != null)
            {
                var a = args.Split(',');
                if (t.Type == SqlType.Decimal)
                {
                    byte.TryParse(a[0], out t.Precision);
                    if (a.Length > 1)
                        byte.TryParse(a[1], out t.Scale);
                }
                else if (a[0] == "max")
                    t.Max = true;
                else if (int.TryParse(a[0], out int len))
                    t.Length = len;
            }
            return t;
        }

        /// <summary>The name SQL Server shows in INFORMATION_SCHEMA.COLUMNS.DATA_TYPE.</summary>
        public static string BaseName(string text)
        {
            string s = text.ToLowerInvariant();
            int p = s.IndexOf('(');
            return p >= 0 ? s.Substring(0, p).Trim() : s.Trim();
        }
    }

    internal sealed class Column
    {
        public string Name;
        public TypeSpec Spec;
        public bool Plp;

        public Column(string name, TypeSpec spec)
        {
            Name = name;
            Spec = spec;
        }
    }

    internal static class TdsTypes
    {
        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);
        private static readonly Encoding Ansi;

        static TdsTypes()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            // Non-Unicode parameter text is always decoded as code page 1252, and the collation
            // bytes sent with it are skipped. SQL Server uses the collation's code page.
            Ansi = Encoding.GetEncoding(1252);
        }

        public static void WriteTypeInfo(TokenWriter w, Column c)
        {
            var t = c.Spec;
            switch (t.Type)
            {
                case SqlType.Int: w.Byte(0x26); w.Byte(4); break;
                case SqlType.BigInt: w.Byte(0x26); w.Byte(8); break;
                case SqlType.SmallInt: w.Byte(0x26); w.Byte(2); break;
                case SqlType.TinyInt: w.Byte(0x26); w.Byte(1); break;
                case SqlType.Bit: w.Byte(0x68); w.Byte(1); break;
                case SqlType.Float: w.Byte(0x6D); w.Byte(8); break;
                case SqlType.Real: w.Byte(0x6D); w.Byte(4); break;
                // Decimals are always described with 17 bytes, whatever their precision. SQL
                // Server sizes this by precision.
                case SqlType.Decimal: w.Byte(0x6A); w.Byte(17); w.Byte(t.Precision); w.Byte(t.Scale); break;
                case SqlType.NVarChar:
                case SqlType.VarChar:
                    // varchar columns are described with the nvarchar type code, and WriteValue
                    // writes their values as UTF-16. SQL Server sends varchar in the collation's
                    // single-byte code page.
                    w.Byte(0xE7);
                    // The declared length is never sent: non-max columns always report 8000. SQL
                    // Server sends the column's own maximum length.
                    w.UShort(c.Plp ? (ushort)0xFFFF : (ushort)8000);
                    w.Bytes(TokenWriter.Collation);
                    break;
                case SqlType.VarBinary: w.Byte(0xA5); w.UShort(c.Plp ? (ushort)0xFFFF : (ushort)8000); break;
                case SqlType.DateTime: w.Byte(0x6F); w.Byte(8); break;
                // datetime2, time and datetimeoffset are always described with scale 7, whatever
                // scale the column declares, and WriteValue writes five time bytes to match. SQL
                // Server sends the declared scale.
                case SqlType.DateTime2: w.Byte(0x2A); w.Byte(7); break;
                case SqlType.Date: w.Byte(0x28); break;
                case SqlType.Time: w.Byte(0x29); w.Byte(7); break;
                case SqlType.DateTimeOffset: w.Byte(0x2B); w.Byte(7); break;
                case SqlType.Guid: w.Byte(0x24); w.Byte(16); break;
            }
        }

        /// <summary>Writes one value of a ROW token; value is already of the column's .NET type or DBNull.</summary>
        public static void WriteValue(TokenWriter w, Column c, object v)
        {
            bool isNull = v == null || v is DBNull;
            switch (c.Spec.Type)
            {
                case SqlType.NVarChar:
                case SqlType.VarChar:
                case SqlType.VarBinary:
                    byte[] data = isNull ? null : v is byte[] bytes ? bytes : Encoding.Unicode.GetBytes((string)v);
                    if (c.Plp)
                    {
                        if (data == null) { w.ULong(ulong.MaxValue); return; }
                        w.ULong((ulong)data.Length);
                        if (data.Length > 0) { w.UInt((uint)data.Length); w.Bytes(data); }
                        w.UInt(0);
                    }
                    else if (data == null)
                        w.UShort(0xFFFF);
                    else
                    {
                        w.UShort((ushort)data.Length);
                        w.Bytes(data);
                    }
                    return;
            }
            if (isNull)
            {
                w.Byte(0);
                return;
            }
            switch (c.Spec.Type)
            {
                case SqlType.Int: w.Byte(4); w.Int((int)v); break;
                case SqlType.BigInt: w.Byte(8); w.Long((long)v); break;
                case SqlType.SmallInt: w.Byte(2); w.Short((short)v); break;
                case SqlType.TinyInt: w.Byte(1); w.Byte((byte)v); break;
                case SqlType.Bit: w.Byte(1); w.Byte((bool)v ? (byte)1 : (byte)0); break;
                case SqlType.Float: w.Byte(8); w.Double((double)v); break;
                case SqlType.Real: w.Byte(4); w.Float((float)v); break;
                case SqlType.Decimal:
                    {
                        decimal d = Math.Round((decimal)v, Math.Min((int)c.Spec.Scale, 28), MidpointRounding.AwayFromZero);
                        string digits = Math.Abs(d).ToString("F" + c.Spec.Scale, CultureInfo.InvariantCulture).Replace(".", "");
                        var mag = BigInteger.Parse(digits).ToByteArray(true, false);
                        w.Byte(17);
                        w.Byte(d < 0 ? (byte)0 : (byte)1);
                        var buf = new byte[16];
                        Buffer.BlockCopy(mag, 0, buf, 0, Math.Min(16, mag.Length));
                        w.Bytes(buf);
                        break;
                    }
                case SqlType.DateTime:
                    {
                        var dt = (DateTime)v;
                        // Dates before 1753 are moved to 1753-01-01 instead of failing. SQL Server
                        // rejects datetime values outside its range.
                        if (dt.Year < 1753)
                            dt = new DateTime(1753, 1, 1);
                        int days = (int)(dt.Date - Base1900).TotalDays;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        w.Byte(8); w.Int(days); w.UInt((uint)ticks);
                        break;
                    }
                case SqlType.DateTime2: w.Byte(8); WriteTime(w, ((DateTime)v).TimeOfDay); WriteDate(w, (DateTime)v); break;
                case SqlType.Date: w.Byte(3); WriteDate(w, (DateTime)v); break;
                case SqlType.Time: w.Byte(5); WriteTime(w, (TimeSpan)v); break;
                case SqlType.DateTimeOffset:
                    {
                        var dto = (DateTimeOffset)v;
                        var utc = dto.UtcDateTime;
                        w.Byte(10); WriteTime(w, utc.TimeOfDay); WriteDate(w, utc); w.Short((short)dto.Offset.TotalMinutes);
                        break;
                    }
                case SqlType.Guid: w.Byte(16); w.Bytes(((Guid)v).ToByteArray()); break;
            }
        }

        private static void WriteTime(TokenWriter w, TimeSpan t)
        {
            long ticks = t.Ticks % TimeSpan.TicksPerDay;
            for (int i = 0; i < 5; i++)
                w.Byte((byte)(ticks >> (8 * i)));
        }

        private static void WriteDate(TokenWriter w, DateTime d)
        {
            int days = (int)(d.Date - DateTime.MinValue).TotalDays;
            w.Byte((byte)days); w.Byte((byte)(days >> 8)); w.Byte((byte)(days >> 16));
        }

        private static TimeSpan ReadTime(TdsReader r, int scale, int len)
        {
            long v = 0;
            for (int i = 0; i < len; i++)
                v |= (long)r.Byte() << (8 * i);
            for (int i = scale; i < 7; i++)
                v *= 10;
            return new TimeSpan(v);
        }

        private static DateTime ReadDate(TdsReader r)
        {
            int days = r.Byte() | (r.Byte() << 8) | (r.Byte() << 16);
            return DateTime.MinValue.AddDays(days);
        }

        private static int TimeLength(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;

        /// <summary>Reads one RPC parameter: name, status, type and value (DBNull for NULL).</summary>
        public static RpcParam ReadParam(TdsReader r)
        {
            var p = new RpcParam { Name = r.BVarChar(), Status = r.Byte() };
            byte type = r.Byte();
            object v = DBNull.Value;
            switch (type)
            {
                case 0x30: p.Spec = new TypeSpec(SqlType.TinyInt); v = r.Byte(); break;
                case 0x34: p.Spec = new TypeSpec(SqlType.SmallInt); v = r.Short(); break;
                case 0x38: p.Spec = new TypeSpec(SqlType.Int); v = r.Int(); break;
                case 0x7F: p.Spec = new TypeSpec(SqlType.BigInt); v = r.Long(); break;
                case 0x32: p.Spec = new TypeSpec(SqlType.Bit); v = r.Byte() != 0; break;
                case 0x3B: p.Spec = new TypeSpec(SqlType.Real); v = r.Float(); break;
                case 0x3E: p.Spec = new TypeSpec(SqlType.Float); v = r.Double(); break;
                case 0x3D: p.Spec = new TypeSpec(SqlType.DateTime); v = ReadDateTime(r, 8); break;
                case 0x3A: p.Spec = new TypeSpec(SqlType.DateTime); v = ReadDateTime(r, 4); break;
                case 0x3C: p.Spec = new TypeSpec(SqlType.Decimal) { Precision = 19, Scale = 4 }; v = ReadMoney(r, 8); break;
                case 0x7A: p.Spec = new TypeSpec(SqlType.Decimal) { Precision = 10, Scale = 4 }; v = ReadMoney(r, 4); break;
                case 0x26:
                    {
                        int max = r.Byte(), len = r.Byte();
                        p.Spec = new TypeSpec(max == 1 ? SqlType.TinyInt : max == 2 ? SqlType.SmallInt : max == 4 ? SqlType.Int : SqlType.BigInt);
                        if (len == 1) v = r.Byte(); else if (len == 2) v = r.Short(); else if (len == 4) v = r.Int(); else if (len == 8) v = r.Long();
                        break;
                    }
                case 0x68: r.Byte(); p.Spec = new TypeSpec(SqlType.Bit); if (r.Byte() > 0) v = r.Byte() != 0; break;
                case 0x6D:
                    {
                        int max = r.Byte(), len = r.Byte();
                        p.Spec = new TypeSpec(max == 4 ? SqlType.Real : SqlType.Float);
                        if (len == 4) v = r.Float(); else if (len == 8) v = r.Double();
                        break;
                    }
                case 0x6E: { r.Byte(); int len = r.Byte(); p.Spec = new TypeSpec(SqlType.Decimal) { Precision = 19, Scale = 4 }; if (len > 0) v = ReadMoney(r, len); break; }
                case 0x6F: { r.Byte(); int len = r.Byte(); p.Spec = new TypeSpec(SqlType.DateTime); if (len > 0) v = ReadDateTime(r, len); break; }
                case 0x6A:
                case 0x6C:
                    {
                        r.Byte();
                        p.Spec = new TypeSpec(SqlType.Decimal) { Precision = r.Byte(), Scale = r.Byte() };
                        int len = r.Byte();
                        if (len > 0)
                        {
                            bool positive = r.Byte() == 1;
                            var mag = new BigInteger(r.Bytes(len - 1), true, false);
                            decimal d = (decimal)mag / (decimal)BigInteger.Pow(10, p.Spec.Scale);
                            v = positive ? d : -d;
                        }
                        break;
                    }
                case 0x24: { r.Byte(); int len = r.Byte(); p.Spec = new TypeSpec(SqlType.Guid); if (len == 16) v = new Guid(r.Bytes(16)); break; }
                case 0x28: { p.Spec = new TypeSpec(SqlType.Date); if (r.Byte() > 0) v = ReadDate(r); break; }
                case 0x29: { int scale = r.Byte(); p.Spec = new TypeSpec(SqlType.Time); if (r.Byte() > 0) v = ReadTime(r, scale, TimeLength(scale)); break; }
                case 0x2A:
                    {
                        int scale = r.Byte();
                        p.Spec = new TypeSpec(SqlType.DateTime2);
                        if (r.Byte() > 0) { var t = ReadTime(r, scale, TimeLength(scale)); v = ReadDate(r).Add(t); }
                        break;
                    }
                case 0x2B:
                    {
                        int scale = r.Byte();
                        p.Spec = new TypeSpec(SqlType.DateTimeOffset);
                        if (r.Byte() > 0)
                        {
                            var t = ReadTime(r, scale, TimeLength(scale));
                            var utc = ReadDate(r).Add(t);
                            var offset = TimeSpan.FromMinutes(r.Short());
                            v = new DateTimeOffset(utc.Add(offset), offset);
                        }
                        break;
                    }
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                    {
                        bool unicode = type == 0xE7 || type == 0xEF;
                        int max = r.UShort();
                        r.Bytes(5);
                        p.Spec = new TypeSpec(unicode ? SqlType.NVarChar : SqlType.VarChar, max == 0xFFFF);
                        byte[] data = max == 0xFFFF ? r.Plp() : ReadShortData(r);
                        if (data != null) v = unicode ? Encoding.Unicode.GetString(data) : Ansi.GetString(data);
                        break;
                    }
                case 0xA5:
                case 0xAD:
                    {
                        int max = r.UShort();
                        p.Spec = new TypeSpec(SqlType.VarBinary, max == 0xFFFF);
                        byte[] data = max == 0xFFFF ? r.Plp() : ReadShortData(r);
                        if (data != null) v = data;
                        break;
                    }
                case 0x63:
                case 0x23:
                case 0x22:
                    {
                        r.Int();
                        if (type != 0x22) r.Bytes(5);
                        p.Spec = new TypeSpec(type == 0x63 ? SqlType.NVarChar : type == 0x23 ? SqlType.VarChar : SqlType.VarBinary, true);
                        int len = r.Int();
                        if (len >= 0)
                        {
                            var data = r.Bytes(len);
                            v = type == 0x63 ? Encoding.Unicode.GetString(data) : type == 0x23 ? Ansi.GetString(data) : (object)data;
                        }
                        break;
                    }
                default:
                    // Parameter types that have no case here, such as xml, sql_variant and
                    // table-valued parameters, fail with this error. SQL Server accepts them.
                    throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Parameter " + p.Name + ": data type 0x" + type.ToString("X2") + " is unknown.");
            }
            p.Value = v;
            return p;
        }

        private static byte[] ReadShortData(TdsReader r)
        {
            int len = r.UShort();
            return len == 0xFFFF ? null : r.Bytes(len);
        }

        private static DateTime ReadDateTime(TdsReader r, int len)
        {
            if (len == 4)
                return Base1900.AddDays(r.UShort()).AddMinutes(r.UShort());
            int days = r.Int();
            uint ticks = r.UInt();
            return Base1900.AddDays(days).AddTicks((long)Math.Round(ticks * (double)TimeSpan.TicksPerSecond / 300));
        }

        private static decimal ReadMoney(TdsReader r, int len)
        {
            long v = len == 4 ? r.Int() : ((long)r.Int() << 32) | r.UInt();
            return v / 10000m;
        }

        // ---- values kept in SQLite ----

        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fffffff";
        private static readonly Regex OffsetRx = new Regex(@"^(.*?)\s*(Z|[+-]\d{1,2}:\d{2})$", RegexOptions.Compiled);

        /// <summary>A .NET value as SQLite stores it: integers, reals, text (dates in a fixed form) and blobs.</summary>
        public static object ToSqlite(object v)
        {
            switch (v)
            {
                case null: return DBNull.Value;
                case DBNull _: return v;
                case bool b: return b ? 1L : 0L;
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _: case long _: return Convert.ToInt64(v);
                case ulong u: return (long)u;
                case float f: return (double)f;
                case double _: return v;
                // Decimals with a fraction are stored as double, so they keep only what a double
                // can hold. SQL Server keeps decimal values exact.
                case decimal d: return decimal.Truncate(d) == d && Math.Abs(d) < long.MaxValue ? (object)(long)d : (double)d;
                // DateTime values are stored with all seven fractional digits, so a datetime is
                // not rounded to 1/300 second on storage as SQL Server rounds it. Only WriteValue
                // rounds, on output.
                case DateTime dt: return dt.ToString(DateFormat, CultureInfo.InvariantCulture);
                case DateTimeOffset dto: return dto.ToString(DateFormat + " zzz", CultureInfo.InvariantCulture);
                case TimeSpan ts: return TimeText(ts);
                case Guid g: return g.ToString().ToUpperInvariant();
                default: return v;
            }
        }

        public static string TimeText(TimeSpan ts)
        {
            long t = ts.Ticks % TimeSpan.TicksPerDay;
            if (t < 0) t += TimeSpan.TicksPerDay;
            var x = new TimeSpan(t);
            return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}.{3:0000000}", x.Hours, x.Minutes, x.Seconds, t % TimeSpan.TicksPerSecond);
        }

        /// <summary>A value read from SQLite, converted to the .NET type of the column's SQL type.</summary>
        public static object FromSqlite(object v, TypeSpec t)
        {
            if (v == null || v is DBNull)
                return DBNull.Value;
            var inv = CultureInfo.InvariantCulture;
            switch (t.Type)
            {
                case SqlType.Int: return (int)ToLong(v);
                case SqlType.BigInt: return ToLong(v);
                case SqlType.SmallInt: return (short)ToLong(v);
                case SqlType.TinyInt: return (byte)ToLong(v);
                case SqlType.Bit: return ToBool(v);
                case SqlType.Float: return v is string s1 ? double.Parse(s1, inv) : Convert.ToDouble(v, inv);
                case SqlType.Real: return v is string s2 ? float.Parse(s2, inv) : Convert.ToSingle(v, inv);
                case SqlType.Decimal: return v is string s3 ? decimal.Parse(s3, NumberStyles.Float, inv) : Convert.ToDecimal(v, inv);
                case SqlType.NVarChar:
                case SqlType.VarChar:
                    return v is byte[] b1 ? Encoding.UTF8.GetString(b1) : v is double dbl ? dbl.ToString("R", inv) : Convert.ToString(v, inv);
                case SqlType.VarBinary: return v is byte[] ? v : Encoding.UTF8.GetBytes(Convert.ToString(v, inv));
                case SqlType.DateTime:
                case SqlType.DateTime2: return ParseDateTime(v);
                case SqlType.Date: return ParseDateTime(v).Date;
                case SqlType.Time: return ParseTime(v);
                case SqlType.DateTimeOffset: return ParseDto(v);
                case SqlType.Guid: return v is byte[] b2 ? new Guid(b2) : Guid.Parse(Convert.ToString(v, inv));
            }
            return v;
        }

        public static long ToLong(object v)
        {
            if (v is string s)
            {
                s = s.Trim();
                if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out long l))
                    return l;
                if (bool.TryParse(s, out bool b))
                    return b ? 1 : 0;
                return (long)decimal.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (v is double d)
                return (long)Math.Truncate(d);
            return Convert.ToInt64(v, CultureInfo.InvariantCulture);
        }

        public static bool ToBool(object v)
        {
            if (v is string s && bool.TryParse(s.Trim(), out bool b))
                return b;
            return ToLong(v) != 0;
        }

        public static DateTime ParseDateTime(object v)
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            var m = OffsetRx.Match(s);
            if (m.Success && s.Contains('-') && (s.Contains(':') || m.Groups[2].Value == "Z") && m.Groups[1].Value.Length >= 8)
                return ParseDto(v).DateTime;
            if (s.Length == 8 && long.TryParse(s, out _))
                return DateTime.ParseExact(s, "yyyyMMdd", CultureInfo.InvariantCulture);
            var dt = DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.NoCurrentDateDefault);
            return dt.Year == 1 && dt.Month == 1 && dt.Day == 1 && !s.Contains('-') ? new DateTime(1900, 1, 1).Add(dt.TimeOfDay) : dt;
        }

        /// <summary>A datetimeoffset; text without an offset counts as +00:00, as SQL Server converts datetime.</summary>
        public static DateTimeOffset ParseDto(object v)
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            var m = OffsetRx.Match(s);
            if (m.Success && m.Groups[1].Value.Length >= 8 && m.Groups[1].Value.Contains('-'))
            {
                var local = DateTime.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
                var off = m.Groups[2].Value == "Z" ? TimeSpan.Zero : TimeSpan.Parse(m.Groups[2].Value.TrimStart('+'), CultureInfo.InvariantCulture);
                return new DateTimeOffset(local, off);
            }
            return new DateTimeOffset(DateTime.SpecifyKind(ParseDateTime(s), DateTimeKind.Unspecified), TimeSpan.Zero);
        }

        public static TimeSpan ParseTime(object v)
        {
            string s = Convert.ToString(v, CultureInfo.InvariantCulture).Trim();
            if (s.Contains('-'))
                return ParseDateTime(s).TimeOfDay;
            return TimeSpan.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>CAST/CONVERT of a SQLite value to a T-SQL type, as stored in SQLite again.</summary>
        public static object Cast(object v, string type)
        {
            if (v == null || v is DBNull)
                return DBNull.Value;
            var t = TypeSpec.Parse(type) ?? throw new SqlError(243, "Type " + type + " is not a defined system type.");
            switch (t.Type)
            {
                // Integer casts are not range-checked for the target size. CAST of 3000000000 AS
                // int keeps that value here, where SQL Server raises an arithmetic overflow.
                case SqlType.Int: case SqlType.BigInt: case SqlType.SmallInt: case SqlType.TinyInt: return ToLong(v);
                case SqlType.Bit: return ToBool(v) ? 1L : 0L;
                case SqlType.Float: case SqlType.Real: return Convert.ToDouble(FromSqlite(v, new TypeSpec(SqlType.Float)));
                // A cast to decimal gives a double, so the result is exact only as far as a double
                // can hold it, unlike SQL Server's decimal.
                case SqlType.Decimal: return (double)Math.Round((decimal)FromSqlite(v, t), t.Scale);
                case SqlType.NVarChar: case SqlType.VarChar: return FromSqlite(v, t);
                case SqlType.VarBinary: return FromSqlite(v, t);
                default: return ToSqlite(FromSqlite(v, t));
            }
        }
    }

    internal sealed class RpcParam
    {
        public string Name;
        public byte Status;
        public TypeSpec Spec;
        public object Value;
    }
}
