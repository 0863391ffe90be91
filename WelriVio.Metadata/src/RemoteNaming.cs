using System.Text;

namespace WelriVio.Metadata
{
    /// <summary>
    /// Converts between local lower_underscore table names and the server's PascalCase entity
    /// names, e.g. "mobile_work_order" and "MobileWorkOrder". Attributes travel under their
    /// lower_underscore column names, e.g. "ObjKey" as "obj_key".
    /// </summary>
    public static class RemoteNaming
    {
        public static string ToEntityName(string tableName) => ToPascalCase(tableName);

        public static string ToServerEntityName(string tableName) => ToPascalCase(tableName);

        public static string ToServerAttributeName(string attributeName) => ToLowerUnderscore(attributeName);

        public static string ToServerColumnName(string attributeName) => ToLowerUnderscore(attributeName);

        public static string ToServerEntityReferenceName(string referenceName) => ToPascalCase(referenceName);

        public static string ToTableName(string entityName) => ToLowerUnderscore(entityName);

        public static string ToColumnName(string attributeName) => ToLowerUnderscore(attributeName);

        /// <summary>
        /// "_" is dropped and upper-cases the next character, as does "$" (which is kept).
        /// "mobile_work_order" gives "MobileWorkOrder", "a$b" gives "A$B". Null and empty come back
        /// unchanged.
        /// </summary>
        private static string ToPascalCase(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            var sb = new StringBuilder(name.Length);
            var upper = true;
            foreach (var c in name)
            {
                if (c == '_')
                {
                    upper = true;
                    continue;
                }

                sb.Append(upper ? char.ToUpperInvariant(c) : c);
                upper = c == '$';
            }

            return sb.ToString();
        }

        /// <summary>
        /// Each upper-case letter gets "_" before it, except at the start or after "$" or "_".
        /// "ObjKey" gives "obj_key", "ABC" gives "a_b_c".
        /// </summary>
        private static string ToLowerUnderscore(string name)
        {
            if (string.IsNullOrEmpty(name))
                return name;

            // Room for eight inserted underscores; more only grows the builder.
            var sb = new StringBuilder(name.Length + 8);
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsUpper(c))
                {
                    if (i > 0 && name[i - 1] != '$' && name[i - 1] != '_')
                        sb.Append('_');
                    sb.Append(char.ToLowerInvariant(c));
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
