/*
 * Checks formatting and conversion helpers, SVG path parsing, database type codes and the text
 * logger. The culture test switches to German, whose decimal comma would show up in any
 * culture-dependent output, and restores the culture in finally so later tests are unaffected. The
 * logger test writes through an in-memory appender so each line and its flush flag can be read
 * back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using WelriVio.Utility;
using WelriVio.Utility.Formatters;
using WelriVio.Utility.Svg;
using Xunit;
using TypeCode = WelriVio.Utility.TypeCode;

namespace Weltador.Mobile.MWorkOrder.Tests.Bottom
{
    public class UtilityTests
    {
        private enum Colour { Red }

        /// <summary>
        /// Keeps each appended line with its flush flag, in call order. Dispose does nothing, so
        /// the lines stay readable after the logger is disposed.
        /// </summary>
        private sealed class RecordingAppender : ITextAppender
        {
            public readonly List<(string Line, bool Flush)> Lines = new List<(string, bool)>();
            public void AppendLine(string line, bool flush) => Lines.Add((line, flush));
            public void Dispose() { }
        }

        [Fact]
        public void Formatter_WritesInvariantTextWhateverTheCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1234.5", OrdinalValueFormatter.Instance.Format(1234.5));
                // Dates are written with a T and trimmed fractional seconds, so 250 ms appears as
                // ".25". Byte arrays come out base64 and null stays null.
                Assert.Equal("2024-03-01T08:05:00.25", ObjectConverter.ToString(new DateTime(2024, 3, 1, 8, 5, 0, 250)));
                Assert.Equal("AQI=", ObjectConverter.ToString(new byte[] { 1, 2 }));
                Assert.Null(ObjectConverter.ToString(null));
                Assert.Equal("'x'", ObjectConverter.ToPrettyString("x"));
                Assert.Equal(2.5, ObjectConverter.ToDouble("2.5"));
                Assert.Equal("1.5 -2.25", new SvgPoint(1.5f, -2.25f).ToSvgString());
                // Arc text is A, the two radii, the rotation, 0 for Small, 1 for Positive, then
                // the end point. The start point is not written.
                Assert.Equal("A2.5 2.5 0 0 1 1.5 -2.25", new SvgArcSegment(new SvgPoint(0, 0), 2.5f, 2.5f, 0, SvgArcSize.Small, SvgArcSweep.Positive, new SvgPoint(1.5f, -2.25f)).ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void SvgPath_CommandsAfterAClosePathStartAtTheFiguresStart()
        {
            // Segment indexes follow the commands: 0 M, 1 and 2 L, 3 Z, 4 L, 5 Z, 6 H. After each
            // Z the next command starts from the figure's start (10,10), so H40 keeps y 10 and
            // ends at (40,10).
            var segments = SvgPathBuilder.Parse("M10 10 L20 10 L20 20 Z L30 30 Z H40");

            Assert.Equal(new SvgPoint(10, 10), segments[4].Start);
            Assert.Equal(new SvgPoint(10, 10), segments[6].Start);
            Assert.Equal(new SvgPoint(40, 10), segments[6].End);
        }

        [Fact]
        public void Converter_ReadsStoredTicksAndKeepsOnlyTheTimeOfDay()
        {
            var value = new DateTime(2024, 3, 1, 8, 5, 0);

            // A boxed long is read as DateTime ticks, and ToTime keeps only 08:05:00 of the date.
            Assert.Equal(value, ObjectConverter.ToDateTime((object)value.Ticks));
            Assert.Equal(new TimeSpan(8, 5, 0).Ticks, ObjectConverter.ToTime(value).Ticks);
            Assert.Equal(new Guid("0f8fad5b-d9cb-469f-a165-70867728950e"), ObjectConverter.ToGuid("0f8fad5b-d9cb-469f-a165-70867728950e"));
        }

        [Theory]
        [InlineData(typeof(int?), TypeCode.Int32)]
        [InlineData(typeof(Colour), TypeCode.Enum)]
        [InlineData(typeof(byte[]), TypeCode.ByteArray)]
        [InlineData(typeof(TimeSpan), TypeCode.Unknown)]
        public void DbType_IsTheColumnCodeOrUnknown(Type type, TypeCode expected)
        {
            // The nullable wrapper is removed first, so int? gives Int32. TimeSpan has no column
            // code and gives Unknown.
            Assert.Equal(expected, TypeHelper.ValidateDbType(TypeHelper.GetNonNullableType(type)));
        }

        [Fact]
        public void TextLogger_WritesTypeTimeAndMessage_AndFlushesErrors()
        {
            var appender = new RecordingAppender();
            using (var logger = new TextLogger(appender))
            {
                logger.Log("boom", MessageType.Error);
                logger.Log("step", MessageType.Trace);
            }

            // A line is tab separated: the message type, then a time that is not checked, then the
            // text.
            var fields = appender.Lines[0].Line.Split('\t');
            Assert.Equal("Error", fields[0]);
            Assert.Equal("boom", fields[2]);
            // The error line is flushed as it is written; the trace line is not.
            Assert.True(appender.Lines[0].Flush);
            Assert.StartsWith("Trace\t", appender.Lines[1].Line);
            Assert.False(appender.Lines[1].Flush);
        }
    }
}
