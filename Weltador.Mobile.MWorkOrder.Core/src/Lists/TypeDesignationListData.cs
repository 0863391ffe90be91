/*
 * Builds the technical-specification list for one object. GetData turns the object's alphanumeric
 * and numeric specs into summaries, and LoadData then copies them into the base list's Items. A
 * filter group set up in the constructor lets the user show all entries or only one of the two
 * kinds, telling them apart by runtime summary type. GetSummaryDefForItem picks between two
 * summary definitions using the same type test. A CollectionChanged handler keeps
 * NoDesignationsFound in step with the count of TypeDesignations.
 */
using Weltador.Mobile.MWorkOrder.Core.Summaries;
using Weltador.Mobile.MWorkOrder.Data.Interfaces;
using WelriVio.Framework.UI;
using WelriVio.Framework.UI.Lists;
using WelriVio.UI.Summaries;
using WelriVio.Utility;
using Prism.Events;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using System.Linq;
using System.Threading.Tasks;
using WelriVio.UI.Filters;
using System;
using Weltador.Mobile.MWorkOrder.Localisation.Properties;

namespace Weltador.Mobile.MWorkOrder.Core.Lists
{
	public sealed class TypeDesignationListData : ListData<ObjectTypeDesignationSummary>
	{
		#region Declarations
		private readonly IDataHandler _dataHandler;
		/// <summary>
		/// GetData fills this with its own summary instances, built from the same rows as
		/// TypeDesignations, so the two collections share no items; it is replaced, not cleared, on
		/// each load.
		/// </summary>
		private ViewableCollection<ObjectTypeDesignationSummary> _initialObjectTypeDesignations;
		#endregion

		#region Properties
		private ViewableCollection<ObjectTypeDesignationSummary> _typeDesignations = new ViewableCollection<ObjectTypeDesignationSummary>();
		public ViewableCollection<ObjectTypeDesignationSummary> TypeDesignations
		{
			get { return _typeDesignations; }
			set { SetProperty(ref _typeDesignations, value); }
		}

		private string _typeDescription;
		public string TypeDescription
		{
			get { return _typeDescription; }
			set
			{
				if(_typeDescription != value)
				{
					_typeDescription = value;

					OnPropertyChanged(() => TypeDescription);
				}
			}
		}

		private bool _noDesignationsFound;
		public bool NoDesignationsFound
		{
			get { return _noDesignationsFound; }
			set
			{
				if(_noDesignationsFound != value)
				{
					_noDesignationsFound = value;

					OnPropertyChanged(() => NoDesignationsFound);
				}
			}
		}

		/// <summary>
		/// Lists the kinds a filter can select: All lets every item through in FilterTechDataType,
		/// and each of the other two matches one summary type.
		/// </summary>
		[DataContract]
		public enum TechDataType
		{
			[EnumMember]
			All = 0,
			[EnumMember]
			Alphanumeric = 1,
			[EnumMember]
			Numeric = 2
		}
		#endregion

		#region Summary defs
		private readonly SummaryDef _numericSummaryDef;
		private readonly SummaryDef _alphaSummaryDef;
		#endregion

		#region Constructor
		public TypeDesignationListData(IDataHandler dataHandler, IUiController uiController, IEventAggregator eventAggregator) : base(uiController, eventAggregator)
		{
			_dataHandler = dataHandler;

			// Both definitions are looked up once here, and GetSummaryDefForItem only chooses
			// between them.
			_numericSummaryDef = uiController.GetSummaryDef(typeof(TechnicalSpecNumericSummary));
			_alphaSummaryDef = uiController.GetSummaryDef(typeof(TechnicalSpecAlphanumSummary));

			TypeDesignations.CollectionChanged += TypeDesignations_CollectionChanged;

			// create filters
			var allTypeDesignations = new FilterGroup<ObjectTypeDesignationSummary>(" ");
			// All is added with no predicate, while the other two entries use the static filter
			// methods below; the group is then registered with the base FilterManager.
			allTypeDesignations.AddFilter(Resources.All);
			allTypeDesignations.AddFilter(Resources.ShowAlphanumericTypeDesignations, FilterAlphanumeric);
			allTypeDesignations.AddFilter(Resources.ShowNumericTypeDesignations, FilterNumeric);
		
			FilterManager.AddFilter(allTypeDesignations);
		}
		#endregion

