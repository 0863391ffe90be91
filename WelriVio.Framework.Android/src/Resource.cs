// The resource ids of this project's layouts, strings and drawables (Resources/), named as the code uses them.
namespace WelriVio.Framework
{
	public partial class Resource
	{
		public partial class Animation
		{
			/// <summary>
			/// Each member is a plain int const, so code that uses it keeps the value it was built
			/// with, and changing a value here means rebuilding every assembly that refers to it.
			/// </summary>
			public const int rotate_sync_indicator = 0x7f610001;
		}

		public partial class Attribute
		{
			/// <summary>
			/// No value is repeated, either within one nested class or across classes, so an id
			/// alone identifies a single resource.
			/// </summary>
			public const int summaryPanelLabelStyle = 0x7f620001;
			public const int summaryPanelStyle = 0x7f620002;
			public const int summaryPanelTextStyle = 0x7f620003;
			public const int textAppearanceListItem = 0x7f620004;
			public const int textAppearanceListItemSmall = 0x7f620005;
			/// <summary>
			/// An attribute such as toolbarStyle is a key that a theme sets; the styles themselves
			/// are in the Style class below.
			/// </summary>
			public const int toolbarStyle = 0x7f620006;
			public const int weltadorFormHeaderStyle = 0x7f620007;
		}

		public partial class Color
		{
			/// <summary>
			/// Lookup item views pass these ids to ContextCompat.GetColor, so they are resource
			/// ids, not colour values. WeltadorBlueLight backs the Favorite swipe button.
			/// </summary>
			public const int WeltadorBlack = 0x7f630001;
			public const int WeltadorBlueLight = 0x7f630002;
			public const int WeltadorCommandGray = 0x7f630003;
			public const int WeltadorGrayLight = 0x7f630004;
			public const int WeltadorGrayMedium = 0x7f630005;
			public const int WeltadorPurple = 0x7f630006;
			/// <summary>
			/// WeltadorRed is shared by the Unfavorite and Forget buttons, so changing it recolours
			/// both.
			/// </summary>
			public const int WeltadorRed = 0x7f630007;
			/// <summary>
			/// WeltadorWhite is the colour any action without its own case falls back to.
			/// </summary>
			public const int WeltadorWhite = 0x7f630008;
		}

		public partial class Drawable
		{
			public const int IndicatorBackground = 0x7f640001;
			public const int ic_about = 0x7f640002;
			public const int ic_add = 0x7f640003;
			public const int progressbarstyle = 0x7f640004;
		}

		public partial class Id
		{
			/// <summary>
			/// These ids name views inside layouts. Id.ContainerLayout and Layout.ContainerLayout
			/// have different values, so the enclosing class decides which one a reference means.
			/// </summary>
			public const int ColumnName = 0x7f650001;
			public const int ColumnValue = 0x7f650002;
			public const int CommandButtonPanel = 0x7f650003;
			public const int ContainerLayout = 0x7f650004;
			public const int ContainerLayout_Content = 0x7f650005;
			public const int Disconnect = 0x7f650006;
			public const int ElementList = 0x7f650007;
			public const int Form = 0x7f650008;
			public const int FullscreenButton = 0x7f650009;
			public const int ImageTitle = 0x7f65000a;
			public const int ImageView = 0x7f65000b;
			public const int InternalUseLinearLayout = 0x7f65000c;
			public const int InternalUseTextView = 0x7f65000d;
			public const int LeftFragment = 0x7f65000e;
			public const int List = 0x7f65000f;
			public const int MainRecyclerLayout = 0x7f650010;
			public const int MaintenanceIcon = 0x7f650011;
			public const int NoDataTextView = 0x7f650012;
			public const int Proceed = 0x7f650013;
			public const int RightFragment = 0x7f650014;
			public const int RootLinearLayout = 0x7f650015;
			public const int Scroll_View = 0x7f650016;
			public const int SignatureButtons = 0x7f650017;
			public const int SignatureView = 0x7f650018;
			public const int TabBar = 0x7f650019;
			public const int Toolbar = 0x7f65001a;
			public const int TreePageFragment_Page = 0x7f65001b;
			public const int bottom_button_container = 0x7f65001c;
			public const int button_initialize = 0x7f65001d;
			public const int button_logout = 0x7f65001e;
			public const int button_ok = 0x7f65001f;
			public const int button_refreshLogin = 0x7f650020;
			public const int button_refresh_cache = 0x7f650021;
			public const int button_save = 0x7f650022;
			public const int enter_pincode_message = 0x7f650023;
			public const int header_app_name = 0x7f650024;
			public const int header_app_version = 0x7f650025;
			public const int header_icon = 0x7f650026;
			public const int password = 0x7f650027;
			public const int password_changed_message = 0x7f650028;
			public const int pincode = 0x7f650029;
			public const int progressbar_loading = 0x7f65002a;
			public const int sync_details = 0x7f65002b;
			public const int sync_error = 0x7f65002c;
			public const int sync_indicator = 0x7f65002d;
			public const int sync_status = 0x7f65002e;
			public const int sync_warnings = 0x7f65002f;
			public const int tab_view_pager = 0x7f650030;
			public const int assistant_cancel = 0x7f650031;
			public const int assistant_finish = 0x7f650032;
			public const int assistant_next = 0x7f650033;
			public const int assistant_previous = 0x7f650034;
			public const int assistant_step_description = 0x7f650035;
			public const int assistant_step_label = 0x7f650036;
			public const int assistant_step_value = 0x7f650037;
		}

