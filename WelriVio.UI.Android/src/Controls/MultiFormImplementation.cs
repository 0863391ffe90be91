/*
 * Keeps one combined HasChanges flag for a collection of FormData items. It watches each item's
 * HasChanges through a PathObserver and recomputes the flag whenever one of them fires. On every
 * collection change it detaches observers for removed items and attaches observers to new ones. It
 * also drops data-change listener groups whose FormData type is gone, points the remaining
 * listeners at the current item of their type, and then refreshes each form's layout variant.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using WelriVio.UI.Forms;
using WelriVio.UI.Helpers;
using WelriVio.UI.Observables;
using WelriVio.Utility;

namespace WelriVio.UI.Controls
{
    /// <summary>
    /// Holds multiple forms and tracks whether any of them has changes.
    /// </summary>
    internal class MultiFormImplementation : EditableImplementation
    {
        #region Properties

        /// <summary>
        /// List of form data.
        /// </summary>
        public ObservableCollection<FormData> FormDatas { get; } = new ObservableCollection<FormData>();

        #endregion

        /// <summary>
        /// One observer per distinct FormData in FormDatas, each watching that item's HasChanges;
        /// its Source records which item it belongs to.
        /// </summary>
        private readonly List<PathObserver> _hasChangesObservers = new List<PathObserver>();

        /// <summary>
        /// Holds data change listeners per form data type.
        /// </summary>
        private readonly Dictionary<Type, Dictionary<string, PathObserver>> _dataChangeListeners =
            new Dictionary<Type, Dictionary<string, PathObserver>>();

        /// <summary>
        /// Ctor
        /// </summary>
        public MultiFormImplementation()
        {
            // Every add, remove, replace or reset is routed to OnFormDatasChanged, which compares
            // the current list against the observers instead of reading the event arguments.
            FormDatas.CollectionChanged += FormDatas_CollectionChanged;
        }

        private void FormDatas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnFormDatasChanged();
        }

        #region Event handler

        private void OnFormDatasChanged()
        {
            // Remove change listeners for removed form data:
            foreach (var removedChangeListener in _hasChangesObservers.Where(x => !FormDatas.Contains(x.Source))
                .ToArray())
            {
                removedChangeListener.ValueChanged -= HasChangesObserver_ValueChanged;
                _hasChangesObservers.Remove(removedChangeListener);
            }

            // Add change listeners for new form data:
            var changeListenerFormDatas = _hasChangesObservers.Select(x => x.Source).Cast<FormData>();
            // Except also drops duplicates, so an item listed twice gets one observer. ToArray is
            // needed because changeListenerFormDatas is evaluated lazily over
            // _hasChangesObservers, which this loop adds to.
            foreach (var newFormData in FormDatas.Except(changeListenerFormDatas).ToArray())
            {
                var propertyChangeListener = new PathObserver(nameof(FormData.HasChanges));
                propertyChangeListener.ValueChanged += HasChangesObserver_ValueChanged;
                propertyChangeListener.Source = newFormData;
                _hasChangesObservers.Add(propertyChangeListener);
            }

            // Remove data change listeners for removed form object types:
            var currentFormDataTypes = FormDatas.Select(x => x.GetType());
            // The keys are copied with ToArray because removing from a dictionary while
            // enumerating it throws.
            foreach (var removedDataChangeListenerType in _dataChangeListeners.Where(x => !currentFormDataTypes.Contains(x.Key)).Select(x => x.Key).ToArray())
            {
                _dataChangeListeners.Remove(removedDataChangeListenerType);
            }

            // Update form data based on new form data list:
            foreach (var currentFormData in FormDatas)
            {
                // When several items share a type, the listeners end up on the last one in list
                // order: with items A1 and A2 of type A, each listener's Source becomes A2.
                if (_dataChangeListeners.TryGetValue(currentFormData.GetType(), out var dataChangeListeners))
                {
                    foreach (var dataChangeListener in dataChangeListeners.Values)
                    {
                        dataChangeListener.Source = currentFormData;
                    }
                }
            }

            UpdateFormLayout();
        }

        private void HasChangesObserver_ValueChanged(object sender,
            ValueChangedEventArgs e)
        {
            // The flag is recomputed from all forms rather than taken from the event, so it stays
            // true while any other form still has changes.
            HasChanges = FormDatas.Any(x => x.HasChanges);
        }

        #endregion

        /// <summary>
        /// A null orientation is passed straight to the helper, and items whose Form is null are
        /// skipped.
        /// </summary>
        public void UpdateFormLayout(Orientation? desiredOrientation = null)
        {
            if (FormDatas.Any())
            {
                foreach (var currentFormData in FormDatas)
                {
                    if (currentFormData.Form != null)
                    {
                        currentFormData.Form.LayoutVariant = LayoutVariantHelper.GetFormLayoutVariant(desiredOrientation);
                    }
                }
            }
        }
    }
}
