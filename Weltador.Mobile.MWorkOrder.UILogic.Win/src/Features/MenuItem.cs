/*
 * Holds a menu entry's label, feature type and symbol. Only IsSelected notifies bindings of
 * changes.
 */
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using WelriVio.UI.Observables;
using Windows.UI.Xaml.Controls;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.Features
{
    public class MenuItem : ObservableBase
    {
        public string Label { get; set; }

        public AppFeatureType AppFeature { get; set; }

        public Symbol Symbol { get; set; }

        bool _isSelected;
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                // There is no equality check here, so every set raises PropertyChanged, even when
                // the value is the same.
                _isSelected = value;
                base.OnPropertyChanged("IsSelected");
            }
        }
    }
}
