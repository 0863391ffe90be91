/*
 * Builds a display summary for one work order journal entry by turning the entry's raw NewValue
 * into readable Description text. The constructor does this once: it keeps the row, then picks the
 * text by the entry's source, its event type or the value itself. The layout shows that text above
 * the entry date. Replacing Journal later does not recompute Description.
 */
using System;
using System.Linq;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.Database;
using WelriVio.UI.Model;
using WelriVio.UI.Summaries;

namespace Weltador.Mobile.MWorkOrder.Core.Summaries
{
	[Summary]
	public class JournalSummary: SummaryBase<JournalSummary>
	{
		private WorkOrderJournalRow _journal;

		[SummaryRowItem(IsPrimary = true)]
		public WorkOrderJournalRow Journal
		{
			get { return _journal; }
			set
			{
				if (_journal != value)
				{
					_journal = value;
					OnPropertyChanged(() => Journal);
				}
			}
		}

		private string _description;

		[SummaryItem(NameResourceType = typeof(LocalisedStrings), NameResourceKey = "Description")]
		public string Description
		{
			get { return _description; }
			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged(()=> Description);
				}
			}
		}

		public JournalSummary(IUiMetaModel uiModel, WorkOrderJournalRow journal)
		{
			Journal = journal;
			// The raw value is the fallback text and stays when no branch below finds a match; it
			// stays null when NewValue is null. The journal argument must not be null, because it
			// is dereferenced here.
			Description = journal.NewValue;
			if (journal.NewValue != null)
			{
				if (journal.Source == WoJournalSource.MobileOperation)
				{
					var operationState = uiModel.GetEnumeration(typeof (MobileOperationStates)).Values.FirstOrDefault(x => journal.NewValue.Equals(x.ServerValue, StringComparison.OrdinalIgnoreCase));
					if (operationState != null)
						Description = string.Format(Localisation.Properties.Resources.OperationStatus, operationState.DisplayName);
				}
				else if (journal.EventType == WoJournalEventType.SignedOff)
				{
					var signOffStatus = uiModel.GetEnumeration(typeof (WoJournalEventType)).Values.FirstOrDefault(x => WoJournalEventType.SignedOff.Equals(x.LocalValue));
					if (signOffStatus != null)
						Description = signOffStatus.DisplayName;
				}
				else if (journal.NewValue != "Sent" && journal.NewValue != "Downloaded" && journal.NewValue != "OnHold")
				{
					var executionStatus = uiModel.GetEnumeration(typeof (JtExecutionInstanceStates)).Values.FirstOrDefault(x => journal.NewValue.Equals(x.ServerValue, StringComparison.OrdinalIgnoreCase));
					if (executionStatus != null)
						Description = executionStatus.DisplayName;
				}
				else if (journal.NewValue == "OnHold")
				{
					Description = Resources.OnHold;
				}
				else if (journal.NewValue == "Sent")
				{
					Description = Resources.Sent;
				}
				else if (journal.NewValue == "Downloaded")
				{
					Description = Resources.Downloaded;
				}
			}
		}

		[SummaryLayout]
		public static void DefaultLayout(ISummaryLayoutBuilder builder)
		{
			builder.AddRow(Path<string>(x => x.Description));
			builder.AddRow(Path<DateTime?>(x => x.Journal.EntryDate));
		}
	}
}
