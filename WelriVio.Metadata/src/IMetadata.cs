/*
 * Access to client metadata, the database meta model and navigation data. It also looks up record
 * types by projection and type name, and functions and actions by projection and full name.
 */
using WelriVio.Metadata.Cpi;

namespace WelriVio.Metadata
{
    public interface IMetadata
    {
        CpiMetadata CpiMetaData { get; }
        global::WelriVio.Database.IMetaModel MetaModel { get; }
        Navigation.NavigationData NavigationData { get; }

        RecordType GetRecordType(string projectionName, string recordTypeName);
        FunctionInfo GetFunctionInfo(string projectionName, string functionFullName);
        ActionInfo GetActionInfo(string projectionName, string actionFullName);
    }
}
