/*
 * Shows the sync transitions held by TransitionsListData as a list tab. Each row has two lines:
 * the transition name and its sync state. Failed rows are tinted red. In OnCreate, BuildUp runs
 * Initialize, which sets ListData and creates the adapter. OnCreateTabView then attaches that
 * adapter to the list view. Resume and pause toggle ListData.IsActive, and a tapped row is stored
 * as ListData.SelectedItem.
 */
using System.Diagnostics;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using WelriVio.AppData.Model;
using WelriVio.Data.Transitions;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Lists;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Lists;
using WelriVio.Utility;
using Unity;

namespace WelriVio.Framework.UI.Activities
{
	public class SyncMonitorTransactions : ListTab<TransitionsListData, TransitionItem>
	{
		/// <summary>
		/// Binds each TransitionItem to a two-line vertical layout built in code, not inflated.
		/// </summary>
		private class SyncMonitorTransactionsAdapter : ListAdapter<TransitionItem>
		{
			private readonly IDataContextProvider _db;

			public SyncMonitorTransactionsAdapter(IDataContextProvider db)
			{
				_db = db;
			}

			public override View GetItemView(
				TransitionItem item,
				View convertView,
				ViewGroup parent,
				int itemPosition
			)
			{
				// A recycled LinearLayout is reused. Otherwise a new one is built with the name
				// line as child 0 and the state line as child 1, the order the lookups below
				// depend on.
				if (!(convertView is LinearLayout view))
				{
					view = new LinearLayout(parent.Context)
					{
						Orientation = Android.Widget.Orientation.Vertical
					};

					view.AddView(new TextView(parent.Context, null, Resource.Attribute.textAppearanceListItem));
					view.AddView(new TextView(parent.Context, null, Resource.Attribute.textAppearanceListItemSmall));
				}

				var transitionView = view.GetChildAt(0) as TextView;
				var statusView = view.GetChildAt(1) as TextView;

				// The display name is derived from the row using the meta model, looked up again
				// on every bind.
				transitionView.Text = TransitionData.GetTransitionName(item.TransitionRow, _db.GetMetaModel());
				// Failed rows get a bright red name and dark red details. Every other state uses
				// dark gray and gray.
				transitionView.SetTextColor(item.TransitionRow.SyncState == SyncState.Failed
					? Color.Rgb(196, 0, 0)
					: Color.DarkGray);

				statusView.Text = GetDetailText(item.TransitionRow);
				statusView.SetTextColor(item.TransitionRow.SyncState == SyncState.Failed
					? Color.Rgb(90, 0, 0)
					: Color.Gray);

				return view;
			}

			private string GetDetailText(TransitionRow item)
			{
				switch (item.SyncState)
				{
					// Sent and acknowledged (the server's answer being handled) both show as "sent".
					case SyncState.Sent:
					case SyncState.SentAcknowledged:
						return Strings.Sent;

					case SyncState.Failed:
						// Example: a Failed row with ErrorMessage "timeout" shows
						// Strings.FailedMessage formatted with "timeout". A Failed row with an
						// empty or null message shows plain Strings.Failed.
						return !string.IsNullOrEmpty(item.ErrorMessage)
							? string.Format(Strings.FailedMessage, item.ErrorMessage)
							: Strings.Failed;

					case SyncState.Unsent:
					// Not yet sent and any unknown state both show as waiting.
					default:
						return Strings.Waiting;
				}
			}
		}

		private IDataContextProvider _db;
		private ILogger _logger;

		[InjectionMethod]
		public void Initialize(
			IDataContextProvider db,
			ILogger logger,
			TransitionsListData transitionsListData
		)
		{
			_db = db;
			_logger = logger;

			ListData = transitionsListData;
			// The adapter exists only once Initialize has run. OnCreate must therefore build this
			// instance up before OnCreateTabView assigns Adapter to the list.
			Adapter = new SyncMonitorTransactionsAdapter(_db);
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			// Injection happens after base.OnCreate, and in the fragment lifecycle this comes
			// before OnCreateTabView.
			Resolver.BuildUp(this);
		}

		public override View OnCreateTabView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.SyncMonitorTransactions, container, false);

			ListView = view.FindViewById<ListView>(Resource.Id.List);
			ListView.Adapter = Adapter;

			return view;
		}

		public override void OnResume()
		{
			Log.Debug("SyncMonitorTransaction", "OnResume()");
			base.OnResume();
			// Marks the list data active only while this tab is resumed. OnPause clears the flag
			// again.
			ListData.IsActive = true;
		}

		public override void OnPause()
		{
			Log.Debug("SyncMonitorTransaction", "OnPause()");
			base.OnPause();
			ListData.IsActive = false;
		}

		protected override void OnItemSelected(TransitionItem item)
		{
			base.OnItemSelected(item);
			// The base handling runs first, then the chosen item is handed to the shared list
			// data.
			ListData.SelectedItem = item;
		}
	}
}
