/*
 * Shows a filter summary and, when its button is clicked, builds editors for an IFilterManager's
 * filter groups, writing user choices straight back onto the filters. Template parts are fetched
 * in OnApplyTemplate, but the manager can arrive before or after that, so both paths refresh the
 * summary text. Assigning a manager moves the FilterChanged and HasFiltersChanged subscriptions
 * from the old manager to the new one. Editors are rebuilt from a fresh editor session on each
 * button click.
 */
using WelriVio.UI.Filters;
using System.Linq;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
	public sealed class FilterControl : Control
	{
		public static readonly DependencyProperty FilterManagerProperty = DependencyProperty.Register("FilterManager",
			typeof(IFilterManager), typeof(FilterControl), new PropertyMetadata(null, OnFilterManagerChanged));

		StackPanel _filterStackPanel;
		TextBlock _currentFilterText;
		Button _filterButton;

		/// <summary>
		/// Picks up the style keyed to this type (Themes/Generic.xaml), which holds the three parts.
		/// </summary>
		public FilterControl()
		{
			this.DefaultStyleKey = typeof(FilterControl);
		}

		public IFilterManager FilterManager
		{
			get => GetValue(FilterManagerProperty) as IFilterManager;
			set => SetValue(FilterManagerProperty, value);
		}

		private void FilterControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if (FilterManager != null)
			{
				FilterManager.FilterChanged -= UpdateFilterManagerChanged;
			}
		}

		/// <summary>
		/// Runs after the property already holds the new value, so UpdateCurrentFilterText reads
		/// the new manager through FilterManager.
		/// </summary>
		private static void OnFilterManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is not FilterControl filterControl) return;

			filterControl.UpdateCurrentFilterText();
			filterControl.OnFilterManagerChanged(e.OldValue as IFilterManager, e.NewValue as IFilterManager);
		}

		private void OnFilterManagerChanged(IFilterManager oldValue, IFilterManager newValue)
		{
			if (oldValue != null)
			{
				oldValue.FilterChanged -= UpdateFilterManagerChanged;
				oldValue.HasFiltersChanged -= UpdateHasFiltersChanged;
			}

			if (newValue != null)
			{
				newValue.FilterChanged += UpdateFilterManagerChanged;
				newValue.HasFiltersChanged += UpdateHasFiltersChanged;
			}
		}

		void UpdateFilterManagerChanged(object sender, System.EventArgs args)
		{
			UpdateCurrentFilterText();
		}

		/// <summary>
		/// Visibility follows HasFilters only when the manager raises this event; assigning a
		/// manager does not set it.
		/// </summary>
		void UpdateHasFiltersChanged(object sender, System.EventArgs args)
		{
			if (FilterManager != null)
			{
				this.Visibility = FilterManager.HasFilters ? Visibility.Visible : Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Clears the panel and refills it group by group. Named groups get a bold title, groups
		/// that allow several enabled filters get one ToggleSwitch per filter, and other groups get
		/// one ComboBox. Groups whose Filters is null or empty add nothing.
		/// </summary>
		void GenerateFilterControls()
		{
			if (FilterManager == null || _filterStackPanel == null) return;

			_filterStackPanel.Children.Clear();

			var filterEditorSession = FilterManager.BeginEditorSession();
			// Counts down once per group so that a ComboBox gets a bottom margin unless its group
			// is the last one. With three groups the count reads 3, 2, 1, and only the third
			// group's box sees 1 and gets no margin.
			var filterGroupCount = filterEditorSession.FilterGroups.Count();

			foreach (var filterGroup in filterEditorSession.FilterGroups)
			{
				if (filterGroup.Filters != null && filterGroup.Filters.Any())
				{
					if (!string.IsNullOrEmpty(filterGroup.Name))
					{
						var titleText = new TextBlock
						{
							Text = filterGroup.Name,
							FontWeight = FontWeights.Bold,
							Margin = new Thickness(0, 0, 0, 10)
						};

						_filterStackPanel.Children.Add(titleText);
					}

					if (filterGroup.AllowEnablingMultiple)
					{
						foreach (var filterItem in filterGroup.Filters)
						{
							if (!string.IsNullOrEmpty(filterItem.Name))
							{
								var toggleText = new TextBlock
								{
									Text = filterItem.Name,
									Margin = new Thickness(0, 0, 0, 10)
								};

								_filterStackPanel.Children.Add(toggleText);
							}

							// The filter rides in Tag so the toggle handler can write IsOn back to
							// it. The -10 top margin offsets the 10 bottom margin of the name text
							// above.
							var filterToggle = new ToggleSwitch
							{
								Tag = filterItem,
								IsOn = filterItem.IsEnabled,
								Margin = new Thickness(20, -10, -10, 0)
							};

							filterToggle.Toggled += Filter_ToggleSwitchToggled;
							_filterStackPanel.Children.Add(filterToggle);
						}
					}
					else
					{
						var filterComboBox = new ComboBox();

						if (!string.IsNullOrEmpty(filterGroup.Name))
						{
							filterComboBox.PlaceholderText = filterGroup.Name;
						}

						foreach (var filterItem in filterGroup.Filters)
						{
							filterComboBox.Items.Add(new ComboBoxItem()
							{
								Content = filterItem.Name,
								Tag = filterItem,
								IsSelected = filterItem.IsEnabled
							});
						}

						if (filterGroupCount > 1)
						{
							filterComboBox.Margin = new Thickness(0, 0, 0, 10);
						}

						// Attached after the items are filled, so selections made while filling
						// cannot reach the handler.
						filterComboBox.SelectionChanged += Filter_ComboBoxSelected;
						_filterStackPanel.Children.Add(filterComboBox);
					}
				}

				filterGroupCount--;
			}
		}

		void UpdateCurrentFilterText()
		{
			if (_currentFilterText == null || FilterManager == null) return;
			// Joins the two manager values with one space. Does nothing until both the template
			// part and a manager exist.
			_currentFilterText.Text = $"{FilterManager.EnabledFiltersText} {FilterManager.RelatedItemsTally}";
		}

		void Filter_ToggleSwitchToggled(object sender, RoutedEventArgs e)
		{
			if (sender is not ToggleSwitch toggleSwitch || toggleSwitch.Tag == null) return;
			if (toggleSwitch.Tag is not IFilter filter) return;

			filter.IsEnabled = toggleSwitch.IsOn;
		}

		void Filter_ComboBoxSelected(object sender, RoutedEventArgs e)
		{
			if (sender is not ComboBox comboBox || comboBox.SelectedItem == null) return;
			if (comboBox.SelectedItem is not ComboBoxItem selectedItem) return;
			if (selectedItem.Tag is not IFilter filter) return;

			// Enables the filter carried in the selected item's Tag. The handler receives
			// SelectionChangedEventArgs through its RoutedEventArgs parameter.
			filter.IsEnabled = true;
		}

		void Filter_ButtonPressed(object sender, RoutedEventArgs e)
		{
			GenerateFilterControls();
		}

		protected override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Each part is looked up only while its field is null, so a template applied again
			// keeps the parts and the Click handler from the first template.
			if (_filterStackPanel == null)
			{
				_filterStackPanel = GetTemplateChild("FilterStackPanel") as StackPanel;
			}

			if (_currentFilterText == null)
			{
				_currentFilterText = GetTemplateChild("CurrentFilterText") as TextBlock;
				UpdateCurrentFilterText();
			}

			if (_filterButton == null)
			{
				_filterButton = GetTemplateChild("FilterButton") as Button;

				if (_filterButton != null)
				{
					_filterButton.Click += Filter_ButtonPressed;
				}
			}
		}
	}
}