		public partial class Integer
		{
			/// <summary>
			/// Read with Resources.GetInteger and passed unchanged as the pixel width of every
			/// swipe action button, so the value behind it is not scaled by screen density.
			/// </summary>
			public const int swipe_view_actions_button_width = 0x7f660001;
		}

		public partial class Layout
		{
			/// <summary>
			/// Layout ids name whole layouts to inflate, while the Id values above name the views
			/// inside them.
			/// </summary>
			public const int BasicForm = 0x7f670001;
			public const int ChangePasswordDialog = 0x7f670002;
			public const int CommandsPage = 0x7f670003;
			public const int ContainerLayout = 0x7f670004;
			public const int DatabaseTablesCompactLayout = 0x7f670005;
			public const int DatabaseTablesCompactRow = 0x7f670006;
			public const int DatabaseTablesRegularLayout = 0x7f670007;
			public const int DatabaseTablesRegularRow = 0x7f670008;
			public const int DynamicAssistantDialogActivity = 0x7f670009;
			public const int ElementDialog = 0x7f67000a;
			public const int Home = 0x7f67000b;
			public const int ImageViewerItem = 0x7f67000c;
			public const int LineChartElementView = 0x7f67000d;
			public const int Login = 0x7f67000e;
			public const int OfflinePinCodeDialog = 0x7f67000f;
			public const int Signature = 0x7f670010;
			public const int SplitLayout = 0x7f670011;
			public const int SyncMonitorStatus = 0x7f670012;
			public const int SyncMonitorTransactions = 0x7f670013;
			public const int TransactionEditor = 0x7f670014;
			public const int TreePageFragment = 0x7f670015;
			public const int nav_drawer_header = 0x7f670016;
			public const int settings = 0x7f670017;
			public const int tab_switcher_bottom = 0x7f670018;
		}

		public partial class Style
		{
			/// <summary>
			/// These are the styles themselves, which themes and views apply, as opposed to the
			/// attribute keys above.
			/// </summary>
			public const int FieldStyle_OpenSansFont = 0x7f690001;
			public const int MapElementCardPanelContainerLabel = 0x7f690002;
			public const int Theme_Weltador_Base = 0x7f690003;
		}

		public partial class Styleable
		{
			/// <summary>
			/// Unlike the other members, this is a static array and not a const, so any code
			/// holding it can change its elements at run time.
			/// </summary>
			public static int[] Toolbar = new int[] { 0x7f628000 };
			/// <summary>
			/// This is an index into the Toolbar array above, not a resource id: 0 picks its first
			/// and only entry when styled attributes are read with that array.
			/// </summary>
			public const int Toolbar_titleTextAppearance = 0;
		}
	}
}
