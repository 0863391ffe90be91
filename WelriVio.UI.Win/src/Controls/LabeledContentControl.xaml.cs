/*
 * Shows content with a label placed either to its left or above it, as chosen by LabelLocation.
 * The template carries one presenter per position. UpdateLabelVisibilities makes the presenter
 * matching LabelLocation visible and collapses the other, and it runs both when the template is
 * applied and whenever LabelLocation changes. The two sizing groups are only stored here.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
	[TemplatePart(Name = LeftLabelElementName, Type = typeof(ContentPresenter))]
	[TemplatePart(Name = TopLabelElementName, Type = typeof(ContentPresenter))]
	public class LabeledContentControl : ContentControl, ILabelSizableItem
	{
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label",
			typeof(object), typeof(LabeledContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty LabelTemplateProperty = DependencyProperty.Register("LabelTemplate",
			typeof(DataTemplate), typeof(LabeledContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty TopSizingGroupProperty =
			DependencyProperty.Register("TopSizingGroup", typeof(SizingGroup), typeof(LabeledContentControl),
				new PropertyMetadata(null));

		public static readonly DependencyProperty LeftSizingGroupProperty = DependencyProperty.Register(
			"LeftSizingGroup", typeof(SizingGroup), typeof(LabeledContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty LabelLocationProperty = DependencyProperty.Register(
			"LabelLocation", typeof(LabelLocation), typeof(LabeledContentControl),
			new PropertyMetadata(LabelLocation.Left, OnLabelLocationChanged));

		/// <summary>
		/// These must match the element names in the control template, since GetTemplateChild looks
		/// the presenters up by them.
		/// </summary>
		private const string LeftLabelElementName = "LeftLabelElement";
		private const string TopLabelElementName = "TopLabelElement";

		private ContentPresenter _leftLabel;
		private ContentPresenter _topLabel;

		public object Label
		{
			get => GetValue(LabelProperty);
			set => SetValue(LabelProperty, value);
		}

		public DataTemplate LabelTemplate
		{
			get => (DataTemplate)GetValue(LabelTemplateProperty);
			set => SetValue(LabelTemplateProperty, value);
		}

		public SizingGroup TopSizingGroup
		{
			get => (SizingGroup) GetValue(TopSizingGroupProperty);
			set => SetValue(TopSizingGroupProperty, value);
		}

		public SizingGroup LeftSizingGroup
		{
			get => (SizingGroup)GetValue(LeftSizingGroupProperty);
			set => SetValue(LeftSizingGroupProperty, value);
		}

		public LabelLocation LabelLocation
		{
			get => (LabelLocation) GetValue(LabelLocationProperty);
			set => SetValue(LabelLocationProperty, value);
		}

		/// <summary>
		/// Before a template is applied GetTemplateChild finds nothing, so a change at that point
		/// sets no visibility and OnApplyTemplate settles it later.
		/// </summary>
		private static void OnLabelLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((LabeledContentControl) d).UpdateLabelVisibilities();
		}

		public LabeledContentControl()
		{
			DefaultStyleKey = typeof(LabeledContentControl);
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A new template brings new presenters, so the cached ones are dropped and looked up
			// again.
			_leftLabel = null;
			_topLabel = null;
			UpdateLabelVisibilities();
		}

		private void UpdateLabelVisibilities()
		{
			// Presenters are fetched lazily, only the one for the current location. With Left at
			// template time only the left one is found and shown. On a switch to Top the top one
			// is fetched and shown, and the left one is collapsed.
			if (_leftLabel is null && LabelLocation == LabelLocation.Left)
			{
				_leftLabel = GetTemplateChild(LeftLabelElementName) as ContentPresenter;
			}
			if (_topLabel is null && LabelLocation == LabelLocation.Top)
			{
				_topLabel = GetTemplateChild(TopLabelElementName) as ContentPresenter;
			}

			if (_leftLabel != null)
			{
				_leftLabel.Visibility = LabelLocation == LabelLocation.Left ? Visibility.Visible : Visibility.Collapsed;
			}
			if (_topLabel != null)
			{
				_topLabel.Visibility = LabelLocation == LabelLocation.Top ? Visibility.Visible : Visibility.Collapsed;
			}
		}
	}
}
