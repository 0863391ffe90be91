/*
 * Shows one equipment object's structure as a chain of parent objects above a list of its child
 * objects, for a structure type picked in a spinner. OnCreate wires the views and reads the parent
 * and child limits. OnStart reads the ObjectNavParam from the Intent and calls LoadData, which
 * fetches the parents and the tree, rebuilds the spinner options and calls LoadView to link
 * ObjectHandler chains shown through the FragmentManager. Picking an object, a popup parent or a
 * spinner option replaces _navParam, writes it back to the Intent and reloads, so a later OnStart
 * shows that same object again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;
using Android.Views.Animations;
using Android.Widget;
using WelriVio.UI.Controls;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;
using WelriVio.UI.Helpers;
using WelriVio.UI;
using WelriVio.Framework.Parameters;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using Unity;
using Weltador.Mobile.MWorkOrder.Screens.ObjectInfo.ObjectStructureView;
using Weltador.Mobile.MWorkOrder.Data.Utility;
using System.Diagnostics;
using WelriVio.UI.Services;
using Weltador.Mobile.MWorkOrder.Data;
using WelriVio.Framework;
using Weltador.Mobile.MWorkOrder.Data.NavParams;
using Weltador.Mobile.MWorkOrder.Data.Enumerations;
using Weltador.Mobile.MWorkOrder.Data.Models;

namespace Weltador.Mobile.MWorkOrder.Screens.ObjectInfo
{
    [Activity]
    public class ObjectStructureList : UmaActivity
    {
        /// <summary>
        /// Child depth limit from the app parameters; it is passed to the tree fetch and to every
        /// child handler.
        /// </summary>
        int _maxDepth;
        /// <summary>
        /// Most parents shown in the chain; when there are more, LoadData trims the chain and
        /// enables the expand popup.
        /// </summary>
        int _parentsMaxDepth;
        IDataHandler _dataHandler;
        IAppParameters _appParameters;
        INavigationService _navigationService;
        /// <summary>
        /// Parents of the current object as fetched, cut down to the last _parentsMaxDepth entries
        /// when there are too many.
        /// </summary>
        IEnumerable<EquipmentObjectRow> _parents;
        /// <summary>
        /// Parents listed in the expand button's popup; set only when LoadData trimmed the chain.
        /// </summary>
        IEnumerable<EquipmentObjectRow> _parentsExpanded;
        ObjStructureItem _structureTree;
        ObjectNavParam _navParam;
        bool _needsParentExpand;
        ImageButton _expandBtn;
        Spinner _structureOptionsSpinner;
        /// <summary>
        /// Localised structure-type labels bound to the spinner; across reloads entries are only
        /// appended, so options found for earlier objects stay listed.
        /// </summary>
        List<string> adapterItems;
        /// <summary>
        /// Current structure type; it starts as CompleteStructure and is replaced by the nav
        /// param's type whenever that has one.
        /// </summary>
        StructureType _structureType;
        public StructureType StructureType
        {
            get { return _structureType; }
            private set { _structureType = value; }
        }
        #region Handle OperationFragments

        /// <summary>
        /// Runs when OnCreate calls Resolver.BuildUp(this), so the services are set before OnCreate
        /// reads the limits from _appParameters.
        /// </summary>
        [InjectionMethod]
        public void Initialize(IDataHandler dataHandler, INavigationService navigationService, IAppParameters appParameters)
        {
            _dataHandler = dataHandler;
            _appParameters = appParameters;
            _navigationService = navigationService;
        }
        #endregion

        protected override void OnCreate(global::Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.ObjectStructure;
            SetContentView(Resource.Layout.Object_Overview_Hierarchy);
            // Must come before the _appParameters reads at the end of this method, which would
            // otherwise find no service.
            Resolver.BuildUp(this);

            adapterItems = new List<string>();

            var lblChild = FindViewById<TextView>(Resource.Id.txtChild);
            lblChild.SetText(Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Child_Objects, TextView.BufferType.Normal);
            lblChild.Focusable = false;
            lblChild.Clickable = false;
          
            // Hidden until LoadData finds more parents than _parentsMaxDepth.
            _expandBtn = FindViewById<ImageButton>(Resource.Id.expandParentLeftArrowButton);
            _expandBtn.Click += ExpandBtn_Click;
            _expandBtn.Visibility = Android.Views.ViewStates.Gone;
            var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable();
            gradientDrawable.SetCornerRadius(8);
            gradientDrawable.SetColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.orange_main)));
            _expandBtn.Background = gradientDrawable;
            _structureType = StructureType.CompleteStructure;
            _structureOptionsSpinner = FindViewById<Spinner>(Resource.Id.structureOptionsSpinner);
            var shape = new Android.Graphics.Drawables.GradientDrawable();
            shape.SetCornerRadius(8);
            shape.SetStroke(3, new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.MWO_mainpage_card_Layout_background)));
            _structureOptionsSpinner.Background = shape;
            _structureOptionsSpinner.ItemSelected += StructureOptionsSpinner_ItemSelected;

            // Read once per activity; every later reload reuses these limits.
            _maxDepth = _appParameters.GetObjectStructureChildLimit();
            _parentsMaxDepth = _appParameters.GetObjectStructureParentLimit();

        }

        /// <summary>
        /// Restyles the selected row as "Structure: label" with a drop-down arrow, then switches
        /// the structure type and reloads when it changed.
        /// </summary>
        private void StructureOptionsSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            if (_structureOptionsSpinner.SelectedView != null)
            {
                // Read before the text is rewritten below, so it is the plain option text that
                // GetStructureType maps back to a StructureType.
                var label = ((TextView)_structureOptionsSpinner.SelectedView).Text;
                var text = string.Format("{0}: {1}", Weltador.Mobile.MWorkOrder.Localisation.Properties.Resources.Structure, label);
                ((TextView)_structureOptionsSpinner.SelectedView).SetText(text, TextView.BufferType.Normal);
                ((TextView)_structureOptionsSpinner.SelectedView).SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(this, Resource.Color.MWO_mainpage_card_Layout_background)));
                ((TextView)_structureOptionsSpinner.SelectedView).Gravity = Android.Views.GravityFlags.Center;
                ((TextView)_structureOptionsSpinner.SelectedView).SetCompoundDrawablesWithIntrinsicBounds(0, 0, Resource.Drawable.baseline_arrow_drop_down_black_18dp, 0);

                var newStructureType = label.GetStructureType();
                // Only a real change reloads; with a single option, which is CompleteStructure
                // alone, nothing reloads.
                if (newStructureType != StructureType && _structureOptionsSpinner.Adapter.Count > 1)
                {
                    StructureType = newStructureType;
                    // Keeps the same object with the new type; writing it to the Intent lets
                    // OnStart, which re-reads the Intent, restore this choice.
                    _navParam = ObjectNavParam.FromObject(_navParam.MchContract, _navParam.MchCode, StructureType);
                    NavigationHelper.SetNavigationParameter(Intent, _navParam);
                    LoadData();
                }
            }
        }
        /// <summary>
        /// Fades the button in from 20% opacity over 50 ms, then lists the MchCode of each entry of
        /// _parentsExpanded in a popup.
        /// </summary>
        private void ExpandBtn_Click(object sender, EventArgs e)
        {
            var anim = new AlphaAnimation(0.2f, 1);
            anim.Duration = 50;
            _expandBtn.Alpha = 1;
            _expandBtn.StartAnimation(anim);
            // Building the popup in AnimationEnd makes it open only after the fade finishes.
            anim.AnimationEnd += (a1, a2) =>
            {
                PopupMenu pop = new PopupMenu(this, _expandBtn);
                foreach (var item in _parentsExpanded)
                {
                    pop.Menu.Add(item.MchCode);
                }
                pop.MenuItemClick += Popup_MenuItemClick;
                pop.Show();
            };
        }

        /// <summary>
        /// Makes a parent chosen in the popup the current object, keeping the current structure
        /// type, and reloads.
        /// </summary>
        private void Popup_MenuItemClick(object sender, PopupMenu.MenuItemClickEventArgs e)
        {
            string text = e.Item.TitleFormatted.ToString();
            if (text != null)
            {
                // The menu shows only MchCode, so when two parents share a code the first match
                // supplies the Contract.
                var obj = _parentsExpanded.Where(x => x.MchCode == text).FirstOrDefault();
                _navParam = ObjectNavParam.FromObject(obj.Contract, obj.MchCode, StructureType);
                NavigationHelper.SetNavigationParameter(Intent, _navParam);
                _expandBtn.Visibility = Android.Views.ViewStates.Gone;
                LoadData();
            }
        }


        /// <summary>
        /// Runs on every start, including a return from ObjectInfoTabs, and reloads from the
        /// Intent, so the last object and type stored by the click handlers are shown.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            _navParam = NavigationHelper.GetNavigationParameter<ObjectNavParam>(Intent);
            LoadData();
        }

        /// <summary>
        /// Callers do not wait for this async void method; the view is rebuilt only after both
        /// fetches complete.
        /// </summary>
        async void LoadData()
        {
            // Without a nav param nothing is fetched and the screen stays as it is.
            if (_navParam == null)
            {
                return;
            }
            // Hidden first so the previous object's button does not stay visible; it is shown
            // again below only when this object's chain is too long.
            _expandBtn.Visibility = Android.Views.ViewStates.Gone;
            if (_navParam.StructureType.HasValue)
            {
                _structureType = _navParam.StructureType.HasValue ? _navParam.StructureType.Value : StructureType.CompleteStructure;
            }
            // Parents are fetched before the filter values because AddCurrentFilterValues builds
            // the spinner options from their code fields.
            _parents = (await _dataHandler.GetStructureTypeObjectParentsAsync(_navParam.MchContract, _navParam.MchCode, _structureType)).Parents;
            AddCurrentFilterValues();
            _structureTree = await _dataHandler.GetObjectStructureTree(_navParam.MchContract, _navParam.MchCode, _structureType, _maxDepth);
            _needsParentExpand = _parents.Count() > _parentsMaxDepth;
            if (_needsParentExpand)
            {
                // Example: 5 parents with a limit of 3 gives _parentsExpanded the first 4 (5 - 1),
                // and _parents keeps the last 3 after skipping 5 - 3 = 2. With 3 or fewer parents
                // nothing is trimmed.
                _parentsExpanded = _parents.Take((_parents.Count() - 1));
                _parents = _parents.Skip((_parents.Count() - _parentsMaxDepth));
                _expandBtn.Visibility = Android.Views.ViewStates.Visible;
            }
            LoadView();

        }
        /// <summary>
        /// Parents are built before children, both from the data LoadData just stored.
        /// </summary>
        void LoadView()
        {
            ConstructParentObjects();
            ConstructChildObjects();
        }
        /// <summary>
        /// Opens ObjectInfoTabs for the clicked row; that nav param carries no structure type.
        /// </summary>
        private void ObjectViewStart_OnDetail_Click(EquipmentObjectRow ObjectRow)
        {
            _navigationService.NavigateTo<ObjectInfoTabs, ObjectNavParam>(ObjectNavParam.FromObject(ObjectRow.Contract, ObjectRow.MchCode));
        }
        /// <summary>
        /// Makes the clicked row the root of this screen, keeping the current structure type, and
        /// stores it in the Intent for OnStart.
        /// </summary>
        private void ObjectViewNew_OnObject_Click(EquipmentObjectRow ObjectRow)
        {
            _navParam = ObjectNavParam.FromObject(ObjectRow.Contract, ObjectRow.MchCode, StructureType);
            NavigationHelper.SetNavigationParameter(Intent, _navParam);
            LoadData();
        }

        #region Parents
        /// <summary>
        /// Creates one ParentObjectHandler per parent in sequence order and links them into a
        /// doubly linked list through Previous and Next; with no parents a placeholder view fills
        /// the parent frame instead.
        /// </summary>
        public void ConstructParentObjects()
        {
            var enumParent = _parents.GetEnumerator();
            if (_parents.Count() > 0)
            {
                ObjectHandler previous = null;
                ObjectHandler next = null;
                ObjectHandler First = null;
                while (enumParent.MoveNext())
                {
                    // Every parent handler gets the child count of the current tree, or 0 when no
                    // tree was loaded.
                    int childrenSize = _structureTree != null ? _structureTree.Children.Count() : 0;
                    next = new ParentObjectHandler(enumParent.Current, childrenSize);
                    if (First == null)
                    {
                        First = next;
                    }
                    next.OnDetail_Click += ObjectViewStart_OnDetail_Click;
                    next.OnObject_Click += ObjectViewNew_OnObject_Click;
                    next.ActivityFragmentManger = FragmentManager;
                    if (previous != null)
                    {
                        next.Previous = previous;
                        previous.Next = next;
                    }
                    previous = next;
                }
                // Only the head's AddObject is called here; the other handlers are reachable from
                // it through Next.
                First.AddObject();
            }
            else
            {
                var objectView = new ObjectView(null, ObjectViewType.DummyChild, 0);
                FragmentManager.BeginTransaction().Replace(Resource.Id.ParentHolderframe, objectView, objectView.GetType().Name).Commit();
            }
        }
        #endregion

        #region Children
        /// <summary>
        /// Children are sorted by MchCode; a ChildObjectHandler with no object heads the chain and
        /// is set as the Parent of every real child.
        /// </summary>
        public void ConstructChildObjects()
        {
            var sortedChildren = _structureTree.Children.OrderBy(x => x.Object.MchCode);
            var enumChild = sortedChildren.GetEnumerator();
            if (sortedChildren.Count() > 0)
            {
                ObjectHandler previous = null;
                ObjectHandler next = null;
                var First = new ChildObjectHandler(null)
                {
                    OnDetail_Click = ObjectViewStart_OnDetail_Click,
                    OnObject_Click = ObjectViewNew_OnObject_Click,
                    ActivityFragmentManger = FragmentManager,
                    MaxDepth = _maxDepth
                };
                // previous starts at the head, so the first real child gets the head as its
                // Previous and becomes the head's Next.
                previous = First;
                while (enumChild.MoveNext())
                {
                    next = new ChildObjectHandler(enumChild.Current)
                    {
                        ActivityFragmentManger = FragmentManager,
                        OnDetail_Click = ObjectViewStart_OnDetail_Click,
                        OnObject_Click = ObjectViewNew_OnObject_Click,
                        MaxDepth = _maxDepth,
                        Parent = First
                    };
                    if (previous != null)
                    {
                        next.Previous = previous;
                        previous.Next = next;
                    }
                    if(First.Next == null) {
                       First.Next = next;
                    }
                    previous = next;
                }
                // As with the parents, only the head's AddObject is called; the real children hang
                // off it through Next.
                First.AddObject();
            }
            else
            {
                // With no children, a placeholder replaces the children shown before, which the
                // child handlers put in child_fragment.
                var objectView = new ObjectView(null, ObjectViewType.DummyChild, 0);
                FragmentManager.BeginTransaction().Replace(Resource.Id.child_fragment, objectView, objectView.GetType().Name).Commit();
            }
        }
        #endregion


        /// <summary>
        /// Builds spinner options from the current parents: CompleteStructure always, and each
        /// other type only when at least one parent has the matching code field set.
        /// </summary>
        private void AddCurrentFilterValues()
        {
            var tempAdapterItems = new List<string>();

            tempAdapterItems.Add(StructureType.CompleteStructure.ToLocalisedString());
            if (_parents.Any(x => !string.IsNullOrEmpty(x.ToMchCode)))
            {
                tempAdapterItems.Add(StructureType.TerminalStructure.ToLocalisedString());
            }
            if (_parents.Any(x => !string.IsNullOrEmpty(x.FromMchCode)))
            {
                tempAdapterItems.Add(StructureType.PartOfStructure.ToLocalisedString());
            }
            if (_parents.Any(x => !string.IsNullOrEmpty(x.PipeMchCode)))
            {
                tempAdapterItems.Add(StructureType.ConnectionStructure.ToLocalisedString());
            }
            if (_parents.Any(x => !string.IsNullOrEmpty(x.LocationMchCode)))
            {
                tempAdapterItems.Add(StructureType.LocationStructure.ToLocalisedString());
            }
            if (_parents.Any(x => !string.IsNullOrEmpty(x.CircuitMchCode)))
            {
                tempAdapterItems.Add(StructureType.CircuitStructure.ToLocalisedString());
            }
            if (_parents.Any(x => !string.IsNullOrEmpty(x.SupMchCode)))
            {
                tempAdapterItems.Add(StructureType.NetworkStructure.ToLocalisedString());
            }

            // Example: adapterItems holds [Complete, Terminal] and new parents yield [Complete,
            // Location]; Complete is dropped here, Location is appended, and the spinner is
            // rebound to [Complete, Terminal, Location].
            tempAdapterItems.RemoveAll(x => adapterItems.Contains(x));
            // The empty check covers the first load; when nothing new is found on a later load,
            // the existing adapter is left in place.
            if (tempAdapterItems.Count > 0 || adapterItems.Count == 0)
            {
                adapterItems.AddRange(tempAdapterItems);
                var adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerDropDownItem, adapterItems);
                _structureOptionsSpinner.Adapter = adapter;
            }
        }




    }
}
