/*
 * Describes how a custom client table relates to another table: one of three relation kinds, with
 * the column lists held as plain strings.
 */
namespace WelriVio.Database
{
    public enum CustomRelationType
    {
        Aggregate = 0,
        Reference = 1,
        ObjectConnection = 2
    }
 
    public interface ICustomRelation {
        CustomRelationType Type { get; }
        string Entity { get; }
        string ClientTable { get; }
        string MyColumns { get; }
        string ReferencedClientTable { get; }
        string ReferencedColumns { get; }
        string ColumnNamesInKeyRef { get; }
        /// <summary>
        /// Nullable, so it can stay unset.
        /// </summary>
        bool? IsDependentDetail {  get; }
    }
}
