/*
 * Offers a small or large choice for the detail display through two buttons, backed by the
 * bindable SelectedState dependency property. Clicks only set the property; its change callback
 * then updates both buttons' checked state, so a click and a bound update take the same path.
 */
using Weltador.Mobile.MWorkOrder.UILogic.Win.Details;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;

namespace Weltador.Mobile.MWorkOrder.Win.Controls
{
	public sealed partial class DetailDisplayStateSelector : UserControl
	{
		public DetailDisplayStateSelector()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Small is the default value, and OnExamplesChanged runs whenever the value changes.
		/// </summary>
		public static readonly DependencyProperty SelectedStateProperty =
			DependencyProperty.Register("SelectedState", typeof(DetailDisplayState), typeof(DetailDisplayStateSelector),
				new PropertyMetadata(DetailDisplayState.Small, OnExamplesChanged));

		public DetailDisplayState SelectedState
		{
			get => (DetailDisplayState)GetValue(SelectedStateProperty);
			set => SetValue(SelectedStateProperty, value);
		}

		static void OnExamplesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			((DetailDisplayStateSelector)d).OnSelectedStateChanged((DetailDisplayState)e.OldValue, (DetailDisplayState)e.NewValue);
		}

		/// <summary>
		/// Exactly one of the two buttons ends up checked; oldValue is not needed.
		/// </summary>
		void OnSelectedStateChanged(DetailDisplayState oldValue, DetailDisplayState newValue)
		{
			Small.IsChecked = newValue == DetailDisplayState.Small;
			Large.IsChecked = newValue == DetailDisplayState.Large;
		}

		/// <summary>
		/// Sets the property, which leaves the checked state to the change callback.
		/// </summary>
		void Small_Click(object sender, RoutedEventArgs e)
		{
			this.SelectedState = DetailDisplayState.Small;
		}

		void Large_Click(object sender, RoutedEventArgs e)
		{
			this.SelectedState = DetailDisplayState.Large;
		}
	}
}
