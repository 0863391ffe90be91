/*
 * Builds UI elements from projection element content. CreateElement resolves the element type that
 * matches the content section present, then initializes it with the shared metadata, expression
 * runner, command executor, logger and dialog service, and returns it only if initialization
 * succeeds. CreateOfflineWarningElement resolves and initializes the offline warning element the
 * same way, then attaches the given command groups and content to it. Repeating section and
 * process viewer elements receive this creator through their ElementCreator property. Any
 * exception is logged and turned into a null result, so callers get null rather than an exception.
 */
using System.Collections.Generic;
using WelriVio.AppData.Expressions;
using WelriVio.Framework.Execution.Commands;
using WelriVio.Framework.UI.Charts;
using WelriVio.Framework.UI.Elements.Calendars;
using WelriVio.Framework.UI.Elements.Groups;
using WelriVio.Framework.UI.Elements.HtmlText;
using WelriVio.Framework.UI.Images;
using WelriVio.Framework.UI.Elements.Lists;
using WelriVio.Framework.UI.Elements.Maps;
using WelriVio.Framework.UI.Elements.Markdown;
using WelriVio.Framework.UI.Elements.ProcessViewer;
using WelriVio.Framework.UI.Elements.Selectors;
using WelriVio.Framework.UI.Elements.Singletons;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Services;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
	public class ElementCreator : IElementCreator
	{
		private readonly IResolver _resolver;
		private readonly IMetadata _metadata;
		private readonly IExpressionRunner _expressionRunner;
		private readonly ICommandExecutor _commandExecutor;
		private readonly ILogger _logger;
		private readonly IDialogService _dialogService;


		public ElementCreator(IResolver resolver, IMetadata metadata, IExpressionRunner expressionRunner, ICommandExecutor commandExecutor,
			ILogger logger, IDialogService dialogService)
		{
			_resolver = resolver;
			_metadata = metadata;
			_expressionRunner = expressionRunner;
			_commandExecutor = commandExecutor;
			_logger = logger;
			_dialogService = dialogService;
		}

		public ElementBase CreateElement(string projectionName, CpiElementContent elementContent)
		{
			try
			{
				// The checks run in order and do not stop at a match, so when several sections are
				// set the last matching one wins; for example, content with both Group and List
				// yields a ListElement.
				ElementBase element = null;

				if (elementContent.Map != null)
					element = _resolver.Resolve<MapElement>();

				if (elementContent.Calendar != null)
					element = _resolver.Resolve<CalendarElement>();

				if (elementContent.Group != null)
					element = _resolver.Resolve<GroupElement>();

				if (elementContent.Selector != null)
					element = _resolver.Resolve<SelectorElement>();

				if (elementContent.Singleton != null)
					element = _resolver.Resolve<SingletonElement>();

				if (elementContent.MarkdownText != null)
					element = _resolver.Resolve<MarkdownElement>();

				if (elementContent.HtmlText != null)
					element = _resolver.Resolve<HtmlTextElement>();

				if (elementContent.List != null)
					element = _resolver.Resolve<ListElement>();

				if (elementContent.LineChart != null)
					element = _resolver.Resolve<LineChartElement>();

				if (elementContent.StateIndicator != null)
					element = _resolver.Resolve<StateIndicatorElement>();

				if (elementContent.FileSelector != null)
					element = _resolver.Resolve<FileSelectorElement>();

				if (elementContent.ImageViewer != null)
					element = _resolver.Resolve<ImageViewerElement>();

				if (elementContent.RepeatingSection != null)
				{
					var rse = _resolver.Resolve<RepeatingSectionElement>();
					// The creator is assigned before Initialize runs below, so it is already set
					// during initialization.
					rse.ElementCreator = this;
					element = rse;
				}

				if (elementContent.ProcessViewer != null)
				{
					var pse = _resolver.Resolve<ProcessViewerElement>();
					pse.ElementCreator = this;
					element = pse;
				}

				// Null is returned both when no section matched and when Initialize reports
				// failure.
				if (element != null && element.Initialize(_metadata, _expressionRunner, _commandExecutor, _logger, _dialogService, projectionName, elementContent))
				{
					return element;
				}

				return null;
			}
			catch (System.Exception e)
			{
				// Exceptions from resolving or initializing are logged under the Others type and
				// not rethrown.
				_logger.HandleException(ExceptionType.Others, e);
				return null;
			}
		}

		public ElementBase CreateOfflineWarningElement(string projectionName, IReadOnlyList<CpiCommandGroup> commandGroups, IReadOnlyList<CpiElementContent> elementContent)
		{
			try
			{
				var element = _resolver.Resolve<OfflineWarningElement>();

				// Initialize receives null content here; the command groups and content lists are
				// assigned only after it succeeds.
				if (element != null && element.Initialize(_metadata, _expressionRunner, _commandExecutor, _logger, _dialogService, projectionName, null))
				{
					element.CommandGroups = commandGroups;
					element.ElementContent = elementContent;
					return element;
				}

				return null;
			}
			catch (System.Exception e)
			{
				_logger.HandleException(ExceptionType.Others, e);
				return null;
			}
		}
	}
}
