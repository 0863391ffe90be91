namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls
{
    using System.Threading.Tasks;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
    using Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.QuestionnaireControls;
    using WelriVio.UI.Observables;
    using Windows.UI.Xaml;

    /// <summary>
    /// The question user control view model.
    /// </summary>
    public abstract class QuestionUserControlViewModel : ViewModelBase, IQuestionBase
    {
        #region Fields

        private QuestionItemViewModel _questionItem;
        private Visibility _controlVisible;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the question item.
        /// </summary>
        public QuestionItemViewModel QuestionItem
        {
            get { return this._questionItem; }
            set { this.SetProperty(ref this._questionItem, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether control is visible
        /// </summary>
        public Visibility ControlVisible
        {
            get { return this._controlVisible; }
            set { this.SetProperty(ref this._controlVisible, value); }
        }

        #endregion

        /// <summary>
        /// Reloads the control from QuestionItem.Answer; the shown implementations always return
        /// true.
        /// </summary>
        public abstract bool Load();

        /// <summary>
        /// Writes the control state into QuestionItem and returns whether the question may be left;
        /// when prompt is false no dialog is shown on failure.
        /// </summary>
        public abstract Task<bool> TryAcceptAnswer(bool skipped, bool prompt = true);

        /// <summary>
        /// Resets the control's input so the question reads as unanswered.
        /// </summary>
        public abstract bool Clear();
    }
}
