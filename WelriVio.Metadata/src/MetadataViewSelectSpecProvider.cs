/*
 * Callback that builds a select spec for a table from metadata.
 */
using WelriVio.Database;

namespace WelriVio.Metadata
{
    public delegate ISelectSpec MetadataViewSelectSpecProvider(IMetadata metadata, IMetaTable table);
}
