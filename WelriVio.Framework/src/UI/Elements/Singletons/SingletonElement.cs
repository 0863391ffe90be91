using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;

namespace WelriVio.Framework.UI.Elements.Singletons
{
    /// <summary>
    /// Loads the one record of its data source (for example a settings record) and lets the page edit it.
    /// </summary>
    public class SingletonElement : RecordLoaderElement
    {
        private readonly IMetadata _metadata;

        protected override bool CheckForSingleRecord => true;

        public SingletonElement(IMetadata metadata) : base(metadata)
        {
            _metadata = metadata;
        }

        protected override CpiRecordLoader OnInitializeRecordLoader() => _metadata.FindSingleton(ProjectionName, Content?.Singleton);
    }
}
