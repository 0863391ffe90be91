/*
 * Computes what one card item shows for a given record view and whether it is visible. The
 * constructor fixes the control type from the metadata. Callers then pass the card's ViewData to
 * the Get and Update methods. These read the field's value, through the optional value provider or
 * else from the view itself. They format the value as text, interpolate markdown, and fill
 * markdown data, badges or a contact widget. IsVisible is observable and changes only when
 * UpdateIsVisible runs.
 */
using WelriVio.AppData.Expressions;
using WelriVio.AppData.Formatters;
using WelriVio.Framework.Data;
using WelriVio.Framework.UI.Elements;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Cards
{
    /// <summary>
    /// One item of a card: a field shown as text or as a badge, or a markdown text. Its value and
    /// visibility are read from the card's record.
    /// </summary>
    public sealed class CardDefItem : ObservableBase
    {
        public enum ControlTypes
        {
            Text,
            Markdown,
            Badge,
            Address,
        }

        private readonly IMetadata _metadata;
        private readonly IExpressionRunner _expressionRunner;
        private readonly ILogger _logger;
        private readonly string _projectionName;
        /// <summary>
        /// Optional. When set, it replaces the view's own lookup of the field's attribute value.
        /// </summary>
        private readonly CardValueProvider _valueProvider;
        private bool _isVisible = true;

        public ControlTypes ControlType { get; }
        public CpiField Field { get; }
        public CpiMarkdownText Markdown { get; }
        public CpiElementOverride Override { get; }
        public string Label => Override?.Label ?? Field?.Label;
        public bool ShowLabel => Field?.ShowLabel ?? true;

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public CardDefItem(IMetadata metadata, IExpressionRunner expressionRunner, ILogger logger, string projectionName, CpiField field, CpiMarkdownText markdown,
            CpiElementOverride elementOverride, CardValueProvider valueProvider)
        {
            _metadata = metadata;
            _expressionRunner = expressionRunner;
            _logger = logger;
            _projectionName = projectionName;
            _valueProvider = valueProvider;
            Field = field;
            Markdown = markdown;
            Override = elementOverride;
            // Markdown takes precedence: an item with markdown is Markdown even if its field is a
            // badge. A field with any other control, or no field, is Text.
            ControlType = markdown != null ? ControlTypes.Markdown
                : field?.Control == CpiControlType.Badge ? ControlTypes.Badge
                : ControlTypes.Text;
        }

        public void UpdateIsVisible(ViewData viewData)
        {
            // Takes the first expression that is not null, in this order: override offline,
            // override, field offline, field, markdown offline, markdown. For example, an override
            // with only Visible and a field with OfflineVisible use the override's Visible.
            var visible = Override?.OfflineVisible ?? Override?.Visible ?? Field?.OfflineVisible ?? Field?.Visible ?? Markdown?.OfflineVisible ?? Markdown?.Visible;
            // The item stays visible when there is no expression or no view to test against.
            // Otherwise the expression decides, with true as its default.
            IsVisible = visible == null || viewData == null || _expressionRunner.RunCheck(visible, viewData, true);
        }

        public object GetValue(ViewData viewData)
        {
            // Markdown-only items and calls without a view have no value.
            if (Field?.Attribute == null || viewData == null)
            {
                return null;
            }

            if (_valueProvider != null)
            {
                // The provider gets the field's attribute as an AttributePath, together with the
                // view.
                return _valueProvider(AttributePath.Create(Field.Attribute), viewData);
            }

            // An attribute the view does not hold gives null rather than an error.
            return viewData.TryGetValue(Field.Attribute, out var value) ? value : null;
        }

        public string GetText(ViewData viewData)
        {
            if (Markdown != null)
            {
                // Without a view the markdown text is returned as written, with nothing
                // interpolated.
                return viewData == null ? Markdown.Text : _expressionRunner.InterpolateString(Markdown.Text, viewData);
            }

            var value = GetValue(viewData);
            // With no field there is no formatter, and the value falls back to the generic
            // FormatValue.
            var formatter = Field == null ? null : AttributeFormatter.For(_metadata, _projectionName, Field);
            return formatter != null ? formatter.Format(value) : AttributeFormatter.FormatValue(value);
        }

        public void UpdateMarkdownData(ViewData viewData, MarkdownData markdownData)
        {
            markdownData.Text = GetText(viewData);
            // The offline emphasis takes precedence over the plain one. The text is set before the
            // colour.
            markdownData.Color = UmaColor.FromEmphasis(_expressionRunner.GetEmphasis(Markdown?.OfflineEmphasis ?? Markdown?.Emphasis, viewData));
        }

        /// <summary>
        /// Items without a field get no badge.
        /// </summary>
        public CpiBadge CreateBadge() => Field == null ? null : new CpiBadge(_metadata, _expressionRunner, _projectionName, Field);

        public void UpdateBadge(ViewData viewData, CpiBadge badge)
        {
            // The badge text is set from the value before its states are updated from the view.
            badge.UpdateTextFromValue(GetValue(viewData));
            badge.UpdateStates(viewData);
        }

        /// <summary>
        /// The contact shown next to the item, for fields that name one; its Id is the item's value.
        /// </summary>
        public FwContactWidget GetContactWidget(ViewData viewData)
        {
            // Only fields that define a contact widget, shown over a view that has a record, get
            // one.
            if (Field?.ContactWidget == null || viewData?.Record == null)
            {
                return null;
            }

            // The widget uses the data handler of the view's record and the page's background
            // tasks, when the page is known. Its Id is the item's value as a string, or null when
            // there is no value.
            return new FwContactWidget(Field.ContactWidget, _logger, _metadata, viewData.Record.DataHandler, _expressionRunner, viewData.PageData?.BackgroundTasks)
            {
                ViewData = viewData,
                Id = GetValue(viewData)?.ToString(),
            };
        }
    }
}
