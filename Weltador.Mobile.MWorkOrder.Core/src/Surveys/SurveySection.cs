/*
 * A survey section is an immutable pair of header and detail text with value equality. Two
 * sections are equal when both strings match, and the hash is built from the same two strings so
 * that equal sections hash alike.
 */
namespace Weltador.Mobile.MWorkOrder.Core.Surveys
{
    /// <summary>
    /// Represents a section of a survey
    /// </summary>
    public class SurveySection
    {
        public string Header { get; }
        public string Detail { get; }

        public SurveySection(string header, string detail)
        {
            this.Header = header;
            this.Detail = detail;
        }

        public override bool Equals(object obj)
        {
            var other = obj as SurveySection;
            if (other == null) return false;
            // String == treats two null headers or two null details as equal.
            return other.Header == this.Header && other.Detail == this.Detail;
        }

        private static bool ObjEqual(object x, object y)
        {
            // Two nulls count as equal, one null alone does not.
            if (x == null && y == null)
                return true;
            if (x == null || y == null)
                return false;
            return x.Equals(y);
        }

        public override int GetHashCode()
        {
            // For example, when both strings are null the result is 17 ^ 13 = 28.
            int result = 17;

            if (this.Header != null) result ^= Header.GetHashCode();
            result ^= 13;
            if (this.Detail != null) result ^= Detail.GetHashCode();

            return result;
        }

        public static bool Equals(SurveySection x, SurveySection y)
        {
            if (x == null && y == null)
                return true;
            if (x != null)
                return x.Equals(y);
            // When x is null and y is not, y.Equals(null) returns false.
            return y.Equals(x);
        }
    }
}
