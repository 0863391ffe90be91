/*
 * Shows a lookup entry as a card. The CardDef setter passes the layout to an embedded CardPanel,
 * and each new LookupItem's Item is given to that panel as CardData.
 */
using Android.Content;
using Android.Views;
using WelriVio.Framework.UI.Cards;


namespace WelriVio.Framework.UI.Lookups
{
	internal class CardLookupItemView : LookupItemView
	{
		private CardDef _cardDef;
		private readonly CardPanel _cardPanel;

		public CardDef CardDef
		{
			get => _cardDef;
			set
			{
				_cardDef = value;
				_cardPanel.CardDef = _cardDef;
			}
		}

		public CardLookupItemView(Context context) : base(context)
		{
			_cardPanel = new CardPanel(context);
			_cardPanel.SetBackgroundColor(Android.Graphics.Color.White);
			// Touches on the panel are routed to this view's own handling, so the base class's tap
			// and swipe gestures still work over the card.
			_cardPanel.SetOnTouchListener(this);
			SetContentView(_cardPanel);
		}

		protected override void OnLookupItemChanged()
		{
			// A null LookupItem, or an Item that is not CardData, leaves the panel with null data.
			_cardPanel.CardData = LookupItem?.Item as CardData;
		}
	}
}
