/*
 * Shows which state of a named state indicator currently applies, collapsing the element when none
 * does. The indicator definition is looked up by projection and name during initialization. On
 * each data change, every state's emphasis expression is evaluated against the page's default view
 * data, and the first state with a non-empty emphasis becomes the selected state. Changes on the
 * indicator data drive the collapse.
 */
using WelriVio.AppData.Expressions;
using WelriVio.Metadata;
using WelriVio.Metadata.Cpi;
using WelriVio.UI.Controls;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelriVio.Utility;

namespace WelriVio.Framework.UI.Elements
{
    public class StateIndicatorElement : ElementBase
    {
        protected override BindingType BindingPropertyType => BindingType.Reference;
        private readonly IExpressionRunner _expressionRunner;
        private readonly IMetadata _metadata;
        private StateIndicatorData _stateIndicator;

        private CpiStateIndicator _cpiStateIndicator;
        
        public StateIndicatorData StateIndicator
        {
            get => _stateIndicator;
            protected set
            {
                // Unhooks the previous indicator before replacing it and hooks the new one, so
                // collapse follows only the current indicator object.
                if (_stateIndicator != null)
                {
                    _stateIndicator.PropertyChanged -= StateIndicator_PropertyChanged;
                }
                SetProperty(ref _stateIndicator, value);
                if (_stateIndicator != null)
                {
                    _stateIndicator.PropertyChanged += StateIndicator_PropertyChanged;
                }
            }
        }

        public StateIndicatorElement(IMetadata metadata, IExpressionRunner expressionRunner)
        {
            _metadata = metadata;
            _expressionRunner = expressionRunner;

            HasHeader = false;
            StateIndicator = new StateIndicatorData();
        }

        protected override bool OnLoad()
        {
            // Load succeeds only when the content names a state indicator; a blank name fails it.
            return !string.IsNullOrWhiteSpace(Content?.StateIndicator);
        }

        protected override bool OnInitialize()
        {
            //Find StateIndicator
            _cpiStateIndicator = _metadata.FindStateIndicator(ProjectionName, Content.StateIndicator);
            Label = _cpiStateIndicator?.Name;

            // Initialization fails when no indicator with that name exists in the projection.
            return _cpiStateIndicator != null;
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();

            // Stops at the first state whose emphasis is non-empty; if none match, the selection
            // ends up null, and an empty state list leaves the previous selection untouched.
            foreach (var state in _cpiStateIndicator.States)
            {
                // The offline emphasis is preferred when present; evaluation always uses the
                // default view data, not this element's own view data.
                var emphasis = _expressionRunner.GetEmphasis(state.OfflineEmphasis ?? state.Emphasis, PageData.DefaultViewData);
                if (!string.IsNullOrEmpty(emphasis))
                {
                    StateIndicator.SelectedState = new State
                    {
                        Completed = state.Completed,
                        Name = state.Name,
                        EmphasisColor = UmaColor.FromEmphasis(emphasis)
                    };
                    return;
                }

                StateIndicator.SelectedState = null;
            }
        }

        /// <summary>
        /// Runs on any property change of the indicator data, so clearing SelectedState collapses
        /// the element and setting it expands it again.
        /// </summary>
        private void StateIndicator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Collapse whenever we don't have a value to display
            SetIsCollapsed(StateIndicator.SelectedState == null);
        }
    }
}
