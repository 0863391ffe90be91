/*
 * Adds a Header and a Subheader, each paired with a DataTemplate, to a ContentControl whose look
 * comes from the default style keyed to this type. The four properties default to null and have no
 * change callbacks, so the control adds no logic of its own and any display of them depends on
 * that style.
 */
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WelriVio.UI.Controls
{
	public class HeaderedContentControl : ContentControl
	{
		/// <summary>
		/// Header and Subheader are typed object, so either a string or any other content can be
		/// shown through the matching template.
		/// </summary>
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header",
			typeof(object), typeof(HeaderedContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate",
			typeof(DataTemplate), typeof(HeaderedContentControl), new PropertyMetadata(null));
		
		public static readonly DependencyProperty SubheaderProperty = DependencyProperty.Register("Subheader",
			typeof(object), typeof(HeaderedContentControl), new PropertyMetadata(null));

		public static readonly DependencyProperty SubheaderTemplateProperty = DependencyProperty.Register("SubheaderTemplate",
			typeof(DataTemplate), typeof(HeaderedContentControl), new PropertyMetadata(null));

		public object Header
		{
			get => GetValue(HeaderProperty);
			set => SetValue(HeaderProperty, value);
		}

		public DataTemplate HeaderTemplate
		{
			get => (DataTemplate)GetValue(HeaderTemplateProperty);
			set => SetValue(HeaderTemplateProperty, value);
		}

		public object Subheader
		{
			get => GetValue(SubheaderProperty);
			set => SetValue(SubheaderProperty, value);
		}

		public DataTemplate SubheaderTemplate
		{
			get => (DataTemplate)GetValue(SubheaderTemplateProperty);
			set => SetValue(SubheaderTemplateProperty, value);
		}

		public HeaderedContentControl()
		{
			DefaultStyleKey = typeof(HeaderedContentControl);
		}
	}
}
