using System;
using EvroLor.Utils.Data;
using Xunit;

namespace QuavaTor.Tests
{
    public class ObjectExtensionsTests
    {
        [Fact]
        public void DbNullGivesDefaultOrNull()
        {
            object dbNull = DBNull.Value;
            // DBNull gives the type's default, the given default or null, depending on the method.
            Assert.Equal(0UL, dbNull.ToULongOrDefault());
            Assert.Equal(7, dbNull.ToIntOrDefault(7));
            Assert.Null(dbNull.ToFloatOrNull());
            Assert.Null(dbNull.ToDateTimeOrNull());
            Assert.Null(dbNull.ToStringOrNull());
            Assert.Equal("de-DE", dbNull.ToStringOrDefault("de-DE"));
            Assert.False(dbNull.ToBoolOrDefault());
        }

        [Fact]
        public void ReaderValuesAndTextAreConverted()
        {
            // A bigint column arrives as long and converts to ulong.
            object bigint = 42L;
            Assert.Equal(42UL, bigint.ToULongOrDefault());
            Assert.Equal(2.5f, ((object)2.5d).ToFloatOrNull());
            Assert.Equal(123UL, "123".ToULongOrDefault());
            // Text that cannot be parsed gives 0 instead of throwing.
            Assert.Equal(0UL, "abc".ToULongOrDefault());
            // A DateTimeOffset is read as its date and time.
            Assert.Equal(new DateTime(2024, 1, 2), ((object)new DateTimeOffset(2024, 1, 2, 0, 0, 0, TimeSpan.Zero)).ToDateTimeOrDefault());
            var local = new DateTime(2024, 1, 2, 8, 0, 0);
            // A local DateTime gets the local offset.
            Assert.Equal(new DateTimeOffset(local), ((object)local).ToDateTimeOffsetOrDefault());
        }

        [Fact]
        public void NullGoesToTheDatabaseAsDbNull()
        {
            float? empty = null;
            float? value = 1.5f;
            // Null becomes the single DBNull.Value instance. A value passes through unchanged.
            Assert.Same(DBNull.Value, empty.ToObjectOrDBNull());
            Assert.Equal(1.5f, value.ToObjectOrDBNull());
        }
    }
}
