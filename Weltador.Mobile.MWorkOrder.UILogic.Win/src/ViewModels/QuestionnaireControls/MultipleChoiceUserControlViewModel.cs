/*
 * Backs a multiple-choice question in a questionnaire. Load turns the question's choices into
 * option items, drops duplicate names, picks single or multiple list selection from the answer
 * limit, and preselects the saved answer or else the question's defaults. The view pushes its
 * selection through OnUpdateSelectedItemsCommand, and TryAcceptAnswer checks that selection and
 * stores it as item numbers on a fresh answer. Clear drops both the answer and the selection.
 */
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Events.Events;
using Weltador.Mobile.MWorkOrder.Localisation;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
  public class MultipleChoiceUserControlViewModel : QuestionUserControlViewModel, IMultipleChoiceUserControlViewModel
  {
    private readonly IDataHandler _dataHandler;
    private readonly IEventAggregator _eventAggregator;

    private const string _ANSWER = "Answer";
    private ListViewSelectionMode _selectionMode = ListViewSelectionMode.Multiple;

    public ObservableCollection<object> SelectedItems { get; set; }
    private IEnumerable<SurveyAltItemRow> _options;
    /// <summary>
    /// True only while Load runs, so the selection command does not publish NextQuestionChangeEvent
    /// for items that are being preselected.
    /// </summary>
    private bool _loading;

    public ListViewSelectionMode SelectionMode
    {
      get
      {
        return _selectionMode;
      }
      set
      {
        SetProperty(ref _selectionMode, value);
      }
    }

    public System.Windows.Input.ICommand OnUpdateSelectedItemsCommand { get; private set; }
    public MultipleChoiceUserControlViewModel(IDataHandler dataHandler, IEventAggregator eventAggregator)
    {
      _dataHandler = dataHandler;
      _eventAggregator = eventAggregator;
      SelectedItems = new ObservableCollection<object>();
      OnUpdateSelectedItemsCommand = new DelegateCommand<ObservableCollection<object>>((selectedObjs) =>
      {
          // Replaces the collection reference with the one the view passes in, so TryAcceptAnswer
          // later reads the view's current selection.
          SelectedItems = selectedObjs;
          // Advances only when the limit is exactly 1 and something is selected. For example,
          // limit 1 with one item selected publishes the event, while limit 3 with 3 items
          // selected does not.
          if (SelectedItems.Count() >= QuestionItem.Question.MaxChoiceAnswersToSelect && QuestionItem.Question.MaxChoiceAnswersToSelect == 1 && !_loading)
          {
            _eventAggregator.GetEvent<NextQuestionChangeEvent>().Publish(new EventArgs());
          };
      });
    }

    /// <summary>
    /// Tries to accept the answer. 
    /// </summary>
    /// <param name="skipped">If survey was skipped or not</param>
    /// <param name="prompt">Shows the prompt or not. False for auto checking all the mandatory questions.</param>
    /// <returns>True if successful, Otherwise false</returns> 
    public override async Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true)
    {
      try
      {
        // The previous answer is discarded before validation, so a rejected attempt still leaves a
        // new, empty answer in place.
        this.QuestionItem.Answer = new Core.Surveys.AnswerData();

        if (SelectedItems.Count() > this.QuestionItem.Question.MaxChoiceAnswersToSelect)
        {
          var warning = string.Format(Resources.PleaseSelectAMaximumOfNItems, this.QuestionItem.Question.MaxChoiceAnswersToSelect);
          // A limit of 1 switches the message to the singular resource text.
          if (this.QuestionItem.Question.MaxChoiceAnswersToSelect == 1)
          {
            warning = string.Format(Resources.PleaseSelectAMaximumOfNItem, this.QuestionItem.Question.MaxChoiceAnswersToSelect);
          }
          // With prompt false, an over-limit selection fails silently.
          if (prompt)
          {
            await ShowDialog(warning);
          }
          return false;
        }

        // Each selected object must be an OptionItem, and only its item number is stored.
        this.QuestionItem.Answer.MultiChoiceSelections = SelectedItems.Select(x => ((OptionItem)x).ItemNo).ToArray();

        // An empty selection passes only when the question is optional.
        if (!QuestionItem.Answer.MultiChoiceSelections.Any() && !this.QuestionItem.Question.IsOptional)
        {
          if (prompt)
          {
            await ShowDialog(Resources.YouMustMakeAtLeastOneSelection);
          }
            return false;
        }

        return true;
      }
      catch (Exception)
      {
        throw;
      }

    }

    /// <summary>
    /// Returns true once ShowAsync completes, whatever the user did in the dialog.
    /// </summary>
    private async Task<bool> ShowDialog(string warning)
    {
      MessageDialog dialog = new MessageDialog(warning, string.Empty);
      await dialog.ShowAsync();

      return true;
    }

    public override bool Load()
    {
      // Returns false without touching the current selection or selection mode.
      if (this.QuestionItem == null || QuestionItem.Question == null)
      {
        return false;
      }

      _loading = true;

      try
      {
        var finalOptions = new List<OptionItem>();

        _options = QuestionItem.Question.Choices;
        
        foreach (var option in _options)
        {
          var finalOption = new OptionItem()
          {
            Name = option.ItemDescription,
            Selected = false,
            ItemNo = option.ItemNo,
            AltId = option.AlternativeId
          };

          finalOptions.Add(finalOption);
        }

        // Keeps only the first option for each distinct Name. For example, two choices named "Yes"
        // with item numbers 1 and 4 leave only item 1, so a saved answer of 4 finds no match
        // below.
        QuestionItem.OptionNames = finalOptions.GroupBy(name => name.Name).Select(grp => grp.First()).ToList();

        //unset selected items after save
        if (SelectedItems.Count > 0)
          this.SelectedItems.Clear();

        // A limit of 1 or less, including 0, gives single selection.
        SelectionMode = this.QuestionItem.Question.MaxChoiceAnswersToSelect > 1 ? ListViewSelectionMode.Multiple : ListViewSelectionMode.Single;

        // A saved answer takes priority over the defaults. Item numbers with no matching option
        // are skipped.
        if (QuestionItem.Answer != null)
        {
          foreach (var itemNo in QuestionItem.Answer.MultiChoiceSelections)
          {
            var item = QuestionItem.OptionNames.FirstOrDefault(x => x.ItemNo == itemNo);
            if (item != null)
            {
              SelectedItems.Add(item);
            }
          }
        }
        else
        {
          if (QuestionItem.Question.DefaultMultiChoiceSelections.Any())
          {
            foreach (var itemNo in QuestionItem.Question.DefaultMultiChoiceSelections)
            {
              var item = QuestionItem.OptionNames.FirstOrDefault(x => x.ItemNo == itemNo);
              if (item != null)
              {
                SelectedItems.Add(item);
              }
            }
          }
        }
      }
      catch (Exception)
      {
        throw;
      }
      finally
      {
        // Reset in finally so the flag is cleared even when building the options throws.
        _loading = false;
      }

      return true;
    }

    /// <summary>
    /// Always returns true. Without a QuestionItem, only the selection is cleared.
    /// </summary>
    public override bool Clear()
    {
      if (QuestionItem != null)
      {
        this.QuestionItem.Answer = null;
      }

      SelectedItems.Clear();

      return true;
    }
  }
}
