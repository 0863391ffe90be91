/*
 * Shows an element's line chart on Android, with a no-data message and a fullscreen toggle button.
 * The constructor inflates the layout, adds a chart view created in code to the root linear
 * layout, picks the button icon and sizes the inflated view. While attached to a window, the view
 * follows the element's property changes to switch between the chart and the no-data text. Button
 * clicks are passed to the element's ToggleFullScreen.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using WelriVio.Framework.UI.Charts;
using WelriVio.Localization;
using WelriVio.UI.Controls;
using WelriVio.UI.Icons;
using WelriVio.UI.Images;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements.Charts
{
	// LineChart Element View for Android

	public class LineChartElementView : FrameLayout
	{
		private readonly LineChartElement _element;

		// Components
		private readonly LineChartView _lineChart;
		private readonly ImageButton _fullscreenButton;
		private readonly TextView _noDataTextView;

		public LineChartElementView(Context context, LineChartElement element) : base(context)
		{
			_element = element;

			// Inflated with attachToRoot false so the layout parameters chosen below can be set
			// before AddView adds it.
			var view = LayoutInflater.FromContext(context).Inflate(Resource.Layout.LineChartElementView, this, false);

			_lineChart = new LineChartView(context);
			_fullscreenButton = view.FindViewById<ImageButton>(Resource.Id.FullscreenButton);
			_noDataTextView = view.FindViewById<TextView>(Resource.Id.NoDataTextView);
			_noDataTextView.Text = Strings.NoDataForThisGraph;

			SetupLineChart(view);
			SetupFullscreenButton(context);

			LayoutParams layoutParams;

			// Full screen or landscape lets the content fill the parent's height, while portrait
			// inline use wraps to the content.
			if (_element.DisplayState == ElementDisplayState.FullScreen ||
				DeviceInfo.Orientation == WelriVio.Utility.Orientation.Landscape)
			{
				layoutParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			}
			else
			{
				layoutParams = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			}

			view.LayoutParameters = layoutParams;
			AddView(view);
		}

		private void SetupLineChart(View view)
		{
			var rootView = view.FindViewById<LinearLayout>(Resource.Id.RootLinearLayout);
			// Zero height with weight 1 makes the chart take whatever height the root layout's
			// other children leave over.
			var layoutParam = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0);
			layoutParam.Weight = 1;

			// A null model is skipped here, and OnAttachedToWindow assigns the model again.
			if (_element.LineChartModel != null && _lineChart.Model != _element.LineChartModel)
			{
				_lineChart.Model = _element.LineChartModel;
			}

			rootView.AddView(_lineChart, layoutParam);
		}

		private void SetupFullscreenButton(Context context)
		{
			// The icon is chosen once, from the state at construction, and later property changes
			// do not swap it.
			var icon = _element.DisplayState == ElementDisplayState.FullScreen
				? IconUtils.Close
				: IconUtils.BlowUp;

			var fullscreenIcon = new UmaImageView(context)
			{
				Image = icon,
				Color = Android.Graphics.Color.White,
			};

			_fullscreenButton.SetBackgroundColor(new Android.Graphics.Color(ContextCompat.GetColor(Context, Resource.Color.WeltadorGrayMedium)));
			_fullscreenButton.SetImageDrawable(fullscreenIcon.ToDrawable(24, 24));
		}

		protected override void OnAttachedToWindow()
		{
			base.OnAttachedToWindow();

			// Subscribing on attach and unsubscribing on detach keeps one handler across repeated
			// attach cycles and stops the element from holding a detached view.
			_element.PropertyChanged += Element_PropertyChanged;

			if (_fullscreenButton != null)
			{
				_fullscreenButton.Click += FullscreenButtonOnClick;
			}

			_lineChart.Model = _element.LineChartModel;
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();

			_element.PropertyChanged -= Element_PropertyChanged;

			if (_fullscreenButton != null)
			{
				_fullscreenButton.Click -= FullscreenButtonOnClick;
			}
		}

		private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change re-checks the model, so the chart and button show only when a
			// model with data exists; otherwise only the no-data text is visible.
			if (_element.LineChartModel != null && _element.LineChartModel.HasData)
			{
				_lineChart.Model = _element.LineChartModel;
				_lineChart.Visibility = ViewStates.Visible;
				_fullscreenButton.Visibility = ViewStates.Visible;
				_noDataTextView.Visibility = ViewStates.Gone;
			}
			else
			{
				_noDataTextView.Visibility = ViewStates.Visible;
				_fullscreenButton.Visibility = ViewStates.Gone;
				_lineChart.Visibility = ViewStates.Gone;
			}
		}

		private void FullscreenButtonOnClick(object sender, System.EventArgs e)
		{
			_element.ToggleFullScreen();
		}
	}
}
