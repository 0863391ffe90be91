/*
 * Base row for lookup lists that adds swipe actions to an item view. Setting LookupItem moves the
 * ActionsChanged subscription to the new item. It then lets subclasses refresh their content
 * through OnLookupItemChanged and rebuilds the left and right action buttons from the item's
 * Actions. The three buttons are built once in the constructor and reused for every item. Clicking
 * one, or fully swiping, raises OnItemActionClicked with the action and the current item, then
 * closes the swipe. Taps and long presses are reported through OnItemClicked and
 * OnItemLongPressed.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using WelriVio.UI.Controls;
using WelriVio.Utility;
using AndroidColor = Android.Graphics.Color;


namespace WelriVio.Framework.UI.Lookups
{
	/// <summary>
	/// A base view for a given lookup item.
	/// </summary>
	internal abstract class LookupItemView : SwipeableViewWithActions
	{
		/// <summary>
		/// Created once by CreateActions and attached or detached by UpdateActions. They are never
		/// rebuilt per item.
		/// </summary>
		private Button _unfavoriteButton, _favoriteButton, _forgetButton;

		private LookupItem _lookupItem;
		public LookupItem LookupItem
		{
			get => _lookupItem;
			set
			{
				// Assigning the same item does nothing, so there is no resubscription and no swipe
				// reset.
				if (value != LookupItem)
				{
					if (LookupItem != null)
					{
						// Unsubscribe from the previous item so its later action changes no longer
						// rebuild this view's buttons.
						_lookupItem.ActionsChanged -= LookupItem_OnActionsChanged;
					}
					_lookupItem = value;
					// Runs before the null check, so subclasses also clear their content when the
					// item becomes null.
					OnLookupItemChanged();

					if (_lookupItem != null)
					{
						UpdateActions();
						_lookupItem.ActionsChanged += LookupItem_OnActionsChanged;

						// The view may still be swiped open from the previous item. Close it so
						// the new item does not appear with stale actions exposed.
						if (IsActionVisible)
						{
							ResetViewSwipeState();
						}
					}
				}
			}
		}

		/// <summary>
		/// Sent as the payload of OnItemLongPressed. It is set by whoever owns the view.
		/// </summary>
		public int ItemPosition { get; set; }
		public event EventHandler OnItemClicked;
		public event EventHandler<int> OnItemLongPressed;
		public event Action<LookupItem.LookupItemAction, LookupItem> OnItemActionClicked;

		public LookupItemView(Context context) : base(context)
		{
			SwipeToActionEnabled = true;
			CreateActions(context);
		}

		private void CreateActions(Context context)
		{
			// The width is an integer resource used as pixels, and the height fills the row. All
			// three buttons share this one params object.
			var buttonLayoutParams = new LinearLayout.LayoutParams(
				context.Resources.GetInteger(Framework.Resource.Integer.swipe_view_actions_button_width), ViewGroup.LayoutParams.MatchParent);

			_favoriteButton = new Button(context)
			{
				LayoutParameters = buttonLayoutParams,
				Text = GetTitleForAction(LookupItem.LookupItemAction.Favorite),
				Gravity = GravityFlags.Center
			};
			_favoriteButton.SetBackgroundColor(GetColourForAction(context, LookupItem.LookupItemAction.Favorite));
			_favoriteButton.Click += (sender, e) => OnActionClick(LookupItem.LookupItemAction.Favorite);

			_unfavoriteButton = new Button(context)
			{
				LayoutParameters = buttonLayoutParams,
				Text = GetTitleForAction(LookupItem.LookupItemAction.Unfavorite),
				Gravity = GravityFlags.Center
			};
			_unfavoriteButton.SetBackgroundColor(GetColourForAction(context, LookupItem.LookupItemAction.Unfavorite));
			_unfavoriteButton.Click += (sender, e) => OnActionClick(LookupItem.LookupItemAction.Unfavorite);

			_forgetButton = new Button(context)
			{
				LayoutParameters = buttonLayoutParams,
				Text = GetTitleForAction(LookupItem.LookupItemAction.Forget),
				Gravity = GravityFlags.Center
			};
			_forgetButton.SetBackgroundColor(GetColourForAction(context, LookupItem.LookupItemAction.Forget));
			_forgetButton.Click += (sender, e) => OnActionClick(LookupItem.LookupItemAction.Forget);
		}

		protected virtual void OnLookupItemChanged() { }

		private void OnActionClick(LookupItem.LookupItemAction action)
		{
			// Reads the field at click time, so after a rebind the handler reports the new item.
			OnItemActionClicked?.Invoke(action, _lookupItem);
			// Closes the swipe after every action click, including clicks triggered by a full
			// swipe.
			ResetViewSwipeState();
		}

		private void LookupItem_OnActionsChanged(object sender, EventArgs e)
		{
			UpdateActions();
		}

		private void UpdateActions()
		{
			// Both sides are cleared first, so an item type not matched below ends up with no
			// buttons.
			AddLeftActionButton(null);
			AddRightActionButton(null);

			// Only reached with a non-null item: either from the setter after its null check, or
			// from that item's ActionsChanged. For example, FavoritableAndDeletable puts Favorite
			// on the left, which a full swipe right triggers, and Forget on the right, which a
			// full swipe left triggers.
			LookupItemType itemType = LookupItemHelpers.LookupItemActionsToItemType(LookupItem.Actions);
			switch (itemType)
			{
				case LookupItemType.Favoritable:
					AddRightActionButton(_unfavoriteButton);
					break;
				case LookupItemType.FavoritableAndDeletable:
					AddLeftActionButton(_favoriteButton);
					AddRightActionButton(_forgetButton);
					break;
				case LookupItemType.FavoritableAndNonDeletable:
					AddLeftActionButton(_favoriteButton);
					break;
			}
		}

		/// <summary>
		/// Public, so other code can label the same actions. Any unlisted action gives null.
		/// </summary>
		public static string GetTitleForAction(LookupItem.LookupItemAction action)
		{
			switch (action)
			{
				case LookupItem.LookupItemAction.Favorite:
					return Localization.Strings.Favorite;
				case LookupItem.LookupItemAction.Unfavorite:
					return Localization.Strings.Unfavorite;
				case LookupItem.LookupItemAction.Forget:
					return Localization.Strings.Forget;
				default:
					return null;
			}
		}

		/// <summary>
		/// Unfavorite and Forget share the red colour, and any other action falls back to white.
		/// </summary>
		private static Color GetColourForAction(Context context, LookupItem.LookupItemAction action)
		{
			switch (action)
			{
				case LookupItem.LookupItemAction.Favorite:
					return new Color(AndroidX.Core.Content.ContextCompat.GetColor(context, Framework.Resource.Color.WeltadorBlueLight));
				case LookupItem.LookupItemAction.Unfavorite:
				case LookupItem.LookupItemAction.Forget:
					return new Color(AndroidX.Core.Content.ContextCompat.GetColor(context, Framework.Resource.Color.WeltadorRed));
				default:
					return new Color(AndroidX.Core.Content.ContextCompat.GetColor(context, Framework.Resource.Color.WeltadorWhite));
			}
		}

		public override void OnLongPress(MotionEvent initialOnDownEvent)
		{
			// Reports the row position, not the item.
			OnItemLongPressed?.Invoke(this, ItemPosition);
		}

		public override bool OnSingleTapUp(MotionEvent e)
		{
			OnItemClicked?.Invoke(this, EventArgs.Empty);
			// Returning true consumes the tap.
			return true;
		}

		public override void OnFullSwipeLeft()
		{
			// A full swipe left clicks the right-side button if one is shown. With none attached,
			// nothing happens.
			RightActionButton?.PerformClick();
		}

		public override void OnFullSwipeRight()
		{
			LeftActionButton?.PerformClick();
		}
	}
}
