// The resource ids of this project's layouts, strings and drawables (Resources/), named as the code uses them.
namespace WelriVio.UI
{
	public partial class Resource
	{
		public partial class Animation
		{
			/// <summary>
			/// Animation resource ids; the names pair an enter and an exit animation for each side.
			/// </summary>
			public const int EnterFromLeft = 0x7f510001;
			public const int EnterFromRight = 0x7f510002;
			public const int ExitToLeft = 0x7f510003;
			public const int ExitToRight = 0x7f510004;
		}

		public partial class Attribute
		{
			/// <summary>
			/// Theme attribute ids. A view constructor can pass one as its default style attribute,
			/// as SummaryPanel does with summaryPanelStyle, so a theme can restyle every panel.
			/// </summary>
			public const int borderlessButtonStyle = 0x7f520001;
			public const int buttonBarButtonStyle = 0x7f520002;
			public const int buttonStyle = 0x7f520003;
			public const int buttonStyleSmall = 0x7f520004;
			public const int editTextStyle = 0x7f520005;
			public const int fieldLookupSummaryPanelStyle = 0x7f520006;
			public const int fieldLookupTextViewStyle = 0x7f520007;
			public const int fieldMaterialOutlinedViewStyle = 0x7f520008;
			public const int fieldRadioButtonStyle = 0x7f520009;
			public const int lookupNonSummaryItemStyle = 0x7f52000a;
			public const int selectableItemBackground = 0x7f52000b;
			public const int summaryPanelLabelStyle = 0x7f52000c;
			public const int summaryPanelStyle = 0x7f52000d;
			public const int summaryPanelTextStyle = 0x7f52000e;
			public const int weltadorFormHeaderStyle = 0x7f52000f;
		}

		public partial class Color
		{
			/// <summary>
			/// Color resource ids. These are ids to pass to resource lookups, not color values, so
			/// the ints hold no ARGB data.
			/// </summary>
			public const int WeltadorBlack = 0x7f530001;
			public const int WeltadorBlue = 0x7f530002;
			public const int WeltadorBlueLight = 0x7f530003;
			public const int WeltadorCustomGrayMedium = 0x7f530004;
			public const int WeltadorGrayDark = 0x7f530005;
			public const int WeltadorGrayLight = 0x7f530006;
			public const int WeltadorGrayMedium = 0x7f530007;
			public const int WeltadorGrayMediumDark = 0x7f530008;
			public const int WeltadorPurple = 0x7f530009;
			public const int WeltadorText = 0x7f53000a;
			public const int WeltadorWhite = 0x7f53000b;
		}

		public partial class Drawable
		{
			/// <summary>
			/// Drawable resource ids, referenced from code by id rather than by file name.
			/// </summary>
			public const int BadgeBackground = 0x7f540001;
			public const int abc_ic_commit_search_api_mtrl_alpha = 0x7f540002;
			public const int abc_ic_search_api_material = 0x7f540003;
			public const int barcode_button = 0x7f540004;
			public const int close_button = 0x7f540005;
			public const int dotted_line_button_background = 0x7f540006;
			public const int dropdown_shadow = 0x7f540007;
			public const int field_validation = 0x7f540008;
			public const int ic_add = 0x7f540009;
			public const int ic_barcode = 0x7f54000a;
			public const int ic_call = 0x7f54000b;
			public const int ic_globe = 0x7f54000c;
			public const int ic_magnify_grey = 0x7f54000d;
			public const int ic_mail = 0x7f54000e;
			public const int ic_more_horiz_white = 0x7f54000f;
			public const int ic_reorder = 0x7f540010;
			public const int material_outline_edit_text_selector = 0x7f540011;
			public const int progressbarstyle = 0x7f540012;
			public const int shadow = 0x7f540013;
			public const int slider_edittext_background = 0x7f540014;
		}

