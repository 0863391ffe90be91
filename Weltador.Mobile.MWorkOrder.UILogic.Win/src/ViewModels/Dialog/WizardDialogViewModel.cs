/*
 * Runs a multi-step wizard dialog: it holds an ordered list of steps, tracks the current one and
 * exposes that step's commands to the view. A command sent through WizardCommandHandler runs its
 * own action first and then moves back, moves forward or cancels. Moving past the last step, or
 * cancelling, publishes a CloseWizard event and raises Close or Dismiss. ChangeCurrentStep is
 * where the current step changes: it notifies the leaving and entering step view models, rebuilds
 * the command list, and shows an error dialog for a step carrying a WizardError. Steps are
 * activated only while the dialog is on screen, which OnNavigatedTo turns on and OnNavigatedFrom
 * turns off.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Utility;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using Prism.Events;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Navigation;
using NavigationMode = Windows.UI.Xaml.Navigation.NavigationMode;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.Dialog
{
   public class WizardDialogViewModel : ViewModelBase, INavigationAware
    {
		private readonly IEventAggregator _eventAggregator;

		private string _title = string.Empty;
	
		private string _cancelText = string.Empty;

		/// <summary>
		/// Recomputed on every step change and false on the first step; it blocks
		/// MoveToPreviousStep and sets whether Previous commands are enabled.
		/// </summary>
		private bool _canNavigateBack;

		/// <summary>
		/// True from OnNavigatedTo until a non-external OnNavigatedFrom; while false, assigning
		/// Steps only stores the list.
		/// </summary>
		private bool _onScreen;

		/// <summary>
		/// Cleared while a command runs, so further command invocations are ignored until the
		/// current one finishes.
		/// </summary>
		private bool _canUseCommands = true;

		private NavigationOption _currentStep;

		private NavigationList<NavigationOption> _steps;
		
		private ObservableCollection<WizardCommand> _wizardCommands;

		private bool _compactCommands;

		/// <summary>
		/// Kept from OnNavigatedTo and handed to the leaving step's OnNavigatedFrom_W.
		/// </summary>
		private NavigationEventArgs _navigationEventArgs;

		public WizardDialogViewModel(IEventAggregator eventAggregator)
		{
			_eventAggregator = eventAggregator;
			WizardCommandHandler = Command.FromMethod<WizardCommand>(OnWizardCommandHandler);
		}

		public event EventHandler Close;

		public event EventHandler Dismiss;

		public Command WizardCommandHandler { get; set; }

		public string Title
		{
			get => _title;
			set
			{
				if (_title != value)
				{
					_title = value;
					OnPropertyChanged(() => Title);
				}
			}
		}

		public NavigationOption CurrentStep => _currentStep;

		public NavigationList<NavigationOption> Steps
		{
			get => _steps;
			set
			{
				if (_steps != value)
				{
					_steps = value;
					OnPropertyChanged(() => Steps);
					// Off screen, the new list waits for OnNavigatedTo to activate its current
					// step; on screen, the first step is started at once without awaiting it.
					if (_onScreen)
					{
						_ = ChangeCurrentStep(Steps?.First, NavigationMode.New);
					}
				}
			}
		}

		public string CancelText
		{
			get => _cancelText;
			set
			{
				if (_cancelText != value)
				{
					_cancelText = value;
					OnPropertyChanged(() => CancelText);
				}
			}
		}

		public ObservableCollection<WizardCommand> WizardCommands
		{
			get => _wizardCommands;
			set
			{
				if (_wizardCommands != value)
				{
					_wizardCommands = value;
					OnPropertyChanged(() => WizardCommands);
				}
			}
		}

		public bool CanUseCommands
		{
			get => _canUseCommands;
			set
			{
				if (_canUseCommands != value)
				{
					_canUseCommands = value;
					OnPropertyChanged(() => CanUseCommands);
				}
			}
		}

		public bool CompactCommands
		{
			get => _compactCommands;
			set
			{
				if (_compactCommands != value)
				{
					_compactCommands = value;
					OnPropertyChanged(() => CompactCommands);
				}
			}
		}

		/// <summary>
		/// The step's Action may rewrite commandArgs.WizardAction, so the switch below reads the
		/// args, not the command; for example, a Next command whose Action sets Cancel ends up
		/// cancelling.
		/// </summary>
		private async void OnWizardCommandHandler(WizardCommand command)
		{

			if (CanUseCommands)
			{
				CanUseCommands = false;

				var commandArgs = new WizardCommandArgs
				{
					Command = command,
					WizardAction = command.WizardAction
				};

				if (command.Action != null)
				{
					await command.Action(commandArgs);
				}

				switch (commandArgs.WizardAction)
				{
					case WizardAction.Previous:
						await MoveToPreviousStep();
						break;
					case WizardAction.Next:
						await MoveToNextStep();
						break;
					case WizardAction.Cancel:
						await CancelWizard(commandArgs);
						break;
					default:
						break;
				}

				CanUseCommands = true;
			}
		}

		private Task MoveToPreviousStep()
		{
			// On the first step _canNavigateBack is false, so Previous does nothing.
			if (Steps is not null && _canNavigateBack)
			{
				Steps.MovePrevious();
				return ChangeCurrentStep(Steps.Current, NavigationMode.Back);
			}

			return Task.CompletedTask;
		}

		private Task MoveToNextStep()
		{
			if (Steps?.Current is not null)
			{
				var oldOption = Steps.Current;
				Steps.MoveNext();

				// When MoveNext leaves Current unchanged, the wizard is on its last step, so
				// moving forward publishes CloseWizard and closes instead of changing step.
				if (oldOption == Steps.Current)
				{
					_eventAggregator.GetEvent<WizardNavigationEvent>().Publish(new WizardNavigationEventArgs(WizardState.CloseWizard, null));
					Close?.Invoke(this, EventArgs.Empty);
					return Task.CompletedTask;
				}

				// Forward mode is replaced by New if the step has never been visited.
				return ChangeCurrentStep(Steps.Current, NavigationMode.Forward);
			}

			return Task.CompletedTask;
		}

		private async Task CancelWizard(Interfaces.WizardCommandArgs args)
		{
			// The Yes/No prompt appears only when CancelText is set and the caller did not ask to
			// skip it; answering No leaves the wizard open.
			if (!args.SkipCancelText && !string.IsNullOrEmpty(CancelText))
			{
				if (await ShowDialog(CancelText) == false)
				{
					return;
				}
			}

			_eventAggregator.GetEvent<WizardNavigationEvent>().Publish(new WizardNavigationEventArgs(WizardState.CloseWizard, null));
			Dismiss?.Invoke(this, EventArgs.Empty);
		}

		public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
		{
			_navigationEventArgs = e;
			_onScreen = true;

			// A null event argument is treated as a new navigation.
			await ChangeCurrentStep(Steps.Current, e?.NavigationMode ?? NavigationMode.New);
		}

		public async void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
		{
			// Leaving for the external URI keeps the current step active, so returning from
			// another app does not restart it.
			if (e?.Uri?.ToString() != "app://external" )
			{
				_onScreen = false;
				// Passing null deactivates the current step and clears the commands;
				// HasNavigatedTo stays set, so coming back re-enters the step with the
				// navigation's own mode.
				await ChangeCurrentStep(null, NavigationMode.Refresh);
			}
		}

		private async Task ChangeCurrentStep(NavigationOption newStep, NavigationMode navigationMode)
		{
			if (_currentStep != newStep)
			{
				// The wizard's own view model is skipped so it is never notified as a step.
				if (_currentStep?.Control?.DataContext is IWizardNavigationAware previousNavigationAware &&
					previousNavigationAware != this)
				{
					previousNavigationAware.OnNavigatedFrom_W(_navigationEventArgs, null,
						new Dictionary<string, object>());
				}

				_currentStep = newStep;
				// Set before GetCommandsForNavigationOption, which uses it to enable Previous
				// commands.
				_canNavigateBack = _currentStep != Steps.First;
				WizardCommands = GetCommandsForNavigationOption(_currentStep);

				if (_currentStep?.Control?.DataContext is IWizardNavigationAware nextNavigationAware &&
					nextNavigationAware != this)
				{
					// Later visits keep the Back or Forward mode the caller passed.
					if (!_currentStep.HasNavigatedTo)
					{
						// initial navigation to step - always NavigationMode.New
						navigationMode = NavigationMode.New;
						_currentStep.HasNavigatedTo = true;
					}

					nextNavigationAware.OnNavigatedTo_W(null, navigationMode, new Dictionary<string, object>());
				}

				// An error step shows its message and then dismisses the wizard; its Command is
				// not run, and no CloseWizard event is published here.
				if (newStep?.AdditionalData is WizardError errorOccured)
				{
					await ShowSingleButtonDialog(
						errorOccured.Title,
						errorOccured.Message,
						errorOccured.ButtonText);

					Dismiss?.Invoke(this, EventArgs.Empty);
				}
				else
				{
					_currentStep?.Command?.Execute(_currentStep); 
				}

				OnPropertyChanged(() => CurrentStep);
			}
		}

		private async Task<bool> ShowDialog(string warning)
		{
			// Stays false unless Yes is chosen.
			var result = false;

			Windows.UI.Popups.MessageDialog messageDialog = new Windows.UI.Popups.MessageDialog(warning, String.Empty);
			messageDialog.Commands.Add(new UICommand(Resources.Yes, cmd => result = true));
			messageDialog.Commands.Add(new UICommand(Resources.No, cmd => result = false));

			await messageDialog.ShowAsync();

			return result;
		}

		private async Task ShowSingleButtonDialog(string title, string message, string buttonText)
		{
			Windows.UI.Popups.MessageDialog messageDialog = new Windows.UI.Popups.MessageDialog(message, title);
			messageDialog.Commands.Add(new UICommand(buttonText));

			await messageDialog.ShowAsync();
		}

		private ObservableCollection<WizardCommand> GetCommandsForNavigationOption(NavigationOption option)
		{
			// Null and error steps get an empty command list.
			if (option == null || option.AdditionalData is WizardError)
			{
				return new ObservableCollection<WizardCommand>();
			}

			// A step whose DataContext is not an IWizardStep contributes no commands.
			var navigationAwareViewModel = option.Control.DataContext as IWizardStep;
			var commands = navigationAwareViewModel == null ?
				new List<WizardCommand>() :
				navigationAwareViewModel.Commands;

			// If we only have one step then the wizard will exit on next
			if (Steps.Count == 1)
			{
				// For now this logic is quite simple and will just update commands to
				// removed the back button as we don't want to give the user that option
				var cmds = commands.Where(x => x.WizardAction != WizardAction.Previous).ToArray();

				// If we have only next and cancel left then we need to use the
				// compact commands - i.e. material next and tick commands
				if (cmds.Length == 2 && cmds[0].WizardAction == WizardAction.Next
					&& cmds[1].WizardAction == WizardAction.Cancel)
				{
					CompactCommands = true;
				}

				commands = cmds;
			}

			// Reuses the sequence when it is already an array, as it is after the single-step
			// filter.
			WizardCommand[] commandsArray = commands as WizardCommand[] ?? commands.ToArray();
			foreach (var command in commandsArray.Where(x => x.WizardAction == WizardAction.Previous))
			{
				command.IsWizardActionEnabled = _canNavigateBack;
			}

			return new ObservableCollection<WizardCommand>(commandsArray);
		}
    }
}
