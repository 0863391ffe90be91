/*
 * Opens list-of-values pickers three ways: for a lookup field with view data, for an entity query
 * with a preselected key that returns the chosen key, or for a lookup field and reference against
 * record data.
 */
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Fields;

namespace WelriVio.Framework.UI.Lookups
{
    public interface ILovService
    {
        Task<bool> OpenLovAsync(LookupField field, CpiField cpifield, ViewData viewData);

        Task<ObjPrimaryKey> OpenLovAsync(EntityQuery entityQuery, CpiSelector selector, string title, ObjPrimaryKey selectedRecord);

        Task<bool> OpenLovAsync(LookupField field, CpiReference reference, RecordData data);
    }
}
