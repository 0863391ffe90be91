/*
 * A data source for records that a projection's function returns, identified by the function name
 * on top of the base source's identity.
 */
using System;
using WelriVio.Metadata;

namespace WelriVio.AppData
{
    /// <summary>
    /// Records returned by a function of a projection.
    /// </summary>
    public sealed class FunctionDataSource : EntityDataSource
    {
        public string FunctionName { get; }

        public FunctionDataSource(IMetadata metadata, string projectionName, RecordType recordType, string functionName)
            : base(metadata, projectionName, recordType)
        {
            FunctionName = functionName ?? throw new ArgumentNullException(nameof(functionName));
        }

        public override bool IsTheSameAs(EntityDataSource dataSource)
            => base.IsTheSameAs(dataSource) && ((FunctionDataSource)dataSource).FunctionName == FunctionName;
    }
}
