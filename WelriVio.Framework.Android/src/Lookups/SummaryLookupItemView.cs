/*
 * Shows a lookup entry as a summary. The SummaryDef setter forwards the definition to an embedded
 * SummaryPanel, and each new LookupItem's Item becomes the panel's DataContext, or null when the
 * item is cleared.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using WelriVio.UI.Summaries;

namespace WelriVio.Framework.UI.Lookups
{
	internal class SummaryLookupItemView : LookupItemView
	{
		private SummaryDef _summaryDef;
		private readonly SummaryPanel _summaryPanel;

		public SummaryDef SummaryDef
		{
			get => _summaryDef;
			set
			{
				_summaryDef = value;
				_summaryPanel.SummaryDef = SummaryDef;
			}
		}

		public SummaryLookupItemView(Context context) : base(context)
		{
			_summaryPanel = new SummaryPanel(context);
			_summaryPanel.SetBackgroundColor(Color.White);
			// Panel touches are routed to this view so the base class's gestures keep working.
			_summaryPanel.SetOnTouchListener(this);
			SetContentView(_summaryPanel);
		}

		protected override void OnLookupItemChanged()
		{
			_summaryPanel.DataContext = LookupItem?.Item;
		}
	}
}
