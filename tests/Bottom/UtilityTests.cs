using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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

        private sealed class RecordingAppender : ITextAppender
        {
            public readonly List<(string Line, bool Flush)> Lines = new List<(string, bool)>();
            public void AppendLine(string line, bool flush) => Lines.Add((line, flush));
            public void Dispose() { }
        }

        private sealed class RecordingPath : IPathCreator
        {
            public readonly List<float[]> Beziers = new List<float[]>();
            public void AddBezier(SvgPoint start, SvgPoint c1, SvgPoint c2, SvgPoint end) => Beziers.Add(new[] { end.X, end.Y });
            public void AddBezier(float startX, float startY, float v1, float v2, float v3, float v4, float endX, float endY) => Beziers.Add(new[] { endX, endY });
            public void AddLine(SvgPoint start, SvgPoint end) { }
            public void CloseFigure() { }
            public void StartFigure(SvgPoint start, SvgPoint end) { }
        }

        [Fact]
        public void Formatter_WritesInvariantTextWhateverTheCulture()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("1234.5", OrdinalValueFormatter.Instance.Format(1234.5));
                Assert.Equal("2024-03-01T08:05:00.25", ObjectConverter.ToString(new DateTime(2024, 3, 1, 8, 5, 0, 250)));
                Assert.Equal("AQI=", ObjectConverter.ToString(new byte[] { 1, 2 }));
                Assert.Null(ObjectConverter.ToString(null));
                Assert.Equal("'x'", ObjectConverter.ToPrettyString("x"));
                Assert.Equal(2.5, ObjectConverter.ToDouble("2.5"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Converter_ReadsStoredTicksAndKeepsOnlyTheTimeOfDay()
        {
            var value = new DateTime(2024, 3, 1, 8, 5, 0);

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
            Assert.Equal(expected, TypeHelper.ValidateDbType(TypeHelper.GetNonNullableType(type)));
        }

        [Fact]
        public void PathParser_ReadsRelativeCommandsAndRunTogetherNumbers()
        {
            var segments = SvgPathBuilder.Parse("m10 10l5-5h.5.5v1e1z");

            Assert.Equal(new[] { "M10 10", "L15 5", "L15.5 5", "L16 5", "L16 15", "z" }, segments.Select(s => s.ToString()));
        }

        [Fact]
        public void Arc_IsDrawnAsQuarterTurnBeziersEndingAtItsEnd()
        {
            var arc = (SvgArcSegment)SvgPathBuilder.Parse("M0 0A5 5 0 0 1 10 0").Last;
            var path = new RecordingPath();

            arc.AddToPath(path);

            Assert.Equal(2, path.Beziers.Count);
            Assert.Equal(5, path.Beziers[0][0], 3);
            Assert.Equal(-5, path.Beziers[0][1], 3);
            Assert.Equal(new[] { 10f, 0f }, path.Beziers[1]);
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

            var fields = appender.Lines[0].Line.Split('\t');
            Assert.Equal("Error", fields[0]);
            Assert.Equal("boom", fields[2]);
            Assert.True(appender.Lines[0].Flush);
            Assert.StartsWith("Trace\t", appender.Lines[1].Line);
            Assert.False(appender.Lines[1].Flush);
        }

        [Fact]
        public void Emphasis_MapsToItsColour_AndUnknownGivesNone()
        {
            Assert.Equal(UmaColors.Warning, UmaColor.FromEmphasis("state-warning"));
            Assert.Null(UmaColor.FromEmphasis("sparkly"));
            Assert.Equal(UmaColor.FromArgb(255, 128, 128, 128), UmaColors.Black.Tint(UmaColors.White, 0.5));
            Assert.Equal(UmaColors.White, UmaColors.WeltadorPurpleDark.ToForegroundColor());
        }
    }
}
