/*
 * Supplies the sync handler base with data contexts and meta-model reloads by forwarding both
 * requests to the database controller passed in at construction.
 */
using WelriVio.Services.Sync;
using WelriVio.Utility;
using WelriVio.Data;

namespace WelriVio.Framework
{
	public class SyncDataHandler : SyncDataHandlerBase
	{
		IDatabaseController _db;
		
		public SyncDataHandler(ILogger logger, IDatabaseController db)
			: base(logger)
		{
			_db = db;
		}
		
		protected override DataContext GetDataContext()
		{
			return _db.CreateDataContext();
		}
		
		protected override void ReloadMetaModel()
		{
			_db.ReloadMetaModel();
		}
	}
}
