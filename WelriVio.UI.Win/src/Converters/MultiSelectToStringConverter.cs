/*
 * Produces display text for a multi-select value by joining its items with "; ". The static
 * Convert can be called without a binding. Null and the empty string both give the empty string.
 */
using WelriVio.UI.Observables;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVio.Utility;
using Windows.UI.Xaml.Data;

namespace WelriVio.UI.Converters
{
	public sealed class MultiSelectToStringConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, string language)
		{
			return Convert(value);
		}

		public object ConvertBack(object value, Type targetType, object parameter, string language)
		{
			throw new NotSupportedException();
		}

		public static object Convert(object value)
		{
			if (value == null || Object.Equals(value, String.Empty))
			{
				return String.Empty;
			}

			// Selectable items are tested first because such a sequence would also match the
			// general object-sequence check below, which would then join the items' ToString text
			// instead of their Label.
			var selectableItems = value as IEnumerable<ISelectableItem>;
			if (selectableItems != null)
			{
				return string.Join("; ", selectableItems.Select(x => x.Label));
			}

			var objects = value as IEnumerable<Object>;
			if (objects != null)
			{
				return String.Join("; ", objects);
			}

			return value.ToString();
		}
	}
}