		public partial class Id
		{
			/// <summary>
			/// View ids looked up with FindViewById inside inflated layouts; a lookup returns null
			/// when the layout lacks the id.
			/// </summary>
			public const int AppBar = 0x7f550001;
			public const int DesignButton = 0x7f550002;
			public const int DesignLabel = 0x7f550003;
			public const int DesignLabelPrefix = 0x7f550004;
			public const int DesignerPreviewLayout = 0x7f550005;
			public const int DragHandler = 0x7f550006;
			public const int FilterBar = 0x7f550007;
			public const int FloatingActionButton = 0x7f550008;
			public const int Form = 0x7f550009;
			public const int FrameContent = 0x7f55000a;
			public const int List = 0x7f55000b;
			public const int NavNext = 0x7f55000c;
			public const int NavPrevious = 0x7f55000d;
			public const int NavToolbar = 0x7f55000e;
			public const int RecyclerList = 0x7f55000f;
			public const int SignatureButtons = 0x7f550010;
			public const int SignatureTitle = 0x7f550011;
			public const int SignatureView = 0x7f550012;
			public const int TabBar = 0x7f550013;
			public const int Toolbar = 0x7f550014;
			public const int date_picker = 0x7f550015;
			public const int designer_layout = 0x7f550016;
			public const int extra_items = 0x7f550017;
			public const int large_edittext = 0x7f550018;
			public const int progressbar_loading = 0x7f550019;
			public const int remove_button = 0x7f55001a;
			public const int tabLayout = 0x7f55001b;
			public const int tab_view_pager = 0x7f55001c;
			public const int time_picker = 0x7f55001d;
			public const int time_pickerSpinner = 0x7f55001e;
			/// <summary>
			/// ToastService finds these two in the ToastContainer layout and leaves either one
			/// unset when it is missing, rather than failing.
			/// </summary>
			public const int toastIcon = 0x7f55001f;
			public const int toastTextView = 0x7f550020;
			public const int toolbar_bottom = 0x7f550021;
			public const int viewPagerContainer = 0x7f550022;
		}

		public partial class Integer
		{
			/// <summary>
			/// Integer resource id; the number it names is read from resources at run time, not
			/// from this constant.
			/// </summary>
			public const int swipe_view_actions_button_width = 0x7f560001;
		}

		public partial class Layout
		{
			/// <summary>
			/// Layout resource ids used for inflation.
			/// </summary>
			public const int ActionBarLayout = 0x7f570001;
			public const int DateTimePicker = 0x7f570002;
			public const int DesignerDialog = 0x7f570003;
			public const int DesignerItem = 0x7f570004;
			public const int FilterableList = 0x7f570005;
			public const int ListDialog = 0x7f570006;
			public const int LookupDialog = 0x7f570007;
			public const int Signature = 0x7f570008;
			public const int TimePicker = 0x7f570009;
			/// <summary>
			/// ToastService inflates this layout with a null parent once for every toast item it
			/// builds.
			/// </summary>
			public const int ToastContainer = 0x7f57000a;
			public const int large_text_edit = 0x7f57000b;
			public const int tab_activity = 0x7f57000c;
			public const int tab_bar = 0x7f57000d;
			public const int tab_switcher = 0x7f57000e;
		}

		public partial class Style
		{
			/// <summary>
			/// Style resource ids.
			/// </summary>
			public const int FieldStyle_HeaderDividerView = 0x7f590001;
			public const int FieldStyle_OpenSansFont = 0x7f590002;
			/// <summary>
			/// SummaryPanel passes this as the default style to both ObtainStyledAttributes calls
			/// in its constructor, so it supplies values when neither the attribute set nor the
			/// theme attribute does.
			/// </summary>
			public const int SummaryPanel = 0x7f590003;
			public const int Theme_Weltador_Base = 0x7f590004;
		}

		public partial class Styleable
		{
			/// <summary>
			/// Styleable arrays are static fields because C# constants cannot be arrays. Each array
			/// lists the attribute ids that a view reads in one ObtainStyledAttributes call, and
			/// the constants after it are indexes into that array, not ids.
			/// </summary>
			public static int[] FloatSeekBar = new int[] { 0x7f528000, 0x7f528001 };
			/// <summary>
			/// Index into FloatSeekBar: floatMax is at position 0 and floatMin at 1, so reads must
			/// use these constants rather than the attribute ids.
			/// </summary>
			public const int FloatSeekBar_floatMax = 0;
			public const int FloatSeekBar_floatMin = 1;
			/// <summary>
			/// SummaryPanel reads innerPadding through index 0 of this one-item array, with a
			/// default of 6 pixels when the style gives none.
			/// </summary>
			public static int[] SummaryPanel = new int[] { 0x7f528000 };
			public const int SummaryPanel_innerPadding = 0;
		}
	}
}
