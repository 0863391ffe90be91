/*
 * Renders one tree node as a horizontal row: a collapse toggle, an icon, a single-line title and a
 * pin or second-action button, over a background with a 1 dp bottom divider. Assigning Node moves
 * the PropertyChanged subscription to the new node and refreshes every visual part, while later
 * property changes refresh only the part they affect. With isBreadcrumb set, the same class draws
 * breadcrumb rows: the toggle is hidden, BreadcrumbDepth drives the indent, and different grey
 * shades are used. Clicking the toggle runs the node's ToggleCollapseCommand, while the pin button
 * is only reported through PinClicked.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using WelriVio.Framework.UI.Trees.Nodes;
using WelriVio.UI.Helpers;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.Utility;
using Orientation = Android.Widget.Orientation;
using View = Android.Views.View;

namespace WelriVio.Framework.UI.Trees
{
	public class TreeNodeView : LinearLayout
	{
		public event EventHandler PinClicked;

		private Node _node;
		public Node Node
		{
			get => _node;
			set
			{
				// Reassigning the same node skips resubscribing. It still re-reads the depth,
				// collapse icon, second button and background from the node.
				if (_node != value)
				{
					var oldValue = _node;
					_node = value;
					OnNodeChanged(oldValue, _node);
				}
				else
				{
					UpdateNodeState();
				}
			}
		}

		private readonly ImageView _collapseButton;
		private readonly UmaImageView _iconView;
		private readonly TextView _titleLabel;
		private readonly ImageView _secondActionButton;
		private readonly bool _isBreadcrumb;
		private readonly GradientDrawable _backgroundDrawable;
		/// <summary>
		/// Static and built by the first constructed view, then shared by every later instance.
		/// </summary>
		private static Drawable _solidPinDrawable;

		public TreeNodeView(Context context, bool isBreadcrumb) : base(context)
		{
			_isBreadcrumb = isBreadcrumb;
			// Rows are at least 42 dp tall.
			SetMinimumHeight((int)DisplayHelper.ConvertDpToPixel(42, context));
			_solidPinDrawable = _solidPinDrawable ?? IconUtils.PinSolid.ToDrawable(Context, new Android.Util.Size(24, 24), Color.Black);
			Orientation = Orientation.Horizontal;
			int iconSize = (int)DisplayHelper.ConvertDpToPixel(24, Context);
			int padding = (int)DisplayHelper.ConvertDpToPixel(8, Context);

			_collapseButton = new ImageView(Context)
			{
				Clickable = true,
				Background = WidgetUtils.GenerateBackgroundForTransparentButton(UmaColors.WeltadorGrayLight),
				LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent)
				{
					Gravity = GravityFlags.CenterVertical
				}
			};
			// The width is 8 + 24 + 8 dp. Because the toggle is made Invisible rather than Gone in
			// normal rows, this fixed column keeps titles aligned whether or not a node has a
			// toggle.
			_collapseButton.SetMinimumWidth(padding + iconSize + padding);
			_collapseButton.SetPadding(padding, 0, padding, 0);
			_collapseButton.SetScaleType(ImageView.ScaleType.CenterInside);
			_collapseButton.Click += CollapseButton_Click;

			_iconView = new UmaImageView(Context)
			{
				LayoutParameters = new LayoutParams(iconSize, iconSize)
				{
					Gravity = GravityFlags.CenterVertical,
					MarginStart = _isBreadcrumb ? padding : 0
				}
			};

			// The theme wrapper lets textAppearanceListItem resolve for the title. The text
			// appearance and black colour set after it override parts of that style.
			var textView = new ContextThemeWrapper(Context, Framework.Resource.Style.Theme_Weltador_Base);
			_titleLabel = new TextView(textView, null, Framework.Resource.Attribute.textAppearanceListItem)
			{
				LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent)
				{
					Gravity = GravityFlags.CenterVertical | GravityFlags.Left,
					Weight = 1,
					MarginStart = padding,
					MarginEnd = padding
				}
			};
			_titleLabel.SetSingleLine();
			_titleLabel.Ellipsize = TextUtils.TruncateAt.End;
			_titleLabel.SetTextAppearance(Framework.Resource.Style.FieldStyle_OpenSansFont);
			_titleLabel.SetTextColor(Color.Black);

			_secondActionButton = new ImageView(Context)
			{
				Clickable = true,
				Background = WidgetUtils.GenerateBackgroundForTransparentButton(UmaColors.WeltadorGrayLight),
				LayoutParameters = new LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent)
				{
					Gravity = GravityFlags.CenterVertical | GravityFlags.Right
				}
			};
			_secondActionButton.SetPadding(padding, 0, padding, 0);
			_secondActionButton.Click += PinButton_Click;

			AddView(_collapseButton);
			AddView(_iconView);
			AddView(_titleLabel);
			AddView(_secondActionButton);

			_backgroundDrawable = new GradientDrawable();
			_backgroundDrawable.SetColor(Color.Transparent);
			var borderDrawable = new GradientDrawable();
			// Divider colour: breadcrumbs use the darker 221 grey, and normal rows use 246.
			borderDrawable.SetColor(_isBreadcrumb ? new Color(221, 221, 221) : new Color(246, 246, 246));
			// Layer 0 is the background that UpdateBackground recolours. Layer 1 is the divider,
			// shrunk to 1 dp and pinned to the bottom edge.
			var layerDrawable = new LayerDrawable(new[] { _backgroundDrawable, borderDrawable });
			layerDrawable.SetLayerHeight(1, (int)DisplayHelper.ConvertDpToPixel(1, Context));
			layerDrawable.SetLayerGravity(1, GravityFlags.Bottom);
			Background = layerDrawable;
		}

		private void OnNodeChanged(Node oldValue, Node newValue)
		{
			if (oldValue != null)
			{
				oldValue.PropertyChanged -= NodePropertyChanged;
			}
			if (newValue != null)
			{
				newValue.PropertyChanged += NodePropertyChanged;
			}
			_titleLabel.Text = _node.Title;
			_iconView.Image = _node.Icon;
			UpdateNodeState();
		}

		private void UpdateNodeState()
		{
			UpdateDepthPadding();
			UpdateCollapseIcon();
			UpdateSecondActionButton();
			UpdateBackground();
		}

		private void NodePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Each property change refreshes only the part of the row it affects. Unmatched names
			// are ignored.
			if (e.PropertyName == nameof(_node.Title))
			{
				_titleLabel.Text = _node.Title;
			}

			else if (e.PropertyName == nameof(_node.ShowCollapsibleImage)
				|| e.PropertyName == nameof(_node.CollapsibleImage))
			{
				UpdateCollapseIcon();
			}

			else if (e.PropertyName == nameof(_node.RelativeDepth)
				|| e.PropertyName == nameof(_node.BreadcrumbDepth))
			{
				UpdateDepthPadding();
			}

			else if (e.PropertyName == nameof(_node.IsPromotableToRoot)
				|| e.PropertyName == nameof(_node.ShowIsRootPin))
			{
				UpdateSecondActionButton();
			}

			else if (e.PropertyName == nameof(_node.IsSelected))
			{
				UpdateBackground();
			}
		}

		private void UpdateCollapseIcon()
		{
			// Breadcrumb rows never show the toggle, whatever the node says.
			if (_node.ShowCollapsibleImage && !_isBreadcrumb)
			{
				_collapseButton.SetImageDrawable(_node.CollapsibleImage.ToDrawable(Context, new Android.Util.Size(16, 16), Color.Black));
				_collapseButton.Visibility = ViewStates.Visible;
				_collapseButton.Enabled = true;
			}
			else
			{
				// Normal rows use Invisible to keep the toggle's width for alignment. Breadcrumbs
				// use Gone, and the icon's start margin supplies the spacing instead.
				_collapseButton.Visibility = _isBreadcrumb ? ViewStates.Gone : ViewStates.Invisible;
				_collapseButton.Enabled = false;
			}
		}

		private void UpdateDepthPadding()
		{
			if (_isBreadcrumb)
			{
				// Indent is 8 dp per level beyond the first. For example, depth 1 gives 0 dp and
				// depth 3 gives 16 dp.
				this.SetPaddingDp((_node.BreadcrumbDepth - 1) * 8, 0, 0, 0);
			}
			else
			{
				this.SetPaddingDp((_node.RelativeDepth - 1) * 8, 0, 0, 0);
			}
		}

		private void UpdateSecondActionButton()
		{
			// The root pin takes precedence over the node's second action. With neither, the
			// button is Gone and takes no space.
			if (Node.ShowIsRootPin)
			{
				_secondActionButton.Visibility = ViewStates.Visible;
				_secondActionButton.SetImageDrawable(_solidPinDrawable);
			}
			else if (Node.IsSecondActionVisible)
			{
				_secondActionButton.Visibility = ViewStates.Visible;
				_secondActionButton.SetImageDrawable(Node.SecondActionIcon.ToDrawable(Context, new Android.Util.Size(24, 24)));
			}
			else
			{
				_secondActionButton.Visibility = ViewStates.Gone;
			}
		}

		private void UpdateBackground()
		{
			// Selected rows are 221 grey in both modes. Unselected breadcrumbs keep a 238 grey,
			// while unselected normal rows are transparent.
			if (Node.IsSelected)
			{
				_backgroundDrawable.SetColor(new Color(221, 221, 221));
			}
			else
			{
				_backgroundDrawable.SetColor(_isBreadcrumb ? new Color(238, 238, 238) : Color.Transparent);
			}
		}

		private void CollapseButton_Click(object sender, EventArgs e)
		{
			// Passes null as the command parameter. The node's command does the collapsing, not
			// this view.
			_node.ToggleCollapseCommand.Execute(null);
		}

		private void PinButton_Click(object sender, EventArgs e)
		{
			// Only raises the event. The owner decides what a pin click does.
			PinClicked?.Invoke(this, EventArgs.Empty);
		}
	}
}
