/*
 * Shows a CommandBlock as a vertical stack of two-column grids. Each visible command group gets
 * one grid, and each visible command in it becomes a colored button. Setting CommandBlock moves
 * the EnabledChanged and VisibilityChanged subscriptions from the old block to the new one and
 * rebuilds the children. A visibility change rebuilds every grid, but an enabled change only makes
 * each grid's adapter redraw its buttons. The nested grid measures itself at full content height,
 * so all rows show in this layout instead of scrolling.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Accessibility;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.UI.Controls;
using WelriVio.UI.Helpers;
using WelriVio.UI.Images;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Android.App.Application;

namespace WelriVio.Framework.UI.Commands
{
	public class CommandButtonGridView : LinearLayout
	{
		/// <summary>
		/// Button height in dp, converted to pixels for each context in GetView.
		/// </summary>
		private const int ButtonHeight = 40;

		private CommandBlock _commandBlock;
		public CommandBlock CommandBlock
		{
			get
			{
				return _commandBlock;
			}
			set
			{
				// Assigning the same block again does nothing, so event handlers are never
				// attached twice.
				if (_commandBlock != value)
				{
					var oldValue = _commandBlock;
					_commandBlock = value;
					OnCommandBlockChanged(oldValue, _commandBlock);
				}
			}
		}

		public CommandButtonGridView(Context context) : base(context)
		{
			Orientation = Android.Widget.Orientation.Vertical;
		}

		public CommandButtonGridView(Context context, CommandBlock commands) : this(context)
		{
			CommandBlock = commands;
		}

		/// <summary>
		/// Detaching from the old block first stops a replaced block from still rebuilding this
		/// view. Setting null removes all grids.
		/// </summary>
		private void OnCommandBlockChanged(CommandBlock oldValue, CommandBlock newValue)
		{
			if (oldValue != null)
			{
				oldValue.EnabledChanged -= Commands_EnabledChanged;
				oldValue.VisibilityChanged -= Commands_VisibilityChanged;
			}
			if (newValue != null)
			{
				newValue.EnabledChanged += Commands_EnabledChanged;
				newValue.VisibilityChanged += Commands_VisibilityChanged;
			}

			UpdateCommands();
		}

		void Commands_VisibilityChanged(object sender, EventArgs e)
		{
			UpdateCommands();
		}

		/// <summary>
		/// Each child is cast to the grid type that UpdateCommands adds, so this holds only while
		/// nothing else is added to the layout. Notifying the adapters redraws buttons with their
		/// new enabled state and opacity, without rebuilding any grid.
		/// </summary>
		void Commands_EnabledChanged(object sender, CommandEnabledChangedEventArgs e)
		{
			for (int i = 0; i < ChildCount; i++)
			{
				ExpandableHeightGridView grid = (ExpandableHeightGridView)GetChildAt(i);
				CommandButtonGridViewAdapter adapter = (CommandButtonGridViewAdapter)grid.Adapter;
				adapter.NotifyDataSetChanged();
			}
		}

		GridView CreateGridViewForCommandGroup(List<CommandItem> commandItems)
		{
			// The 20 pixel bottom margin separates one group's grid from the next.
			LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			layoutParams.SetMargins(0, 0, 0, 20);

			ExpandableHeightGridView gridView = new ExpandableHeightGridView(Context)
			{
				NumColumns = 2,
				StretchMode = StretchMode.StretchColumnWidth,
				Adapter = new CommandButtonGridViewAdapter(Context, commandItems),
				LayoutParameters = layoutParams,
				Expand = true
			};

			// Column width and spacing are raw pixel values, while button height is converted from
			// dp.
			gridView.SetColumnWidth(150);
			gridView.SetGravity(GravityFlags.Center);
			gridView.SetHorizontalSpacing(8);
			gridView.SetVerticalSpacing(8);

			return gridView;
		}

		/// <summary>
		/// Removing all views first makes every call a full rebuild. Hidden groups, and hidden
		/// commands inside a visible group, get no grid or button. A visible group with no visible
		/// commands still gets an empty grid.
		/// </summary>
		void UpdateCommands()
		{
			RemoveAllViews();

			if (CommandBlock == null)
			{
				return;
			}

			foreach (CommandGroup commandGroup in CommandBlock.CommandGroups)
			{
				if (commandGroup.IsVisible)
				{
					var visibleCommands = commandGroup.Where(x => x.IsVisible).ToList();
					var gridView = CreateGridViewForCommandGroup(visibleCommands);
					if (gridView != null)
					{
						AddView(gridView);
					}
				}
			}
		}

		/// <summary>
		/// Serves the filtered list built by UpdateCommands. A new adapter is created on each
		/// rebuild.
		/// </summary>
		private class CommandButtonGridViewAdapter : BaseAdapter<CommandItem>
		{
			private Context _context;
			private List<CommandItem> _commands;

			public CommandButtonGridViewAdapter(Context context, List<CommandItem> commands)
			{
				_context = context;
				_commands = commands;
			}

			public override int Count
			{
				get
				{
					return _commands.Count;
				}
			}

			public override CommandItem this[int position]
			{
				get
				{
					return _commands[position];
				}
			}

			/// <summary>
			/// Builds a new TextView on every call. The background starts as the gray resource
			/// color, and a command's EmphasisColor replaces it. The text color is then derived
			/// from whichever background is used.
			/// </summary>
			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var command = this[position];
				var backgroundColor = new Color(ContextCompat.GetColor(_context, Resource.Color.WeltadorCommandGray)).ToUmaColor();
				var foregroundColor = backgroundColor.ToForegroundColor();

				if (command.EmphasisColor != null)
				{
					backgroundColor = command.EmphasisColor.Value;
					foregroundColor = backgroundColor.ToForegroundColor();
				}

				int buttonHeight = (int)DisplayHelper.ConvertDpToPixel(ButtonHeight, _context);
				var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, buttonHeight, 1.0f);

				// Disabled commands are drawn at quarter opacity and do not take input.
				var button = new TextView(_context)
				{
					Enabled = command.IsEnabled,
					Background = WidgetUtils.GenerateBackgroundForButton(backgroundColor, 5),
					Alpha = command.IsEnabled ? 1 : 0.25f,
					LayoutParameters = layout
				};

				if (command.ShowText)
				{
					button.Text = command.Text;
				}

				button.SetMaxLines(2);
				button.Ellipsize = TextUtils.TruncateAt.End;
				button.TextAlignment = TextAlignment.ViewStart;
				button.Gravity = GravityFlags.CenterVertical;
				button.SetTextColor(foregroundColor.ToUIColor());
				button.SetAllCaps(false);

				DisplayHelper.SetPaddingDp(button, 10, 0, 10, 0);

				// The icon is rendered at 32 by 32, bounded to 24 dp, and placed at the start
				// side, so it follows layout direction.
				if (command.Icon != null && command.ShowImage)
				{
					Drawable buttonDrawable = new UmaImageView(Application.Context, command.Icon, foregroundColor.ToUIColor()).ToDrawable(32, 32);
					int iconWidth = (int)DisplayHelper.ConvertDpToPixel(24, _context);
					buttonDrawable.SetBounds(0, 0, iconWidth, iconWidth);

					button.CompoundDrawablePadding = (int)DisplayHelper.ConvertDpToPixel(8, _context);
					button.SetCompoundDrawablesRelative(buttonDrawable, null, null, null);
				}

				// IsEnabled and CanExecute are checked again at click time because command state
				// can change after the button was built.
				button.Click += (object sender, EventArgs args) =>
				{
					if (command.IsEnabled && command.Command.CanExecute(null))
					{
						command.Command.Execute(null);
					}
				};

				return button;
			}

			/// <summary>
			/// Ids are list positions, so they match only the list this adapter was built with.
			/// </summary>
			public override long GetItemId(int position)
			{
				return position;
			}
		}

		public class ExpandableHeightGridView : GridView
		{
			public bool Expand { get; set; }

			public ExpandableHeightGridView(Context context) : base(context)
			{
			}

			/// <summary>
			/// With Expand set, the height is measured AtMost with a very large bound, so the grid
			/// reports the height of all its rows. Writing that value into LayoutParameters.Height
			/// keeps the grid at full size inside the parent. This needs LayoutParameters to be set
			/// first, which CreateGridViewForCommandGroup does.
			/// </summary>
			protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
			{
				if (Expand)
				{
					int width = MeasureSpec.MakeMeasureSpec(0xFFFFFF, MeasureSpecMode.AtMost);

					base.OnMeasure(widthMeasureSpec, width);

					ViewGroup.LayoutParams layoutParams = LayoutParameters;
					layoutParams.Height = MeasuredHeight;
				}
				else
				{
					base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
				}
			}

		}
	}
}
