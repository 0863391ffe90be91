/*
 * Binds the current work task's active work order to a dialog form as a wizard step, tracks
 * whether it has been edited, and saves or discards those edits when the wizard asks. A change of
 * execution instance, or a New or Refresh navigation, runs LoadData. LoadData passes the task's
 * active work order, or null, to LoadRouteWorkOrderEngineerSignature. That method detaches the
 * previous order, forgets pending updates, clears form validation and attaches the new order to
 * the update handler. Any property change on the attached order sets HasChanges, which decides
 * whether TryAcceptAsync saves or only validates, and whether a CloseWizard event cancels changes.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Events.EventArguments;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Data;
using WelriVio.Framework.Data;
using WelriVio.UI;
using WelriVio.UI.Forms;
using WelriVio.Utility;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Microsoft.Xaml.Interactivity;
using Prism.Events;
using System.ComponentModel;
using Windows.UI.Xaml.Navigation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
	public class CompleteWorkOrderDialogItemViewModel : ExecutionInstanceViewModel, IWizardStep
	{
		#region Constants

		private const string CompleteWorkOrderDialogFormName = "CompleteWorkOrderDialog";

		#endregion

		#region Fields

		private readonly IDataHandler _data;
		private readonly IUpdateHandler _updateHandler;

		/// <summary>
		/// Set for the duration of a load so that a LoadData call made while a load is in progress
		/// is skipped.
		/// </summary>
		private bool _bDataLoading;

		private Form _completeDialogForm;
		private ActiveWorkOrderRow _routeWorkOrder;
		private string _engineerSignatureWarning;

		private readonly ObservableCollection<WizardCommand> _commands;

		#endregion

		#region Properties

		public Command KeepCommand { get; set; }
		public Command ReturnCommand { get; set; }

		public string Title
		{
			get
			{
				return Resources.KeepOrReturnWorkAssignment;
			}
		}

		public Form CompleteDialogForm
		{
			get
			{
				return _completeDialogForm;
			}
			set
			{
				if (_completeDialogForm != value)
				{
					_completeDialogForm = value;
					OnPropertyChanged(() => CompleteDialogForm);
				}
			}
		}

		public ActiveWorkOrderRow RouteWorkOrder
		{
			get
			{
				return _routeWorkOrder;
			}
			set
			{
				if ( _routeWorkOrder != value )
				{
					_routeWorkOrder = value;
					OnPropertyChanged(()=> RouteWorkOrder);
				}
			}
		}

		public string EngineerSignatureWarning
		{
			get
			{
				return _engineerSignatureWarning;
			}
			set
			{
				if (_engineerSignatureWarning != value )
				{
					_engineerSignatureWarning = value;
					OnPropertyChanged(() => EngineerSignatureWarning);
				}
			}
		}

		public IEnumerable<WizardCommand> Commands
		{
			get
			{
				return _commands;
			}
		}

		#endregion

		#region Construction

		public CompleteWorkOrderDialogItemViewModel(IDataHandler data, IUpdateHandler updateHandler, IEventAggregator eventAggregator, IWorkTaskContext workTaskContext) : base(workTaskContext, eventAggregator)
		{

			_commands = new ObservableCollection<WizardCommand>();

			_data = data;
			_updateHandler = updateHandler;

			// Each instance gets its own freshly generated editing group value.
			EditingGroup = Guid.NewGuid().ToString();

			KeepCommand = Command.FromMethod(CloseDialogItem);
			ReturnCommand = Command.FromMethod(OnReturnClicked);

			// The subscription made here is removed in OnNavigatedFrom.
			EventAggregator.GetEvent<WizardNavigationEvent>().Subscribe(OnWizardNavigationCancelEvent);
		}

		#endregion

		#region Event Handlers

		private void OnReturnClicked()
		{
			
		}

		private void CloseDialogItem()
		{
			
		}

		/// <summary>
		/// Unwraps the event arguments and forwards the wizard state to the async overload further
		/// down.
		/// </summary>
		private void OnWizardNavigationCancelEvent(WizardNavigationEventArgs obj)
		{
			OnWizardNavigationCancelEvent(obj.CurrentWizardState);
		}

		protected override void OnExecutionInstanceChanged(WorkTaskChangedEventArgs e)
		{
			base.OnExecutionInstanceChanged(e);

			LoadData();
		}
		#endregion

		#region Private Methods

		private void LoadData()
		{
			// Loading waits until the form is loaded; a later instance change or New/Refresh
			// navigation retries it.
			if ( !_bDataLoading && FormLoaded)
			{
				_bDataLoading = true;

				// Without a work task, null is passed so the previously shown order is detached
				// and cleared.
				if (WorkTaskContext.WorkTask == null)
				{
					LoadRouteWorkOrderEngineerSignature(null);
				}
				else
				{
					LoadRouteWorkOrderEngineerSignature(WorkTaskContext.WorkTask.ActiveWorkOrder);
				}

				_bDataLoading = false;
			}
		}

		private void LoadRouteWorkOrderEngineerSignature(ActiveWorkOrderRow routeWorkOrder)
		{
			// The handler is removed from the outgoing order so its later edits no longer set
			// HasChanges.
			if (RouteWorkOrder != null)
			{
				RouteWorkOrder.PropertyChanged -= RouteWorkOrder_PropertyChanged;
			}

			// Pending updates and validation are reset before the new order is attached, so
			// earlier edits are not submitted with it; CompleteDialogForm is used without a null
			// check here.
			_updateHandler.ForgetChanges();

			CompleteDialogForm.ClearValidation();
			HasChanges = false;

			RouteWorkOrder = routeWorkOrder;

			if (RouteWorkOrder != null)
			{
				_updateHandler.Attach(RouteWorkOrder);

				RouteWorkOrder.PropertyChanged += RouteWorkOrder_PropertyChanged;
			}
		}

		/// <summary>
		/// A change to any property, whatever its name, counts as an edit.
		/// </summary>
		private void RouteWorkOrder_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HasChanges = true;
		}

		#endregion

		#region Overrides

		public override void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
		{
			base.OnNavigatedTo(e, state);

			// Back and Forward navigation keep the data already loaded.
			if (e.NavigationMode == NavigationMode.Refresh || e.NavigationMode == NavigationMode.New)
			{
				LoadData();
			}
		}

		public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
		{
			base.OnNavigatedFrom(e, state);

			if (RouteWorkOrder != null)
			{
				RouteWorkOrder.PropertyChanged -= RouteWorkOrder_PropertyChanged;
			}

			EventAggregator.GetEvent<WizardNavigationEvent>().Unsubscribe(OnWizardNavigationCancelEvent);
		}

		#endregion

		#region IWizardStep
		private async void OnWizardNavigationCancelEvent(WizardState obj)
		{
			// Only a CloseWizard state with unsaved edits cancels; other states and unedited
			// orders are ignored.
			if (obj == WizardState.CloseWizard && HasChanges)
			{
				await CancelChangesAsync();
			}
		}
		
		protected override void OnCancelChanges()
		{
			base.OnCancelChanges();
			HasChanges = false;
		}

		protected async override Task OnSaveChangesAsync()
		{
			await base.OnSaveChangesAsync();

			// The flag is cleared only after both the base save and the submit finish, so if
			// either throws, HasChanges stays true.
			await _updateHandler.SubmitChangesAsync();

			HasChanges = false;
		}

		public async Task<bool> TryAcceptAsync()
		{
			// With edits, the result of SaveChangesAsync is returned; with none, the step is only
			// validated.
			return HasChanges ? await SaveChangesAsync() : await ValidateAsync();
		}
		#endregion
	}
}
