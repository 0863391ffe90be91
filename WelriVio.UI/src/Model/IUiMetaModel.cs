/*
 * Resolves UI table metadata from a meta table or a row type; FormBuilder treats null as meaning
 * no table.
 */
using WelriVio.Database;
using System;

namespace WelriVio.UI.Model
{
    /// <summary>
    /// IUiMetaModel interface
    /// </summary>
    public interface IUiMetaModel : IMapEnumeration
    {
        IUiMetaTable GetTable( IMetaTable metaTable );
        IUiMetaTable GetTable( Type rowType );
    }
}
