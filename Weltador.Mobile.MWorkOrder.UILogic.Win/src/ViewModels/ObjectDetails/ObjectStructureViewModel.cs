/*
 * Backs a page that shows where an equipment object sits in a structure hierarchy: its chain of
 * parents and its children for one chosen structure type. On navigation it reads the object's
 * contract and code from the navigation parameter, narrows the structure types to those the object
 * supports, and selects the requested or stored type. Setting that type loads parents and children
 * through the data handler. Selecting a parent or child reloads the lists around that object, and
 * the _updatingList flag keeps the selection made during a reload from starting another one. A
 * button in a list row navigates to that object's own detail page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Weltador.Mobile.MWorkOrder.Core.Interfaces;
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Weltador.Mobile.MWorkOrder.Data.Models;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.UILogic.Win.Interfaces;
using WelriVio.Framework.UI.Observables;
using WelriVio.Utility;
using WelriVio.UI;
using WelriVio.UI.Navigation;
using WelriVio.UI.Observables;
using WelriVio.UI.Summaries;
using Prism.Events;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace Weltador.Mobile.MWorkOrder.UILogic.Win.ViewModels.ObjectDetails
{
   public class ObjectStructureViewModel : EditingViewModel, IObjectStructureViewModel
   {
      #region Properties
      private SummaryDef _detail;
      private SummaryDef _childDetail;
      private ViewableCollection<ObjectSummary> _parentObjects = new ViewableCollection<ObjectSummary>();
      /// <summary>
      /// The constructor subscribes to this instance's CollectionChanged, and UpdateList clears and
      /// refills it in place, so the subscription keeps working across reloads.
      /// </summary>
      private ViewableCollection<ObjectSummary> _childObjects = new ViewableCollection<ObjectSummary>();
      private ObjectSummary _selectedParentObject;
      private ObjectSummary _selectedChildObject;
      private bool _noChildObjectsFound;
      private bool _isDesignerAllowed;
      /// <summary>
      /// Holds the parent selected at the end of SetupStructureTypeFilter;
      /// LoadSelectedObjectIntoPage ignores taps on this exact instance.
      /// </summary>
      private ObjectSummary _initialParentObject;

      private ObservableCollection<SelectableItem<StructureType>> _structureTypes;
      private SelectableItem<StructureType> _selectedStructureType;

      private readonly IDataHandler _dataHandler;
      private readonly IEventAggregator _eventAggregator;
      private readonly IDetailController _detailController;
      private readonly IAppNavigationService _navigationService;
      /// <summary>
      /// Null until OnNavigatedTo, and both reload paths do nothing while it is null.
      /// </summary>
      private ObjectNavParam _view;
      /// <summary>
      /// True from just before the data handler call until after the final parent selection, so
      /// selection changes raised in that span do not start another load.
      /// </summary>
      private bool _updatingList;

      public ICommand OpenDetailDesignerCommand { get; private set; }
      public ICommand ObjectTreeItemChangedCommand { get; private set; }
      public Command LoadObjectCommand { get; private set; }

      public SummaryDef Detail
      {
         get => _detail;
         private set
         {
            if (_detail != value)
            {
               _detail = value;
               OnPropertyChanged(() => Detail);
            }
         }
      }

      public SummaryDef ChildDetail
      {
         get => _childDetail;
         private set
         {
            if (_childDetail != value)
            {
               _childDetail = value;
               OnPropertyChanged(() => ChildDetail);
            }
         }
      }

      public ViewableCollection<ObjectSummary> ParentObjects
      {
         get => _parentObjects;
         set
         {
            if (_parentObjects != value)
            {
               _parentObjects = value;
               OnPropertyChanged(() => ParentObjects);
            }
         }
      }

      public ViewableCollection<ObjectSummary> ChildObjects
      {
         get => _childObjects;
         set
         {
            if (_childObjects != value)
            {
               _childObjects = value;
               OnPropertyChanged(() => ChildObjects);
            }
         }
      }

      public ObjectSummary SelectedParentObject
      {
         get => _selectedParentObject;
         set
         {
            if (_selectedParentObject != value)
            {
               _selectedParentObject = value;
               OnPropertyChanged(() => SelectedParentObject);
               // Selecting a parent reloads the lists around that parent unless a load is already
               // running.
               OnObjectSelectionChanged(_selectedParentObject);
            }
         }
      }

      public ObjectSummary SelectedChildObject
      {
         get => _selectedChildObject;
         set
         {
            if (_selectedChildObject != value)
            {
               _selectedChildObject = value;
               OnPropertyChanged(() => SelectedChildObject);
               OnObjectSelectionChanged(_selectedChildObject);
            }
         }
      }

      public bool NoChildObjectsFound
      {
         get => _noChildObjectsFound;
         set
         {
            if (_noChildObjectsFound != value)
            {
               _noChildObjectsFound = value;
               OnPropertyChanged(() => NoChildObjectsFound);
            }
         }
      }

      public bool IsDesignerAllowed
      {
         get => _isDesignerAllowed;
         set
         {
            if (_isDesignerAllowed != value)
            {
               _isDesignerAllowed = value;
               OnPropertyChanged(() => IsDesignerAllowed);
            }
         }
      }

      public ObjectSummary InitialParentObject
      {
         get => _initialParentObject;
         set
         {
            if (_initialParentObject != value)
            {
               _initialParentObject = value;
               OnPropertyChanged(() => InitialParentObject);
            }
         }
      }

      public ObservableCollection<SelectableItem<StructureType>> StructureTypes
      {
         get => _structureTypes;
         set
         {
            if (_structureTypes != value)
            {
               _structureTypes = value;
               OnPropertyChanged(() => StructureTypes);
            }
         }
      }

      public SelectableItem<StructureType> SelectedStructureType
      {
         get => _selectedStructureType;
         set
         {
            if (_selectedStructureType != value)
            {
               _selectedStructureType = value;
               OnPropertyChanged(() => SelectedStructureType);
               // A new type reloads the lists for the page's own object (_view), not for the
               // currently selected parent or child.
               OnStructureTypeSelectionChanged();
            }
         }
      }
      #endregion

      public ObjectStructureViewModel(IDataHandler dataHandler, IEventAggregator eventAggregator,
         IDetailController detailController, IAppPermissions permissions, IAppNavigationService navigationService)
         : base(eventAggregator)
      {
         EditingGroup = "WorkTask";
         _dataHandler = dataHandler;
         _eventAggregator = eventAggregator;
         _detailController = detailController;
         _navigationService = navigationService;
         // Read once at construction; it does not follow later permission changes.
         IsDesignerAllowed = permissions.CanUseDesigner();
         // Removed again in OnNavigatedFrom.
         ChildObjects.CollectionChanged += ChildObjects_CollectionChanged;

         OpenDetailDesignerCommand = WelriVio.UI.Command.FromMethod(OpenDetailDesigner);
         LoadObjectCommand = Command.FromMethod<object>(LoadSelectedObjectIntoPage);

         // Detail uses the default layout (null key), while ChildDetail uses the "Structure" key
         // that OpenDetailDesigner also passes.
         Detail = _detailController.GetDetail(typeof(ObjectSummary), null);
         ChildDetail = _detailController.GetDetail(typeof(ObjectSummary), "Structure");

         // Starts with every enum value; SetupObjectStructureType later swaps in a filtered list
         // when contract and code are known.
         InitialiseStructureTypeFilterList();
      }

      private void InitialiseStructureTypeFilterList()
      {
         var list = new List<SelectableItem<StructureType>>();
         foreach (StructureType structureType in Enum.GetValues(typeof(StructureType)))
         {
            list.Add(new SelectableItem<StructureType>(structureType.ToLocalisedString(), structureType));
         }

         StructureTypes = new ObservableCollection<SelectableItem<StructureType>>(list);
      }

      private async void OnStructureTypeSelectionChanged()
      {
         // Skips the reload before navigation, during a running load, and when the selection is
         // cleared to null.
         if (_view != null && !_updatingList && SelectedStructureType != null)
            await UpdateList(_view.MchContract, _view.MchCode, SelectedStructureType.Value);
      }

      private void ChildObjects_CollectionChanged(object sender,
         System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
      {
         // Recomputed from the current count on each change notification, so clearing sets it true
         // and adding a child sets it false.
         NoChildObjectsFound = ((ViewableCollection<ObjectSummary>)sender).Count == 0;
      }

      private void OpenDetailDesigner()
      {
         // Hands the designer the children currently loaded, under the same "Structure" key that
         // ChildDetail was loaded with.
         _detailController.OpenDetailDesigner(typeof(ObjectSummary), "Structure", ChildObjects);
      }

      private async void OnObjectSelectionChanged(ObjectSummary selectedObject)
      {
         // Reloads around the chosen object's own contract and code while keeping the current
         // structure type; entries without an Object are ignored.
         if (!_updatingList && selectedObject != null && selectedObject.Object != null &&
             SelectedStructureType != null)
            await UpdateList(selectedObject.Object.Contract, selectedObject.Object.MchCode,
               SelectedStructureType.Value);
      }

      public override async void OnNavigatedTo(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedTo(e, state);
         // The parsed parameter supplies the contract, code and optional structure type used by
         // every later load.
         _view = NavigationParameter<ObjectNavParam>.FromNavigationParameter(e.Parameter);

         // The list itself is loaded as a side effect of the structure type chosen inside this
         // call.
         await SetupStructureTypeFilter(_view);

      }

      public override void OnNavigatedFrom(NavigationEventArgs e, IDictionary<string, object> state)
      {
         base.OnNavigatedFrom(e, state);
         ChildObjects.CollectionChanged -= ChildObjects_CollectionChanged;
         // Cleared so that a later visit does not compare taps against a parent from this one.
         InitialParentObject = null;
      }

      private async Task SetupStructureTypeFilter(ObjectNavParam view)
      {
         // Filters the type list first, so the selection below is made from types this object
         // supports.
         await SetupObjectStructureType(view.MchContract, view.MchCode);

         // An explicit type on the parameter, as passed by LoadSelectedObjectIntoPage, wins over
         // the stored type from the data handler.
         var structureType = view.StructureType == null
            ? await _dataHandler.GetStructureType(view.MchContract, view.MchCode)
            : view.StructureType.Value;

         // If the stored type is not among the offered types, the first entry is used; after
         // filtering, that is always Equipment.
         SelectedStructureType = StructureTypes.FirstOrDefault(x => x.Value == structureType) ?? StructureTypes.FirstOrDefault();

         InitialParentObject = SelectedParentObject;
      }

      private async Task UpdateList(string mchContract, string mchCode, StructureType structureType)
      {
         // Guards direct calls made before navigation has supplied _view.
         if (_view == null) return;

         _updatingList = true;

         // A null result leaves both lists empty after the clears below.
         var objectItem = await _dataHandler.GetStructureTypeObjectParentsAsync(mchContract, mchCode, structureType);

         // Cleared only after the data arrives, so the old entries remain visible while the call
         // is pending.
         ParentObjects.Clear();
         ChildObjects.Clear();

         if (objectItem != null)
         {
            using (ParentObjects.DeferRefresh())
            {
               if (objectItem.Parents != null)
                  foreach (var parent in objectItem.Parents)
                  {
                     var parentItem = new ObjectSummary(parent);
                     // Disabled only for the entry whose code and contract both match the page's
                     // object; for a page on contract A code X, A/X is false while A/Y and B/X are
                     // true.
                     parentItem.CanNavigateTo =
                        parent.MchCode != _view.MchCode ||
                        parent.Contract != _view.MchContract;
                     ParentObjects.Add(parentItem);
                  }
            }

            using (ChildObjects.DeferRefresh())
            {
               if (objectItem.Children != null)
                  foreach (var child in objectItem.Children.OrderBy(x => x.MchCode))
                     ChildObjects.Add(new ObjectSummary(child));
            }
         }

         //Force parent object to highlight
         SelectedParentObject = ParentObjects.LastOrDefault();

         // Reset only after the parent selection above, so that setter's OnObjectSelectionChanged
         // sees the flag and does not reload.
         _updatingList = false;
      }

      /// <summary>
      /// Acts only on routed click arguments whose source is a Button, whose DataContext is the
      /// row's ObjectSummary.
      /// </summary>
      private void LoadSelectedObjectIntoPage(object e)
      {
         if (e != null && e is RoutedEventArgs)
            if (((RoutedEventArgs)e).OriginalSource is Button)
            {
               var child = ((Button)((RoutedEventArgs)e).OriginalSource).DataContext as ObjectSummary;

               // Reference comparison, so only the very instance recorded in
               // SetupStructureTypeFilter is ignored.
               if (child == InitialParentObject)
                  return;

               if (child != null)
               {
                  // Passes the current structure type so the next page opens with it; a null type
                  // makes that page look up the stored one.
                  var data =
                     ObjectNavParam.FromObject(child.Object.Contract, child.Object.MchCode, SelectedStructureType?.Value);
                  _navigationService.NavigateToObjectDetail(data);
               }
            }
      }

      private async Task SetupObjectStructureType(string mchContract, string mchCode)
      {
         // With an empty contract or code, StructureTypes keeps its previous list, initially every
         // enum value.
         if (!string.IsNullOrEmpty(mchContract) && !string.IsNullOrEmpty(mchCode))
         {
            var objectItem = await _dataHandler.GetObjectDetailsAsync(mchContract, mchCode);

            var list = UpdateStructureTypeFilterList(objectItem);

            StructureTypes = new ObservableCollection<SelectableItem<StructureType>>(list);
         }
      }

      private List<SelectableItem<StructureType>> UpdateStructureTypeFilterList(Obj objectItem)
      {
         // True when none of the seven link codes is set, including when objectItem or its
         // EquipmentObject is null; in that case every further type is offered.
         bool isForkliftOrCrane = (string.IsNullOrEmpty(objectItem?.EquipmentObject?.SupMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.LocationMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.ToMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.FromMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.ProcessMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.PipeMchCode) &&
                                     string.IsNullOrEmpty(objectItem?.EquipmentObject?.CircuitMchCode));

         // A non-empty SerialNo limits the list to Equipment alone, whatever link codes are set.
         var isTool = !string.IsNullOrEmpty(objectItem?.EquipmentObject?.SerialNo);

         var list = new List<SelectableItem<StructureType>>();

         // Always added first, which makes it the fallback chosen in SetupStructureTypeFilter.
         list.Add(new SelectableItem<StructureType>(StructureType.Equipment.ToLocalisedString(), StructureType.Equipment));

         // Each further type is offered only when the object carries the matching link code;
         // Process is tied to ProcessMchCode.
         if (!isTool)
         {
            // Example: no SerialNo and only LocationMchCode set gives Equipment and Location; no
            // SerialNo and no codes gives all seven types.
            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.LocationMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.Location.ToLocalisedString(), StructureType.Location));

            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.ToMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.To.ToLocalisedString(), StructureType.To));

            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.FromMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.From.ToLocalisedString(), StructureType.From));

            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.ProcessMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.Process.ToLocalisedString(), StructureType.Process));

            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.PipeMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.Pipe_System.ToLocalisedString(), StructureType.Pipe_System));

            if (isForkliftOrCrane || !string.IsNullOrEmpty(objectItem?.EquipmentObject?.CircuitMchCode))
               list.Add(new SelectableItem<StructureType>(StructureType.Electrical.ToLocalisedString(), StructureType.Electrical));
         }
         // The caller wraps this list in a new ObservableCollection, replacing StructureTypes as a
         // whole.
         return list;
      }
   }
}