		#region Events
		private void TypeDesignations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Tracks TypeDesignations, not Items, so the flag follows the loaded data whatever
			// filter is active.
			NoDesignationsFound = (sender as ViewableCollection<ObjectTypeDesignationSummary>).Count == 0;
		}
		#endregion

		#region Data methods
		public async Task LoadData(string contract, string objectNo)
		{
			// get full list of objects
			await GetData(contract, objectNo);

			// set view data sources
			using(Items.DeferRefresh())
			{
				// Runs after GetData has completed. Items is cleared and refilled with the same
				// summary instances as TypeDesignations, in the same order.
				Items.Clear();

				foreach(var designation in TypeDesignations)
				{
					Items.Add(designation);
				}
			}
		}

		private async Task GetData(string contract, string mchCode)
		{
			// get all data
			var mwoObject = await _dataHandler.GetObjectDetailsWithTypeDesignationAsync(contract, mchCode);

			using(TypeDesignations.DeferRefresh())
			{
				TypeDesignations.Clear();

				// A null result from the data handler leaves both collections empty and
				// TypeDescription unchanged.
				_initialObjectTypeDesignations = new ViewableCollection<ObjectTypeDesignationSummary>();
			
				if(mwoObject != null)
				{
					// Set header text
					if(mwoObject.TypeDesignationFields.TypeDesignations.Any())
					{
						// Only the first type designation's description is used; when there are
						// none, TypeDescription keeps its value from an earlier load.
						// TypeDesignations is enumerated without a null check, so it must be
						// non-null whenever mwoObject is.
						TypeDescription = mwoObject.TypeDesignationFields.TypeDesignations.FirstOrDefault().Description;
					}			

					// add alpha
					if(mwoObject.TypeDesignationFields.TechnicalSpecAlphanums.IsAny())
					{
						// Alphanumeric entries are added before numeric ones, which fixes their
						// order in TypeDesignations and later in Items.
						foreach(var alpha in mwoObject.TypeDesignationFields.TechnicalSpecAlphanums)
						{
							TypeDesignations.Add(new TechnicalSpecAlphanumSummary(alpha));
							_initialObjectTypeDesignations.Add(new TechnicalSpecAlphanumSummary(alpha));
						}
					}
					// add numeric
					if(mwoObject.TypeDesignationFields.TechnicalSpecNumerics.IsAny())
					{
						foreach(var numeric in mwoObject.TypeDesignationFields.TechnicalSpecNumerics)
						{
							TypeDesignations.Add(new TechnicalSpecNumericSummary(numeric));
							_initialObjectTypeDesignations.Add(new TechnicalSpecNumericSummary(numeric));
						}
					}
				}
			}
		}
		#endregion

		#region Filters
		/// <summary>
		/// Decides by runtime type alone. For example, a TechnicalSpecNumericSummary gives false
		/// for Alphanumeric and true for Numeric or All. An enum value outside the three cases
		/// leaves show false.
		/// </summary>
		static bool FilterTechDataType(ObjectTypeDesignationSummary item, TechDataType selectedType)
		{
			bool show = false;

			switch(selectedType)
			{
				case TechDataType.All:
					show = true;
					break;
				case TechDataType.Alphanumeric:
					show = (item is TechnicalSpecAlphanumSummary);
					break;
				case TechDataType.Numeric:
					show = (item is TechnicalSpecNumericSummary);
					break;
			}
			return show;
		}

		/// <summary>
		/// Fixes the kind to Alphanumeric so the method fits the single-argument predicate the
		/// filter group takes; FilterNumeric does the same for Numeric.
		/// </summary>
		public static bool FilterAlphanumeric(ObjectTypeDesignationSummary item)
		{
			return FilterTechDataType(item, TechDataType.Alphanumeric);
		}

		public static bool FilterNumeric(ObjectTypeDesignationSummary item)
		{
			return FilterTechDataType(item, TechDataType.Numeric);
		}
		#endregion

		#region Summaries
		public override SummaryDef GetSummaryDefForItem(ObjectTypeDesignationSummary item)
		{
			// Any item that is not a TechnicalSpecAlphanumSummary gets the numeric definition,
			// including other ObjectTypeDesignationSummary subtypes.
			return item is TechnicalSpecAlphanumSummary ? _alphaSummaryDef : _numericSummaryDef;
		}
		#endregion
	}
}
