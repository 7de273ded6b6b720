/*
 * Unit tests that pin down ConvertUtil's conversions: typed reads with a fallback default, lenient
 * boolean parsing, fixed date and SQL literal formats, mappings among CLR, DbType and SqlDbType
 * types, and byte and stream round trips. Each test is a list of separate assertions, so one
 * expectation can change without touching the others. TrickleStream, declared at the end, makes
 * every Read return a single byte so that ToBytes has to keep reading until the stream runs out.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace MyLib.Tests
{
    public class ConvertUtilTests
    {
        [Fact]
        public void ConvertsValuesWithDefaults()
        {
            Assert.Equal(12, ConvertUtil.ToInt32("12"));
            // Text that cannot be parsed yields the given default, and DBNull with no default
            // yields 0.
            Assert.Equal(5, ConvertUtil.ToInt32("x", 5));
            Assert.Equal(0, ConvertUtil.ToInt32(DBNull.Value));
            Assert.Equal(7m, ConvertUtil.ToDecimal(7L));
            Assert.Equal("", ConvertUtil.ToString(DBNull.Value));
            Assert.Equal("none", ConvertUtil.ToString(null, "none"));
            Assert.Equal(DateTime.MinValue, ConvertUtil.ToDateTime("not a date"));
            // 70000 is outside Int16's range of -32768 to 32767, so the conversion throws instead
            // of falling back to a default.
            Assert.Throws<OverflowException>(() => ConvertUtil.ToInt16(70000));
        }

        [Fact]
        public void BooleanReadsWordsOnesAndZeros()
        {
            // Case is ignored, and as " 1 " shows, surrounding spaces are trimmed.
            Assert.True(ConvertUtil.ToBoolean("TRUE"));
            Assert.True(ConvertUtil.ToBoolean(" 1 "));
            // A recognised "0" wins over a default of true; only unrecognised text such as "yes"
            // falls back to the default.
            Assert.False(ConvertUtil.ToBoolean("0", true));
            Assert.True(ConvertUtil.ToBoolean("yes", true));
            Assert.True(ConvertUtil.ToBoolean(1L));
            // A number counts as true only when it equals 1, so 2 is false.
            Assert.False(ConvertUtil.ToBoolean(2));
            Assert.True(ConvertUtil.ToBoolean(DBNull.Value, true));
        }

        [Fact]
        public void FormatsDateStrings()
        {
            DateTime date = new DateTime(2024, 3, 5, 9, 7, 4);
            Assert.Equal("2024-03-05", ConvertUtil.ToDateString(date));
            Assert.Equal("2024-03-05 09:07:04", ConvertUtil.ToDateTimeString(date));
            // Expected as the start of the day plus one second, with the hour not zero-padded,
            // while ToMaxDateTime gives the last second of the same day.
            Assert.Equal("2024-03-05 0:00:01", ConvertUtil.ToMinDateTimeString(date));
            Assert.Equal(new DateTime(2024, 3, 5, 23, 59, 59), ConvertUtil.ToMaxDateTime(date));
            // Only hours and minutes, each padded to two digits.
            Assert.Equal("09:07", ConvertUtil.ToTimeString(date));
            Assert.Equal("", ConvertUtil.ToShortDateString(DBNull.Value));
        }

        [Fact]
        public void WritesSqlStrings()
        {
            // The trailing space is trimmed and the single quote doubled; no surrounding quotes
            // are added.
            Assert.Equal("O''Neil", ConvertUtil.ToSqlString("O'Neil "));
            Assert.Equal("null", ConvertUtil.ToSqlString((object)null));
            // A time on the DateTime.MinValue day, here three hours in, still comes out as the SQL
            // keyword null and not as a date.
            Assert.Equal("null", ConvertUtil.ToSqlString(DateTime.MinValue.AddHours(3)));
            // Numbers are written as plain text, and boxed strings get the same quote doubling.
            Assert.Equal("42", ConvertUtil.ToSqlString((object)42));
            Assert.Equal("it''s", ConvertUtil.ToSqlString((object)"it's"));
        }

        [Fact]
        public void MapsTypesWithStringFallback()
        {
            Assert.Equal(DbType.Int32, ConvertUtil.ToDbType(typeof(int)));
            // A type with no mapping, such as float, and null both fall back to DbType.String; a
            // value is mapped by its runtime type, as the Guid shows.
            Assert.Equal(DbType.String, ConvertUtil.ToDbType(typeof(float)));
            Assert.Equal(DbType.String, ConvertUtil.ToDbType((object)null));
            Assert.Equal(DbType.Guid, ConvertUtil.ToDbType(Guid.Empty));
            Assert.Equal(SqlDbType.Image, ConvertUtil.ToSqlDbType(typeof(byte[])));
            Assert.Equal(SqlDbType.VarChar, ConvertUtil.ToSqlDbType(DbType.Single));
            Assert.Equal(typeof(long), ConvertUtil.ToNetType(SqlDbType.BigInt));
            Assert.Equal(DbType.Boolean, ConvertUtil.ToDbType(SqlDbType.Bit));
        }

        [Fact]
        public void ChecksTextKinds()
        {
            Assert.True(ConvertUtil.IsInt("12"));
            Assert.False(ConvertUtil.IsInt("1.5"));
            Assert.True(ConvertUtil.IsDecimal("1.5"));
            Assert.False(ConvertUtil.IsBoolean("maybe"));
            Assert.True(ConvertUtil.IsDateTime("2024-01-02"));
            Assert.False(ConvertUtil.IsDateTime("soon"));
        }

        [Fact]
        public void ConvertsToDestinationAndDatabaseTypes()
        {
            // The result comes back boxed as the destination type, so "7" becomes an int that
            // compares equal to 7.
            Assert.Equal(7, ConvertUtil.ToDestinationType(typeof(int), "7"));
            Assert.Null(ConvertUtil.ToDestinationType(typeof(int), null));
            Guid id = Guid.NewGuid();
            Assert.Equal(id, ConvertUtil.ToDestinationType(typeof(Guid), id.ToString()));
            // A nullable destination converts to its underlying type, and bad text throws
            // FormatException rather than returning a default.
            Assert.Equal(5, ConvertUtil.ToDestinationType(typeof(int?), "5"));
            Assert.Throws<FormatException>(() => ConvertUtil.ToDestinationType(typeof(Guid), "nope"));
            // null and DBNull both become DBNull.Value; when a DbType is given the value is
            // converted, so "5" becomes 5 and 3 becomes "3".
            Assert.Equal(DBNull.Value, ConvertUtil.ToDbValue(null));
            Assert.Equal(DBNull.Value, ConvertUtil.ToDbValue(typeof(int), DBNull.Value));
            Assert.Equal(5, ConvertUtil.ToDbValue(DbType.Int32, "5"));
            Assert.Equal("3", ConvertUtil.ToDbValue(DbType.String, 3));
        }

        [Fact]
        public void ReadsStreamsFromTheStart()
        {
            Stream stream = ConvertUtil.ToStream(new byte[] { 1, 2, 3 });
            // ToBytes returns the whole content and leaves the stream rewound to position 0.
            Assert.Equal(new byte[] { 1, 2, 3 }, ConvertUtil.ToBytes(stream));
            Assert.Equal(0, stream.Position);
            // Reading starts from the beginning even when the stream already sits at position 2.
            Assert.Equal(new byte[] { 1, 2, 3 }, ConvertUtil.ToBytes(new MemoryStream(new byte[] { 1, 2, 3 }) { Position = 2 }));
            // Each read here returns one byte, so all three bytes come back only if ToBytes keeps
            // reading after short reads.
            Assert.Equal(new byte[] { 1, 2, 3 }, ConvertUtil.ToBytes(new TrickleStream(new byte[] { 1, 2, 3 })));
        }
    }

    /// <summary>A stream whose reads return one byte at a time, as file and network streams may.</summary>
    internal class TrickleStream : MemoryStream
    {
        public TrickleStream(byte[] bytes) : base(bytes) { }

        /// <summary>
        /// Caps every read at one byte; the Stream contract allows a read to return fewer bytes
        /// than asked, and 0 still marks the end.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 1)); }
    }
}
