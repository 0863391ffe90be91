/*
 * Shows a contact's name, phone numbers, email and picture, fetched by the contact Id. LoadDetails
 * starts the fetch through a CancellingUpdater and registers the task with the optional tracker.
 * The async fetch picks a contact source by running each candidate's expression against ViewData,
 * then looks up the attribute mapping for that source. It queries the mapped entity set for the
 * one matching record and fills the fields.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriVio.AppData;
using WelriVio.AppData.Expressions;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
	public class FwContactWidget : ContactWidget
	{
		private readonly ILogger _logger;
		private readonly IDataHandler _data;
		private readonly IMetadata _metadata;
		private readonly IExpressionRunner _expressionRunner;
		private readonly TaskTracker _backgroundTasks;
		private readonly CancellingUpdater _loader;

		public CpiContactWidget CpiContactWidget { get; }
		public ViewData ViewData { get; set; }

		public FwContactWidget(CpiContactWidget contactWidget, ILogger logger, IMetadata metadata, IDataHandler data, 
			IExpressionRunner expressionRunner, TaskTracker backgroundTasks)
		{
			CpiContactWidget = contactWidget;
			_logger = logger;
			_metadata = metadata;
			_data = data;
			_expressionRunner = expressionRunner;

			_backgroundTasks = backgroundTasks;
			_loader = new CancellingUpdater(LoadDetailsAsync);
		}

		private CpiContactWidgetMappingDataSource GetContactSource()
		{
			// If there is no Source, or no candidate's check passes, the default value of the
			// source type is used.
			CpiContactSource source = default(CpiContactSource);        
			if (CpiContactWidget.Source != null)
			{
				// Candidates are tried in the order Source enumerates them, and the first whose
				// check passes wins.
				foreach (var candidate in CpiContactWidget.Source.Keys)
				{
					CpiExpression expression = CpiContactWidget.Source[candidate];
					if (_expressionRunner.RunCheck(expression, ViewData, false))
					{
						source = candidate;
						break;
					}
				}
			}
			// The chosen source's name in lower case is the key for the mapping lookup.
			string mappingAttributeName = source.ToString().ToLower();
			return _metadata.FindContactWidgetMappingDataSource(mappingAttributeName);
		}

		public void LoadDetails()
		{
			// The call does not wait for the fetch; the tracker, when present, keeps the task.
			var backgroundTask = _loader.UpdateAsync();
			_backgroundTasks?.Add(backgroundTask);
		}

		private async Task LoadDetailsAsync(CancellationToken token)
		{
			// Fields are cleared first, so an empty Id, a missing mapping or no record leaves the
			// widget blank rather than showing an earlier contact.
			Name = null;
			WorkPhone = null;
			MobileNo = null;
			Email = null;
			Picture = null;

			if (string.IsNullOrEmpty(Id))
			{
				return;
			}

			try
			{
				var mapping = GetContactSource();
				if (mapping == null)
				{
					return;
				}

				var dataSource = EntityDataSource.FromEntitySet(_metadata, 
					mapping.DatasourceProjection, mapping.DatasourceEntitySet);
				if (dataSource == null)
				{
					return;
				}
				
				var query = new EntityQuery(dataSource);
				// Matches the record whose mapped id attribute equals this widget's Id.
				query.AddFilter(mapping.Id, Id);
				var selectAttributes = new List<string>();
				// Only attributes the mapping defines are requested, so the query never names an
				// empty attribute.
				if (!string.IsNullOrEmpty(mapping.Name)) 
				{
					selectAttributes.Add(mapping.Name);
				}
				if (!string.IsNullOrEmpty(mapping.WorkPhone)) 
				{
					selectAttributes.Add(mapping.WorkPhone);
				}
				if (!string.IsNullOrEmpty(mapping.MobileNo)) 
				{
					selectAttributes.Add(mapping.MobileNo);
				}
				if (!string.IsNullOrEmpty(mapping.Email)) 
				{
					selectAttributes.Add(mapping.Email);
				}
				if (!string.IsNullOrEmpty(mapping.Picture)) 
				{
					selectAttributes.Add(mapping.Picture);
				}
				query.SelectAttributes = selectAttributes.ToArray();
				var record = await _data.GetRecordAsync(query, token);
				if (record != null)
				{
					// Unmapped fields stay null, and text fields use the row value's string form.
					Name = string.IsNullOrEmpty(mapping.Name) ? null : record.Row?[mapping.Name]?.ToString();
					WorkPhone = string.IsNullOrEmpty(mapping.WorkPhone) ? null : record.Row?[mapping.WorkPhone]?.ToString();
					MobileNo = string.IsNullOrEmpty(mapping.MobileNo) ? null : record.Row?[mapping.MobileNo]?.ToString();
					Email = string.IsNullOrEmpty(mapping.Email) ? null : record.Row?[mapping.Email]?.ToString();
					// The picture is kept only when the raw value is a byte array; any other type
					// yields null.
					Picture = (string.IsNullOrEmpty(mapping.Picture) ? null : record.Row?[mapping.Picture]) as byte[];
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and not rethrown, so the fields stay as they were when the
				// error occurred.
				_logger.HandleException(ExceptionType.Error, ex);
			}
		}
	}
}
