/*
 * Shows a projection field as a badge: the constructor picks an attribute formatter and sets image
 * and text visibility from the field's style and icon, UpdateStates recolours it from the
 * evaluated emphasis, and values are formatted for display.
 */
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.UI.Icons;
using WelriVio.Utility;
using WelriVio.Utility.Formatters;

namespace WelriVio.Framework.UI.Elements
{
	public sealed class CpiBadge : Badge
	{
		private readonly IExpressionRunner _expressionRunner;
		private readonly IValueFormatter _valueFormatter;

		public CpiField FieldDef { get; }

		public CpiBadge(IMetadata metadata, IExpressionRunner expressionRunner, string projectionName, CpiField fieldDef)
		{
			_expressionRunner = expressionRunner;
			FieldDef = fieldDef;

			_valueFormatter = AttributeFormatter.For(metadata, projectionName, fieldDef);

			// With no style set, ShowImage and ShowText keep their Badge defaults.
			if (fieldDef.Style.HasValue)
			{
				ShowImage = fieldDef.Style.Value == CpiFieldStyle.IconAndText || fieldDef.Style.Value == CpiFieldStyle.IconOnly;
				ShowText = fieldDef.Style.Value == CpiFieldStyle.IconAndText || fieldDef.Style.Value == CpiFieldStyle.TextOnly;
			}

			if (ShowImage)
			{
				// A missing icon turns the image off, so an IconOnly style without an icon shows
				// neither image nor text.
				if (fieldDef.Icon == null)
				{
					ShowImage = false;
				}
				else
				{
					Image = IconUtils.Load(fieldDef.Icon);
				}
			}

			Color = UmaColors.WeltadorGrayDark;
		}

		public void UpdateStates(ViewData viewData)
		{
			// The offline emphasis is used when set; an emphasis with no matching colour falls
			// back to dark gray.
			var emphasis = _expressionRunner.GetEmphasis(FieldDef.OfflineEmphasis ?? FieldDef.Emphasis, viewData);
			Color = UmaColor.FromEmphasis(emphasis) ?? UmaColors.WeltadorGrayDark;
		}

		public override void UpdateTextFromValue(object value)
		{
			if (_valueFormatter == null)
			{
				base.UpdateTextFromValue(value);
			}
			else
			{
				// A null formatted result becomes an empty string.
				Text = _valueFormatter.Format(value) ?? string.Empty;
			}
		}
	}
}
