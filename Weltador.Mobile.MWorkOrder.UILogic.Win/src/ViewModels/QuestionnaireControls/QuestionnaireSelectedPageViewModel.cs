using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Events;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using Prism.Events;
#if WINDOWS_UWP
using Windows.UI.Xaml.Navigation;
#endif



namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    public class QuestionnaireSelectedPageViewModel : ViewModelBase, INavigationAware
    {
        private readonly IDataHandler _dataHandler;
        private readonly IAppNavigationService _navigationService;
        private readonly IEventAggregator _eventAggregator;
        private string _description;

        private readonly ObservableCollection<WizardCommand> _commands = new ObservableCollection<WizardCommand>();

        private bool _canUseCommands = true;

        public Command CommandHandler { get; private set; }

        public IQuestionnaireUserControlViewModel QuestionnaireViewModel { get; private set; }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public IEnumerable<WizardCommand> Commands => _commands;

        public WizardCommand CancelCommand { get;  private set; }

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

        public QuestionnaireSelectedPageViewModel(IAppNavigationService navigationService,
            IQuestionnaireUserControlViewModel vm, IDataHandler dataHandler, IEventAggregator eventAggregator)
        {
            _dataHandler = dataHandler;
            _navigationService = navigationService;
            _eventAggregator = eventAggregator;
            QuestionnaireViewModel = vm;
            CommandHandler = Command.FromMethod<WizardCommand>(OnCommandHandler);

            foreach (var c in vm.Commands)
            {
                if (c.WizardAction == WizardAction.Cancel)
                    CancelCommand = c;
                else if (c.WizardAction != WizardAction.Previous)
                    _commands.Add(c);
            }
        }

        private async void  OnCommandHandler(WizardCommand command)
        {
            if(CanUseCommands)
            {
                CanUseCommands = false;
                WizardCommandArgs commandArgs = new WizardCommandArgs
                {
                    Command = command,
                    WizardAction = command.WizardAction
                };

                if (command.Action != null)
                    await command.Action(commandArgs); 

                if (commandArgs.WizardAction == WizardAction.Cancel ||
                    commandArgs.WizardAction == WizardAction.Failed)
                    ExitQuestionnaire();

                CanUseCommands = true;
            }  
        }

        private void ExitQuestionnaire()
        {
            _eventAggregator.GetEvent<WizardNavigationEvent>().Publish(new WizardNavigationEventArgs(WizardState.CloseWizard));

            if (_navigationService.CanGoBack())
            {
                _navigationService.GoBack();
            }
            else
            {
                _navigationService.NavigateToFeature(AppFeatureType.Home);
            }
        }

        public async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
        {
          string mwoSeq = (string)e.Parameter;
          SurveyEntryPoint entryPoint = SurveyEntryPoint.ForEmployee();
          MobileSurvey ms = await _dataHandler.GetSurveyAsync(entryPoint, mwoSeq, false);
         Description = ms.Survey.SurveyName;
            QuestionnaireViewModel.LoadSurvey(entryPoint, mwoSeq);
            QuestionnaireViewModel.OnNavigatedTo(e, state);

        }

        public void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
        {
            QuestionnaireViewModel.OnNavigatedFrom(e, state);
        }
    }
}
