/*
 * Describes a data type with an optional subtype and collection flag, and CpiParam adds a name so
 * parameters and variables share the same shape.
 */
using Newtonsoft.Json;

namespace WelriVio.Metadata.Cpi
{
    public class CpiTypeInfo
    {
        [JsonProperty(PropertyName = "dataType")]
        public CpiDataType DataType { get; set; }

        [JsonProperty(PropertyName = "subType")]
        public string SubType { get; set; }

        [JsonProperty(PropertyName = "collection")]
        public bool IsCollection { get; set; }

        /// <summary>
        /// Appends &lt;S&gt; only for a non-empty SubType, then wraps everything in List&lt;...&gt;
        /// for collections; with DataType printing as D, SubType S and IsCollection true, the
        /// result is List&lt;D&lt;S&gt;&gt;.
        /// </summary>
        public override string ToString()
        {
            string ret = DataType.ToString();
            if (!string.IsNullOrEmpty(SubType))
                ret += $"<{SubType}>";
            if (IsCollection)
                ret = $"List<{ret}>";

            return ret;
        }
    }

    public class CpiParam : CpiTypeInfo
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
