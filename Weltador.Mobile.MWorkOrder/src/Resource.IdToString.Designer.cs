#pragma warning disable 1591

namespace Weltador.Mobile.MWorkOrder {
	
	
	/// <summary>Auto-generated helper class which includes managed references to ids.</summary>
	public partial class Resource {
		
		public partial class Id {
			
			public const int objectChildren = 0x7f0c0143;
			
			public const int objectCode = 0x7f0c0144;
			
			public const int objectDetail = 0x7f0c0145;
			
			public const int objectHeader = 0x7f0c0146;
			
			public const int objectName = 0x7f0c0147;
			
			public const int overviewContent = 0x7f0c0148;
			
			public const int tableForm = 0x7f0c0149;
			
			public const int tableRows = 0x7f0c014a;
			
			public const int ChildHolderframe = 0x7f0c011d;
			
			public const int ListToolbar = 0x7f0c011e;
			
			public const int NextButton = 0x7f0c011f;
			
			public const int ParentHolderframe = 0x7f0c0120;
			
			public const int PreviousButton = 0x7f0c0121;
			
			public const int SignDataControls = 0x7f0c0122;
			
			public const int SignDataView = 0x7f0c0123;
			
			public const int SignTitleView = 0x7f0c0124;
			
			public const int ToastViewMessageText = 0x7f0c0125;
			
			public const int actionBtnBack = 0x7f0c0126;
			
			public const int actionBtnNext = 0x7f0c0127;
			
			public const int action_unissue = 0x7f0c0128;
			
			public const int btnSignatureClear = 0x7f0c0129;
			
			public const int child_fragment = 0x7f0c012a;
			
			public const int containerDlgFrame = 0x7f0c012b;
			
			public const int detailsLayout = 0x7f0c012c;
			
			public const int expandParentLeftArrowButton = 0x7f0c012d;
			
			public const int formContent = 0x7f0c012e;
			
			public const int formLayout = 0x7f0c012f;
			
			public const int frameLayoutMain = 0x7f0c0130;
			
			public const int homegroupview = 0x7f0c0131;
			
			public const int left_btn = 0x7f0c0132;
			
			public const int main_container = 0x7f0c0133;
			
			public const int masterLinearLayout = 0x7f0c0134;
			
			public const int parent_fragment = 0x7f0c0135;
			
			public const int right_btn = 0x7f0c0136;
			
			public const int screenContent = 0x7f0c0137;
			
			public const int sigLytID = 0x7f0c0138;
			
			public const int signatureBtn = 0x7f0c0139;
			
			public const int structureOptionsSpinner = 0x7f0c013a;
			
			public const int tabLayout = 0x7f0c013b;
			
			public const int titleview = 0x7f0c013c;
			
			public const int toastLayout = 0x7f0c013d;
			
			public const int toobar = 0x7f0c013e;
			
			public const int txtChild = 0x7f0c013f;
			
			public const int viewMoreImage = 0x7f0c0140;
			
			public const int viewPager = 0x7f0c0141;
			
			public const int viewPagerContainer = 0x7f0c0142;
			
			// aapt resource value: 0x7f0c003d
			public const int ALT = 2131492925;
			
			// aapt resource value: 0x7f0c00a3
			public const int ActionMenu = 2131493027;
			
			// aapt resource value: 0x7f0c00e7
			public const int ActionMenuItemText = 2131493095;
			
			// aapt resource value: 0x7f0c0024
			public const int AppBar = 2131492900;
			
			// aapt resource value: 0x7f0c00e1
			public const int AppBarLayout = 2131493089;
			
			// aapt resource value: 0x7f0c00dc
			public const int AppliedFilters = 2131493084;
			
			// aapt resource value: 0x7f0c009d
			public const int BackImage = 2131493021;
			
			// aapt resource value: 0x7f0c00aa
			public const int BarcodeToolbar = 2131493034;
			
			// aapt resource value: 0x7f0c00a6
			public const int BottomToolbar = 2131493030;
			
			// aapt resource value: 0x7f0c003e
			public const int CTRL = 2131492926;
			
			// aapt resource value: 0x7f0c00b1
			public const int ColumnName = 2131493041;
			
			// aapt resource value: 0x7f0c00b2
			public const int ColumnValue = 2131493042;
			
			// aapt resource value: 0x7f0c00e4
			public const int Connect = 2131493092;
			
			// aapt resource value: 0x7f0c00ce
			public const int ContactForm = 2131493070;
			
			// aapt resource value: 0x7f0c00b0
			public const int ContainerLayout = 2131493040;
			
			// aapt resource value: 0x7f0c0021
			public const int Content = 2131492897;
			
			// aapt resource value: 0x7f0c00af
			public const int DashboardButtons = 2131493039;
			
			// aapt resource value: 0x7f0c00e3
			public const int Deactivate = 2131493091;
			
			// aapt resource value: 0x7f0c001f
			public const int DesignButton = 2131492895;
			
			// aapt resource value: 0x7f0c0026
			public const int DesignLabel = 2131492902;
			
			// aapt resource value: 0x7f0c0027
			public const int DesignLabelPrefix = 2131492903;
			
			// aapt resource value: 0x7f0c00c5
			public const int DesignerPreviewLayout = 2131493061;
			
			// aapt resource value: 0x7f0c00cd
			public const int DetailForm = 2131493069;
			
			// aapt resource value: 0x7f0c0109
			public const int DialogMessage = 2131493129;
			
			// aapt resource value: 0x7f0c0025
			public const int DragHandler = 2131492901;
			
			// aapt resource value: 0x7f0c00dd
			public const int ExternalControls = 2131493085;
			
			// aapt resource value: 0x7f0c003f
			public const int FUNCTION = 2131492927;
			
			// aapt resource value: 0x7f0c00d4
			public const int FieldControl_Control = 2131493076;
			
			// aapt resource value: 0x7f0c00d6
			public const int FieldControl_Display = 2131493078;
			
			// aapt resource value: 0x7f0c00d2
			public const int FieldControl_Divider = 2131493074;
			
			// aapt resource value: 0x7f0c00d5
			public const int FieldControl_Label = 2131493077;
			
			// aapt resource value: 0x7f0c00d3
			public const int FieldControl_ValidationHint = 2131493075;
			
			// aapt resource value: 0x7f0c00d7
			public const int FieldControl_ValidationMessage = 2131493079;
			
			// aapt resource value: 0x7f0c00da
			public const int FilterBar = 2131493082;
			
			// aapt resource value: 0x7f0c00d9
			public const int FilterBarLayout = 2131493081;
			
			// aapt resource value: 0x7f0c00db
			public const int FilterButton = 2131493083;
			
			// aapt resource value: 0x7f0c001c
			public const int Form = 2131492892;
			
			// aapt resource value: 0x7f0c001d
			public const int FormFragment = 2131492893;

			// aapt resource value: 0x7f0c00a2
			public const int FrameContent = 2131493026;
			
			// aapt resource value: 0x7f0c00de
			public const int GroupView = 2131493086;
			
			// aapt resource value: 0x7f0c00e0
			public const int GroupViewButtons = 2131493088;
			
			// aapt resource value: 0x7f0c00df
			public const int GroupViewDropDown = 2131493087;
			
			// aapt resource value: 0x7f0c00e9
			public const int LeftButton = 2131493097;
			
			// aapt resource value: 0x7f0c001e
			public const int List = 2131492894;
			
			// aapt resource value: 0x7f0c00e5
			public const int Login = 2131493093;
			
			// aapt resource value: 0x7f0c0040
			public const int META = 2131492928;
			
			// aapt resource value: 0x7f0c009f
			public const int NavContent = 2131493023;
			
			// aapt resource value: 0x7f0c00a1
			public const int NavNext = 2131493025;
			
			// aapt resource value: 0x7f0c00a0
			public const int NavPrevious = 2131493024;
			
			// aapt resource value: 0x7f0c009c
			public const int NavToolbar = 2131493020;
			
			// aapt resource value: 0x7f0c009e
			public const int NextImage = 2131493022;
			
			// aapt resource value: 0x7f0c00cf
			public const int ObjectForm = 2131493071;
			
			// aapt resource value: 0x7f0c010a
			public const int Options = 2131493130;
			
			// aapt resource value: 0x7f0c00cc
			public const int OverviewFormsList = 2131493068;
			
			// aapt resource value: 0x7f0c00d0
			public const int PlanningForm = 2131493072;
			
			// aapt resource value: 0x7f0c00d1
			public const int ReportInForm = 2131493073;
			
			// aapt resource value: 0x7f0c00ea
			public const int RightButton = 2131493098;
			
			// aapt resource value: 0x7f0c00a5
			public const int RootView = 2131493029;
			
			// aapt resource value: 0x7f0c0041
			public const int SHIFT = 2131492929;
			
			// aapt resource value: 0x7f0c0042
			public const int SYM = 2131492930;
			
			// aapt resource value: 0x7f0c0020
			public const int SaveButton = 2131492896;
			
			// aapt resource value: 0x7f0c010d
			public const int SignatureButtons = 2131493133;
			
			// aapt resource value: 0x7f0c010b
			public const int SignatureTitle = 2131493131;
			
			// aapt resource value: 0x7f0c010c
			public const int SignatureView = 2131493132;
			
			// aapt resource value: 0x7f0c0023
			public const int TabBar = 2131492899;
			
			// aapt resource value: 0x7f0c0022
			public const int Toolbar = 2131492898;
			
			// aapt resource value: 0x7f0c00e6
			public const int TryMe = 2131493094;
			
			// aapt resource value: 0x7f0c0098
			public const int about_text_area = 2131493016;
			
			// aapt resource value: 0x7f0c00ee
			public const int action0 = 2131493102;
			
			// aapt resource value: 0x7f0c00c7
			public const int actionButtonLeft = 2131493063;
			
			// aapt resource value: 0x7f0c00c9
			public const int actionButtonRight = 2131493065;
			
			// aapt resource value: 0x7f0c0087
			public const int action_bar = 2131492999;
			
			// aapt resource value: 0x7f0c0001
			public const int action_bar_activity_content = 2131492865;
			
			// aapt resource value: 0x7f0c0086
			public const int action_bar_container = 2131492998;
			
			// aapt resource value: 0x7f0c0082
			public const int action_bar_root = 2131492994;
			
			// aapt resource value: 0x7f0c0002
			public const int action_bar_spinner = 2131492866;
			
			// aapt resource value: 0x7f0c0066
			public const int action_bar_subtitle = 2131492966;
			
			// aapt resource value: 0x7f0c0065
			public const int action_bar_title = 2131492965;
			
			// aapt resource value: 0x7f0c00eb
			public const int action_container = 2131493099;
			
			// aapt resource value: 0x7f0c0088
			public const int action_context_bar = 2131493000;
			
			// aapt resource value: 0x7f0c00f2
			public const int action_divider = 2131493106;
			
			// aapt resource value: 0x7f0c00ec
			public const int action_image = 2131493100;
			
			// aapt resource value: 0x7f0c0003
			public const int action_menu_divider = 2131492867;
			
			// aapt resource value: 0x7f0c0004
			public const int action_menu_presenter = 2131492868;
			
			// aapt resource value: 0x7f0c0084
			public const int action_mode_bar = 2131492996;
			
			// aapt resource value: 0x7f0c0083
			public const int action_mode_bar_stub = 2131492995;
			
			// aapt resource value: 0x7f0c0067
			public const int action_mode_close_button = 2131492967;
			
			// aapt resource value: 0x7f0c00ed
			public const int action_text = 2131493101;
			
			// aapt resource value: 0x7f0c00fb
			public const int actions = 2131493115;
			
			// aapt resource value: 0x7f0c0068
			public const int activity_chooser_view_content = 2131492968;
			
			// aapt resource value: 0x7f0c0037
			public const int add = 2131492919;
			
			// aapt resource value: 0x7f0c007b
			public const int alertTitle = 2131492987;
			
			// aapt resource value: 0x7f0c005d
			public const int all = 2131492957;
			
			// aapt resource value: 0x7f0c0043
			public const int always = 2131492931;
			
			// aapt resource value: 0x7f0c0061
			public const int async = 2131492961;
			
			// aapt resource value: 0x7f0c004f
			public const int auto = 2131492943;
			
			// aapt resource value: 0x7f0c003a
			public const int beginning = 2131492922;
			
			// aapt resource value: 0x7f0c0062
			public const int blocking = 2131492962;
			
			// aapt resource value: 0x7f0c0048
			public const int bottom = 2131492936;
			
			// aapt resource value: 0x7f0c0111
			public const int bottom_button_container = 2131493137;
			
			// aapt resource value: 0x7f0c0104
			public const int btnItem = 2131493124;
			
			// aapt resource value: 0x7f0c006e
			public const int buttonPanel = 2131492974;
			
			// aapt resource value: 0x7f0c0116
			public const int button_initialize = 2131493142;
			
			// aapt resource value: 0x7f0c00ad
			public const int button_logout = 2131493037;
			
			// aapt resource value: 0x7f0c00ae
			public const int button_ok = 2131493038;
			
			// aapt resource value: 0x7f0c0107
			public const int button_save = 2131493127;
			
			// aapt resource value: 0x7f0c00ca
			public const int buttonsignature = 2131493066;
			
			// aapt resource value: 0x7f0c00ef
			public const int cancel_action = 2131493103;
			
			// aapt resource value: 0x7f0c0050
			public const int center = 2131492944;
			
			// aapt resource value: 0x7f0c0051
			public const int center_horizontal = 2131492945;
			
			// aapt resource value: 0x7f0c0052
			public const int center_vertical = 2131492946;
			
			// aapt resource value: 0x7f0c007e
			public const int checkbox = 2131492990;
			
			// aapt resource value: 0x7f0c00cb
			public const int childfragment_container = 2131493067;
			
			// aapt resource value: 0x7f0c0101
			public const int childobjectlbl = 2131493121;
			
			// aapt resource value: 0x7f0c00f7
			public const int chronometer = 2131493111;
			
			// aapt resource value: 0x7f0c0059
			public const int clip_horizontal = 2131492953;
			
			// aapt resource value: 0x7f0c005a
			public const int clip_vertical = 2131492954;
			
			// aapt resource value: 0x7f0c0044
			public const int collapseActionView = 2131492932;
			
			// aapt resource value: 0x7f0c00b5
			public const int container = 2131493045;
			
			// aapt resource value: 0x7f0c011a
			public const int contentFrame = 2131493146;
			
			// aapt resource value: 0x7f0c0071
			public const int contentPanel = 2131492977;
			
			// aapt resource value: 0x7f0c00b6
			public const int coordinator = 2131493046;
			
			// aapt resource value: 0x7f0c0078
			public const int custom = 2131492984;
			
			// aapt resource value: 0x7f0c0077
			public const int customPanel = 2131492983;
			
			// aapt resource value: 0x7f0c0085
			public const int decor_content_parent = 2131492997;
			
			// aapt resource value: 0x7f0c006b
			public const int default_activity_button = 2131492971;
			
			// aapt resource value: 0x7f0c00b8
			public const int design_bottom_sheet = 2131493048;
			
			// aapt resource value: 0x7f0c00bf
			public const int design_menu_item_action_area = 2131493055;
			
			// aapt resource value: 0x7f0c00be
			public const int design_menu_item_action_area_stub = 2131493054;
			
			// aapt resource value: 0x7f0c00bd
			public const int design_menu_item_text = 2131493053;
			
			// aapt resource value: 0x7f0c00bc
			public const int design_navigation_view = 2131493052;
			
			// aapt resource value: 0x7f0c00c4
			public const int designer_layout = 2131493060;
			
			// aapt resource value: 0x7f0c002b
			public const int disableHome = 2131492907;
			
			// aapt resource value: 0x7f0c00a4
			public const int drawer_layout = 2131493028;
			
			// aapt resource value: 0x7f0c0089
			public const int edit_query = 2131493001;
			
			// aapt resource value: 0x7f0c003b
			public const int end = 2131492923;
			
			// aapt resource value: 0x7f0c00fd
			public const int end_padder = 2131493117;
			
			// aapt resource value: 0x7f0c004a
			public const int enterAlways = 2131492938;
			
			// aapt resource value: 0x7f0c004b
			public const int enterAlwaysCollapsed = 2131492939;
			
			// aapt resource value: 0x7f0c0105
			public const int enter_pincode_message = 2131493125;
			
			// aapt resource value: 0x7f0c004c
			public const int exitUntilCollapsed = 2131492940;
			
			// aapt resource value: 0x7f0c0069
			public const int expand_activities_button = 2131492969;
			
			// aapt resource value: 0x7f0c007d
			public const int expanded_menu = 2131492989;
			
			// aapt resource value: 0x7f0c00c3
			public const int extra_items = 2131493059;
			
			// aapt resource value: 0x7f0c005b
			public const int fill = 2131492955;
			
			// aapt resource value: 0x7f0c005c
			public const int fill_horizontal = 2131492956;
			
			// aapt resource value: 0x7f0c0053
			public const int fill_vertical = 2131492947;
			
			// aapt resource value: 0x7f0c005f
			public const int @fixed = 2131492959;
			
			// aapt resource value: 0x7f0c010e
			public const int fl_actions = 2131493134;
			
			// aapt resource value: 0x7f0c0063
			public const int forever = 2131492963;
			
			// aapt resource value: 0x7f0c0102
			public const int fragment_child_container = 2131493122;
			
			// aapt resource value: 0x7f0c0103
			public const int fragment_container = 2131493123;
			
			// aapt resource value: 0x7f0c0100
			public const int fragment_parent_container = 2131493120;
			
			// aapt resource value: 0x7f0c000a
			public const int ghost_view = 2131492874;
			
			// aapt resource value: 0x7f0c00a8
			public const int header_app_name = 2131493032;
			
			// aapt resource value: 0x7f0c00a9
			public const int header_app_version = 2131493033;
			
			// aapt resource value: 0x7f0c0097
			public const int header_icon = 2131493015;
			
			// aapt resource value: 0x7f0c0005
			public const int home = 2131492869;
			
			// aapt resource value: 0x7f0c002c
			public const int homeAsUp = 2131492908;
			
			// aapt resource value: 0x7f0c006d
			public const int icon = 2131492973;
			
			// aapt resource value: 0x7f0c00fc
			public const int icon_group = 2131493116;
			
			// aapt resource value: 0x7f0c0045
			public const int ifRoom = 2131492933;
			
			// aapt resource value: 0x7f0c006a
			public const int image = 2131492970;
			
			// aapt resource value: 0x7f0c00ff
			public const int imgbtnexpand = 2131493119;
			
			// aapt resource value: 0x7f0c00f8
			public const int info = 2131493112;
			
			// aapt resource value: 0x7f0c0064
			public const int italic = 2131492964;
			
			// aapt resource value: 0x7f0c0000
			public const int item_touch_helper_previous_elevation = 2131492864;
			
			// aapt resource value: 0x7f0c009b
			public const int label_about = 2131493019;
			
			// aapt resource value: 0x7f0c0099
			public const int label_copyright = 2131493017;
			
			// aapt resource value: 0x7f0c009a
			public const int label_weltador_url = 2131493018;
			
			// aapt resource value: 0x7f0c0096
			public const int label_protocol_version = 2131493014;
			
			// aapt resource value: 0x7f0c00b4
			public const int largeLabel = 2131493044;
			
			// aapt resource value: 0x7f0c00e2
			public const int large_edittext = 2131493090;
			
			// aapt resource value: 0x7f0c0054
			public const int left = 2131492948;
			
			// aapt resource value: 0x7f0c0017
			public const int line1 = 2131492887;
			
			// aapt resource value: 0x7f0c0018
			public const int line3 = 2131492888;
			
			// aapt resource value: 0x7f0c0028
			public const int listMode = 2131492904;
			
			// aapt resource value: 0x7f0c006c
			public const int list_item = 2131492972;
			
			// aapt resource value: 0x7f0c0110
			public const int ll_row_view = 2131493136;
			
			// aapt resource value: 0x7f0c011c
			public const int masked = 2131493148;
			
			// aapt resource value: 0x7f0c00f1
			public const int media_actions = 2131493105;
			
			// aapt resource value: 0x7f0c0119
			public const int message = 2131493145;
			
			// aapt resource value: 0x7f0c003c
			public const int middle = 2131492924;
			
			// aapt resource value: 0x7f0c005e
			public const int mini = 2131492958;
			
			// aapt resource value: 0x7f0c0032
			public const int multiply = 2131492914;
			
			// aapt resource value: 0x7f0c00c6
			public const int my_toolbar = 2131493062;

			// aapt resource value: 0x7f0c00a7
			public const int nav_view = 2131493031;
			
			// aapt resource value: 0x7f0c00bb
			public const int navigation_header_container = 2131493051;
			
			// aapt resource value: 0x7f0c0046
			public const int never = 2131492934;
			
			// aapt resource value: 0x7f0c002d
			public const int none = 2131492909;
			
			// aapt resource value: 0x7f0c0029
			public const int normal = 2131492905;
			
			// aapt resource value: 0x7f0c00fa
			public const int notification_background = 2131493114;
			
			// aapt resource value: 0x7f0c00f4
			public const int notification_main_column = 2131493108;
			
			// aapt resource value: 0x7f0c00f3
			public const int notification_main_column_container = 2131493107;
			
			// aapt resource value: 0x7f0c0118
			public const int openid_auth_text = 2131493144;

			// aapt resource value: 0x7f0c0108
			public const int pager = 2131493128;

			// aapt resource value: 0x7f0c0057
			public const int parallax = 2131492951;
			
			// aapt resource value: 0x7f0c0070
			public const int parentPanel = 2131492976;
			
			// aapt resource value: 0x7f0c000b
			public const int parent_matrix = 2131492875;
			
			// aapt resource value: 0x7f0c00ac
			public const int password = 2131493036;
			
			// aapt resource value: 0x7f0c00ab
			public const int password_changed_message = 2131493035;

			// aapt resource value: 0x7f0c0106
			public const int pincode = 2131493126;
			
			// aapt resource value: 0x7f0c0058
			public const int pin = 2131492952;
			
			// aapt resource value: 0x7f0c0006
			public const int progress_circular = 2131492870;

			// aapt resource value: 0x7f0c0007
			public const int progress_horizontal = 2131492871;

			// aapt resource value: 0x7f0c00d8
			public const int progressbar_loading = 2131493080;

			// aapt resource value: 0x7f0c0080
			public const int radio = 2131492992;

			// aapt resource value: 0x7f0c00c2
			public const int remove_button = 2131493058;
			
			// aapt resource value: 0x7f0c0055
			public const int right = 2131492949;
			
			// aapt resource value: 0x7f0c00f9
			public const int right_icon = 2131493113;
			
			// aapt resource value: 0x7f0c00f5
			public const int right_side = 2131493109;
			
			// aapt resource value: 0x7f0c010f
			public const int rl_row_container = 2131493135;
			
			// aapt resource value: 0x7f0c000c
			public const int save_image_matrix = 2131492876;
			
			// aapt resource value: 0x7f0c000d
			public const int save_non_transition_alpha = 2131492877;
			
			// aapt resource value: 0x7f0c000e
			public const int save_scale_type = 2131492878;
			
			// aapt resource value: 0x7f0c0033
			public const int screen = 2131492915;
			
			// aapt resource value: 0x7f0c004d
			public const int scroll = 2131492941;
			
			// aapt resource value: 0x7f0c0076
			public const int scrollIndicatorDown = 2131492982;
			
			// aapt resource value: 0x7f0c0072
			public const int scrollIndicatorUp = 2131492978;
			
			// aapt resource value: 0x7f0c0073
			public const int scrollView = 2131492979;
			
			// aapt resource value: 0x7f0c0060
			public const int scrollable = 2131492960;
			
			// aapt resource value: 0x7f0c008b
			public const int search_badge = 2131493003;
			
			// aapt resource value: 0x7f0c008a
			public const int search_bar = 2131493002;
			
			// aapt resource value: 0x7f0c008c
			public const int search_button = 2131493004;
			
			// aapt resource value: 0x7f0c0091
			public const int search_close_btn = 2131493009;
			
			// aapt resource value: 0x7f0c008d
			public const int search_edit_frame = 2131493005;
			
			// aapt resource value: 0x7f0c0093
			public const int search_go_btn = 2131493011;
			
			// aapt resource value: 0x7f0c008e
			public const int search_mag_icon = 2131493006;
			
			// aapt resource value: 0x7f0c008f
			public const int search_plate = 2131493007;
			
			// aapt resource value: 0x7f0c0090
			public const int search_src_text = 2131493008;
			
			// aapt resource value: 0x7f0c0094
			public const int search_voice_btn = 2131493012;
			
			// aapt resource value: 0x7f0c0095
			public const int select_dialog_listview = 2131493013;
			
			// aapt resource value: 0x7f0c007f
			public const int shortcut = 2131492991;
			
			// aapt resource value: 0x7f0c002e
			public const int showCustom = 2131492910;
			
			// aapt resource value: 0x7f0c002f
			public const int showHome = 2131492911;
			
			// aapt resource value: 0x7f0c0030
			public const int showTitle = 2131492912;
			
			// aapt resource value: 0x7f0c00b3
			public const int smallLabel = 2131493043;
			
			// aapt resource value: 0x7f0c00ba
			public const int snackbar_action = 2131493050;
			
			// aapt resource value: 0x7f0c00b9
			public const int snackbar_text = 2131493049;
			
			// aapt resource value: 0x7f0c004e
			public const int snap = 2131492942;
			
			// aapt resource value: 0x7f0c006f
			public const int spacer = 2131492975;
			
			// aapt resource value: 0x7f0c00fe
			public const int spinner_objstructure_option = 2131493118;
			
			// aapt resource value: 0x7f0c0008
			public const int split_action_bar = 2131492872;
			
			// aapt resource value: 0x7f0c0034
			public const int src_atop = 2131492916;
			
			// aapt resource value: 0x7f0c0035
			public const int src_in = 2131492917;
			
			// aapt resource value: 0x7f0c0036
			public const int src_over = 2131492918;
			
			// aapt resource value: 0x7f0c0056
			public const int start = 2131492950;
			
			// aapt resource value: 0x7f0c00f0
			public const int status_bar_latest_event_content = 2131493104;
			
			// aapt resource value: 0x7f0c0081
			public const int submenuarrow = 2131492993;
			
			// aapt resource value: 0x7f0c0092
			public const int submit_area = 2131493010;
			
			// aapt resource value: 0x7f0c0114
			public const int sync_details = 2131493140;
			
			// aapt resource value: 0x7f0c0115
			public const int sync_error = 2131493141;
			
			// aapt resource value: 0x7f0c0112
			public const int sync_indicator = 2131493138;
			
			// aapt resource value: 0x7f0c0113
			public const int sync_status = 2131493139;
			
			// aapt resource value: 0x7f0c002a
			public const int tabMode = 2131492906;
			
			// aapt resource value: 0x7f0c0117
			public const int tab_view_pager = 2131493143;
			
			// aapt resource value: 0x7f0c0019
			public const int text = 2131492889;
			
			// aapt resource value: 0x7f0c001a
			public const int text2 = 2131492890;
			
			// aapt resource value: 0x7f0c0075
			public const int textSpacerNoButtons = 2131492981;
			
			// aapt resource value: 0x7f0c0074
			public const int textSpacerNoTitle = 2131492980;
			
			// aapt resource value: 0x7f0c00c0
			public const int text_input_password_toggle = 2131493056;
			
			// aapt resource value: 0x7f0c0014
			public const int textinput_counter = 2131492884;
			
			// aapt resource value: 0x7f0c0015
			public const int textinput_error = 2131492885;
			
			// aapt resource value: 0x7f0c00f6
			public const int time = 2131493110;
			
			// aapt resource value: 0x7f0c001b
			public const int title = 2131492891;
			
			// aapt resource value: 0x7f0c007c
			public const int titleDividerNoCustom = 2131492988;
			
			// aapt resource value: 0x7f0c00c8
			public const int titleView = 2131493064;
			
			// aapt resource value: 0x7f0c007a
			public const int title_template = 2131492986;
			
			// aapt resource value: 0x7f0c00c1
			public const int toolbar_bottom = 2131493057;
			
			// aapt resource value: 0x7f0c0049
			public const int top = 2131492937;
			
			// aapt resource value: 0x7f0c0079
			public const int topPanel = 2131492985;
			
			// aapt resource value: 0x7f0c00b7
			public const int touch_outside = 2131493047;
			
			// aapt resource value: 0x7f0c000f
			public const int transition_current_scene = 2131492879;
			
			// aapt resource value: 0x7f0c0010
			public const int transition_layout_save = 2131492880;
			
			// aapt resource value: 0x7f0c0011
			public const int transition_position = 2131492881;
			
			// aapt resource value: 0x7f0c0012
			public const int transition_scene_layoutid_cache = 2131492882;
			
			// aapt resource value: 0x7f0c0013
			public const int transition_transform = 2131492883;
			
			// aapt resource value: 0x7f0c0038
			public const int uniform = 2131492920;
			
			// aapt resource value: 0x7f0c0009
			public const int up = 2131492873;
			
			// aapt resource value: 0x7f0c0031
			public const int useLogo = 2131492913;
			
			// aapt resource value: 0x7f0c0016
			public const int view_offset_helper = 2131492886;
			
			// aapt resource value: 0x7f0c00e8
			public const int viewpager = 2131493096;
			
			// aapt resource value: 0x7f0c011b
			public const int visible = 2131493147;
			
			// aapt resource value: 0x7f0c0047
			public const int withText = 2131492935;
			
			// aapt resource value: 0x7f0c0039
			public const int wrap_content = 2131492921;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Integer {
			
			// aapt resource value: 0x7f0a0001
			public const int abc_config_activityDefaultDur = 0x7f0a0001;
			
			// aapt resource value: 0x7f0a0002
			public const int abc_config_activityShortDur = 0x7f0a0002;
			
			// aapt resource value: 0x7f0a0006
			public const int app_bar_elevation_anim_duration = 0x7f0a0006;
			
			// aapt resource value: 0x7f0a0007
			public const int bottom_sheet_slide_duration = 0x7f0a0007;
			
			// aapt resource value: 0x7f0a0003
			public const int cancel_button_image_alpha = 0x7f0a0003;
			
			// aapt resource value: 0x7f0a0004
			public const int config_tooltipAnimTime = 0x7f0a0004;
			
			// aapt resource value: 0x7f0a0005
			public const int design_snackbar_text_max_lines = 0x7f0a0005;
			
			// aapt resource value: 0x7f0a0000
			public const int google_play_services_version = 0x7f0a0000;
			
			// aapt resource value: 0x7f0a0008
			public const int hide_password_duration = 0x7f0a0008;
			
			// aapt resource value: 0x7f0a0009
			public const int show_password_duration = 0x7f0a0009;
			
			// aapt resource value: 0x7f0a000a
			public const int status_bar_notification_info_maxnum = 0x7f0a000a;
			
			// aapt resource value: 0x7f0a000b
			public const int swipe_view_actions_button_width = 0x7f0a000b;
			
			static Integer()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer()
			{
			}
		}
		
		public partial class Layout {
			
			public const int execution_instance_edit_form = 0x7f040090;
			
			public const int ActivityStockList = 0x7f040076;
			
			public const int AddTransportTask = 0x7f040077;
			
			public const int AppDialogBase = 0x7f040078;
			
			public const int DialogForm = 0x7f040079;
			
			public const int FormScreen = 0x7f04007a;
			
			public const int FormStockDetailTab = 0x7f04007b;
			
			public const int FormTabLayout = 0x7f04007c;
			
			public const int FormWoEiStepDetail = 0x7f04007d;
			
			public const int FragmentSurvey = 0x7f04007e;
			
			public const int HomeScreenLayout = 0x7f04007f;
			
			public const int MeasurementForm = 0x7f040080;
			
			public const int Object_Overview_Hierarchy = 0x7f040081;
			
			public const int SignatureDialog = 0x7f040082;
			
			public const int SortSelectorDialog = 0x7f040083;
			
			public const int ToastView = 0x7f040084;
			
			public const int ViewContainerWithPager = 0x7f040085;
			
			public const int activity_execution_instance_planning = 0x7f040086;
			
			public const int activity_pager_newwork = 0x7f040087;
			
			public const int aggregate_data_layout = 0x7f040088;
			
			public const int default_form = 0x7f040089;
			
			public const int fragment_newwork = 0x7f04008a;
			
			public const int list_summary_layout = 0x7f04008b;
			
			public const int menu_header = 0x7f04008c;
			
			public const int signature_field = 0x7f04008d;
			
			public const int single_pane_formtab_layout = 0x7f04008e;
			
			public const int summary_list_with_empty_container = 0x7f04008f;
			
			// aapt resource value: 0x7f040000
			public const int abc_action_bar_title_item = 0x7f040000;
			
			// aapt resource value: 0x7f040001
			public const int abc_action_bar_up_container = 0x7f040001;
			
			// aapt resource value: 0x7f040002
			public const int abc_action_bar_view_list_nav_layout = 0x7f040002;
			
			// aapt resource value: 0x7f040003
			public const int abc_action_menu_item_layout = 0x7f040003;
			
			// aapt resource value: 0x7f040004
			public const int abc_action_menu_layout = 0x7f040004;
			
			// aapt resource value: 0x7f040005
			public const int abc_action_mode_bar = 0x7f040005;
			
			// aapt resource value: 0x7f040006
			public const int abc_action_mode_close_item_material = 0x7f040006;
			
			// aapt resource value: 0x7f040007
			public const int abc_activity_chooser_view = 0x7f040007;
			
			// aapt resource value: 0x7f040008
			public const int abc_activity_chooser_view_list_item = 0x7f040008;
			
			// aapt resource value: 0x7f040009
			public const int abc_alert_dialog_button_bar_material = 0x7f040009;
			
			// aapt resource value: 0x7f04000a
			public const int abc_alert_dialog_material = 0x7f04000a;
			
			// aapt resource value: 0x7f04000b
			public const int abc_alert_dialog_title_material = 0x7f04000b;
			
			// aapt resource value: 0x7f04000c
			public const int abc_dialog_title_material = 0x7f04000c;
			
			// aapt resource value: 0x7f04000d
			public const int abc_expanded_menu_layout = 0x7f04000d;
			
			// aapt resource value: 0x7f04000e
			public const int abc_list_menu_item_checkbox = 0x7f04000e;
			
			// aapt resource value: 0x7f04000f
			public const int abc_list_menu_item_icon = 0x7f04000f;
			
			// aapt resource value: 0x7f040010
			public const int abc_list_menu_item_layout = 0x7f040010;
			
			// aapt resource value: 0x7f040011
			public const int abc_list_menu_item_radio = 0x7f040011;
			
			// aapt resource value: 0x7f040012
			public const int abc_popup_menu_header_item_layout = 0x7f040012;
			
			// aapt resource value: 0x7f040013
			public const int abc_popup_menu_item_layout = 0x7f040013;
			
			// aapt resource value: 0x7f040014
			public const int abc_screen_content_include = 0x7f040014;
			
			// aapt resource value: 0x7f040015
			public const int abc_screen_simple = 0x7f040015;
			
			// aapt resource value: 0x7f040016
			public const int abc_screen_simple_overlay_action_mode = 0x7f040016;
			
			// aapt resource value: 0x7f040017
			public const int abc_screen_toolbar = 0x7f040017;
			
			// aapt resource value: 0x7f040018
			public const int abc_search_dropdown_item_icons_2line = 0x7f040018;
			
			// aapt resource value: 0x7f040019
			public const int abc_search_view = 0x7f040019;
			
			// aapt resource value: 0x7f04001a
			public const int abc_select_dialog_material = 0x7f04001a;
			
			// aapt resource value: 0x7f04001b
			public const int about = 0x7f04001b;
			
			// aapt resource value: 0x7f04001c
			public const int ActionBarLayout = 0x7f04001c;
			
			// aapt resource value: 0x7f04001d
			public const int ActionMenu = 0x7f04001d;
			
			// aapt resource value: 0x7f04001e
			public const int activity_w_drawer = 0x7f04001e;
			
			// aapt resource value: 0x7f04001f
			public const int activity_wo_drawer = 0x7f04001f;
			
			// aapt resource value: 0x7f040020
			public const int app_bar = 0x7f040020;
			
			// aapt resource value: 0x7f040021
			public const int app_bar_w_tabs = 0x7f040021;
			
			// aapt resource value: 0x7f040022
			public const int app_info_header = 0x7f040022;
			
			// aapt resource value: 0x7f040023
			public const int BarcodeToolbar = 0x7f040023;
			
			// aapt resource value: 0x7f040024
			public const int ChangePasswordDialog = 0x7f040024;
			
			// aapt resource value: 0x7f040025
			public const int Dashboard = 0x7f040025;
			
			// aapt resource value: 0x7f040026
			public const int DatabaseTables = 0x7f040026;
			
			// aapt resource value: 0x7f040027
			public const int DatabaseTablesCompactLayout = 0x7f040027;
			
			// aapt resource value: 0x7f040028
			public const int DatabaseTablesCompactRow = 0x7f040028;
			
			// aapt resource value: 0x7f040029
			public const int DatabaseTablesRegularLayout = 0x7f040029;
			
			// aapt resource value: 0x7f04002a
			public const int DatabaseTablesRegularRow = 0x7f04002a;
			
			// aapt resource value: 0x7f04002b
			public const int DatabaseTablesRowDetail = 0x7f04002b;
			
			// aapt resource value: 0x7f04002c
			public const int design_bottom_navigation_item = 0x7f04002c;
			
			// aapt resource value: 0x7f04002d
			public const int design_bottom_sheet_dialog = 0x7f04002d;
			
			// aapt resource value: 0x7f04002e
			public const int design_layout_snackbar = 0x7f04002e;
			
			// aapt resource value: 0x7f04002f
			public const int design_layout_snackbar_include = 0x7f04002f;
			
			// aapt resource value: 0x7f040030
			public const int design_layout_tab_icon = 0x7f040030;
			
			// aapt resource value: 0x7f040031
			public const int design_layout_tab_text = 0x7f040031;
			
			// aapt resource value: 0x7f040032
			public const int design_menu_item_action_area = 0x7f040032;
			
			// aapt resource value: 0x7f040033
			public const int design_navigation_item = 0x7f040033;
			
			// aapt resource value: 0x7f040034
			public const int design_navigation_item_header = 0x7f040034;
			
			// aapt resource value: 0x7f040035
			public const int design_navigation_item_separator = 0x7f040035;
			
			// aapt resource value: 0x7f040036
			public const int design_navigation_item_subheader = 0x7f040036;
			
			// aapt resource value: 0x7f040037
			public const int design_navigation_menu = 0x7f040037;
			
			// aapt resource value: 0x7f040038
			public const int design_navigation_menu_item = 0x7f040038;
			
			// aapt resource value: 0x7f040039
			public const int design_text_input_password_icon = 0x7f040039;
			
			// aapt resource value: 0x7f04003a
			public const int designer_item_cell = 0x7f04003a;
			
			// aapt resource value: 0x7f04003b
			public const int DesignerDialog = 0x7f04003b;
			
			// aapt resource value: 0x7f04003c
			public const int DesignerItem = 0x7f04003c;
			
			// aapt resource value: 0x7f04003d
			public const int DialogFragment = 0x7f04003d;
			
			// aapt resource value: 0x7f04003e
			public const int ExecutionInstanceOverview = 0x7f04003e;
			
			// aapt resource value: 0x7f04003f
			public const int FieldControl = 0x7f04003f;
			
			// aapt resource value: 0x7f040040
			public const int FilterableList = 0x7f040040;
			
			// aapt resource value: 0x7f040041
			public const int FilterDialog = 0x7f040041;
			
			// aapt resource value: 0x7f040042
			public const int Form = 0x7f040042;
			
			// aapt resource value: 0x7f040043
			public const int FormFragment = 0x7f040043;
			
			// aapt resource value: 0x7f040044
			public const int FormWithExternalControls = 0x7f040044;
			
			// aapt resource value: 0x7f040045
			public const int GroupViewLayout = 0x7f040045;
			
			// aapt resource value: 0x7f040046
			public const int ItemMultiSelectorDialog = 0x7f040046;
			
			// aapt resource value: 0x7f040047
			public const int ItemSelectorDialog = 0x7f040047;
			
			// aapt resource value: 0x7f040048
			public const int large_text_edit = 0x7f040048;
			
			// aapt resource value: 0x7f040049
			public const int List = 0x7f040049;
			
			// aapt resource value: 0x7f04004a
			public const int Login = 0x7f04004a;
			
			// aapt resource value: 0x7f04004b
			public const int LookupDialog = 0x7f04004b;
			
			// aapt resource value: 0x7f04004c
			public const int MenuListItem = 0x7f04004c;
			
			// aapt resource value: 0x7f04004d
			public const int MenuListSeparator = 0x7f04004d;
			
			// aapt resource value: 0x7f04004e
			public const int nav_drawer_header = 0x7f04004e;
			
			// aapt resource value: 0x7f04004f
			public const int NavDrawerHeader = 0x7f04004f;
			
			// aapt resource value: 0x7f040050
			public const int NewWorkViewPager = 0x7f040050;
			
			// aapt resource value: 0x7f040051
			public const int notification_action = 0x7f040051;
			
			// aapt resource value: 0x7f040052
			public const int notification_action_tombstone = 0x7f040052;
			
			// aapt resource value: 0x7f040053
			public const int notification_media_action = 0x7f040053;
			
			// aapt resource value: 0x7f040054
			public const int notification_media_cancel_action = 0x7f040054;
			
			// aapt resource value: 0x7f040055
			public const int notification_template_big_media = 0x7f040055;
			
			// aapt resource value: 0x7f040056
			public const int notification_template_big_media_custom = 0x7f040056;
			
			// aapt resource value: 0x7f040057
			public const int notification_template_big_media_narrow = 0x7f040057;
			
			// aapt resource value: 0x7f040058
			public const int notification_template_big_media_narrow_custom = 0x7f040058;
			
			// aapt resource value: 0x7f040059
			public const int notification_template_custom_big = 0x7f040059;
			
			// aapt resource value: 0x7f04005a
			public const int notification_template_icon_group = 0x7f04005a;
			
			// aapt resource value: 0x7f04005b
			public const int notification_template_lines_media = 0x7f04005b;
			
			// aapt resource value: 0x7f04005c
			public const int notification_template_media = 0x7f04005c;
			
			// aapt resource value: 0x7f04005d
			public const int notification_template_media_custom = 0x7f04005d;
			
			// aapt resource value: 0x7f04005e
			public const int notification_template_part_chronometer = 0x7f04005e;
			
			// aapt resource value: 0x7f04005f
			public const int notification_template_part_time = 0x7f04005f;
			
			// aapt resource value: 0x7f040060
			public const int ObjectStructureView = 0x7f040060;
			
			// aapt resource value: 0x7f040061
			public const int ObjListFragmentLayout = 0x7f040061;
			
			// aapt resource value: 0x7f040062
			public const int OfflinePinCodeDialog = 0x7f040062;
			
			// aapt resource value: 0x7f040063
			public const int Reportin = 0x7f040063;
			
			// aapt resource value: 0x7f040064
			public const int select_dialog_item_material = 0x7f040064;
			
			// aapt resource value: 0x7f040065
			public const int select_dialog_multichoice_material = 0x7f040065;
			
			// aapt resource value: 0x7f040066
			public const int select_dialog_singlechoice_material = 0x7f040066;
			
			// aapt resource value: 0x7f040067
			public const int ServiceOptionsDialog = 0x7f040067;
			
			// aapt resource value: 0x7f040068
			public const int settings = 0x7f040068;
			
			// aapt resource value: 0x7f040069
			public const int Signature = 0x7f040069;
			
			// aapt resource value: 0x7f04006a
			public const int support_simple_spinner_dropdown_item = 0x7f04006a;
			
			// aapt resource value: 0x7f04006b
			public const int Survey = 0x7f04006b;
			
			// aapt resource value: 0x7f04006c
			public const int swipe_row = 0x7f04006c;
			
			// aapt resource value: 0x7f04006d
			public const int SyncMonitorStatus = 0x7f04006d;
			
			// aapt resource value: 0x7f04006e
			public const int SyncMonitorTransactions = 0x7f04006e;
			
			// aapt resource value: 0x7f04006f
			public const int tab_bar = 0x7f04006f;
			
			// aapt resource value: 0x7f040070
			public const int tab_switcher = 0x7f040070;
			
			// aapt resource value: 0x7f040071
			public const int TokenLayout = 0x7f040071;
			
			// aapt resource value: 0x7f040072
			public const int tooltip = 0x7f040072;
			
			// aapt resource value: 0x7f040073
			public const int TransactionEditor = 0x7f040073;
			
			// aapt resource value: 0x7f040074
			public const int zxingscanneractivitylayout = 0x7f040074;
			
			// aapt resource value: 0x7f040075
			public const int zxingscannerfragmentlayout = 0x7f040075;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7f030000
			public const int ic_detailicon = 0x7f030000;
			
			// aapt resource value: 0x7f030001
			public const int ic_functionalpart = 0x7f030001;
			
			// aapt resource value: 0x7f030002
			public const int ic_launcher = 0x7f030002;
			
			// aapt resource value: 0x7f030003
			public const int ic_serialpart = 0x7f030003;
			
			static Mipmap()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap()
			{
			}
		}
		
		public partial class Raw {
			
			// aapt resource value: 0x7f080000
			public const int beep = 0x7f080000;
			
			// aapt resource value: 0x7f080001
			public const int camera_swap_icon = 0x7f080001;
			
			// aapt resource value: 0x7f080002
			public const int camera_swap_icon_pressed = 0x7f080002;
			
			// aapt resource value: 0x7f080003
			public const int flashlight_turn_off_icon = 0x7f080003;
			
			// aapt resource value: 0x7f080004
			public const int flashlight_turn_off_icon_pressed = 0x7f080004;
			
			// aapt resource value: 0x7f080005
			public const int flashlight_turn_on_icon = 0x7f080005;
			
			// aapt resource value: 0x7f080006
			public const int flashlight_turn_on_icon_pressed = 0x7f080006;
			
			// aapt resource value: 0x7f080007
			public const int ic_btn_search = 0x7f080007;
			
			// aapt resource value: 0x7f080008
			public const int ocr_turn_off_icon = 0x7f080008;
			
			// aapt resource value: 0x7f080009
			public const int ocr_turn_on_icon = 0x7f080009;
			
			// aapt resource value: 0x7f08000a
			public const int scan_line_blue = 0x7f08000a;
			
			// aapt resource value: 0x7f08000b
			public const int scan_line_white = 0x7f08000b;
			
			// aapt resource value: 0x7f08000c
			public const int evsanix_logo = 0x7f08000c;
			
			// aapt resource value: 0x7f08000d
			public const int evsanix_logo2x = 0x7f08000d;
			
			// aapt resource value: 0x7f08000e
			public const int evsanix_logo3x = 0x7f08000e;
			
			// aapt resource value: 0x7f08000f
			public const int evsanix_tracking_logo = 0x7f08000f;
			
			// aapt resource value: 0x7f080010
			public const int evsanix_tracking_logo2x = 0x7f080010;
			
			// aapt resource value: 0x7f080011
			public const int evsanix_tracking_logo3x = 0x7f080011;
			
			// aapt resource value: 0x7f080012
			public const int tracking_beep = 0x7f080012;
			
			static Raw()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw()
			{
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f090035
			public const int ApplicationName = 0x7f090035;
			
			// aapt resource value: 0x7f090037
			public const int CloseDrawer = 0x7f090037;
			
			// aapt resource value: 0x7f090034
			public const int Hello = 0x7f090034;
			
			// aapt resource value: 0x7f090036
			public const int OpenDrawer = 0x7f090036;
			
			// aapt resource value: 0x7f090009
			public const int abc_action_bar_home_description = 0x7f090009;
			
			// aapt resource value: 0x7f09000a
			public const int abc_action_bar_home_description_format = 0x7f09000a;
			
			// aapt resource value: 0x7f09000b
			public const int abc_action_bar_home_subtitle_description_format = 0x7f09000b;
			
			// aapt resource value: 0x7f09000c
			public const int abc_action_bar_up_description = 0x7f09000c;
			
			// aapt resource value: 0x7f09000d
			public const int abc_action_menu_overflow_description = 0x7f09000d;
			
			// aapt resource value: 0x7f09000e
			public const int abc_action_mode_done = 0x7f09000e;
			
			// aapt resource value: 0x7f09000f
			public const int abc_activity_chooser_view_see_all = 0x7f09000f;
			
			// aapt resource value: 0x7f090010
			public const int abc_activitychooserview_choose_application = 0x7f090010;
			
			// aapt resource value: 0x7f090011
			public const int abc_capital_off = 0x7f090011;
			
			// aapt resource value: 0x7f090012
			public const int abc_capital_on = 0x7f090012;
			
			// aapt resource value: 0x7f09001e
			public const int abc_font_family_body_1_material = 0x7f09001e;
			
			// aapt resource value: 0x7f09001f
			public const int abc_font_family_body_2_material = 0x7f09001f;
			
			// aapt resource value: 0x7f090020
			public const int abc_font_family_button_material = 0x7f090020;
			
			// aapt resource value: 0x7f090021
			public const int abc_font_family_caption_material = 0x7f090021;
			
			// aapt resource value: 0x7f090022
			public const int abc_font_family_display_1_material = 0x7f090022;
			
			// aapt resource value: 0x7f090023
			public const int abc_font_family_display_2_material = 0x7f090023;
			
			// aapt resource value: 0x7f090024
			public const int abc_font_family_display_3_material = 0x7f090024;
			
			// aapt resource value: 0x7f090025
			public const int abc_font_family_display_4_material = 0x7f090025;
			
			// aapt resource value: 0x7f090026
			public const int abc_font_family_headline_material = 0x7f090026;
			
			// aapt resource value: 0x7f090027
			public const int abc_font_family_menu_material = 0x7f090027;
			
			// aapt resource value: 0x7f090028
			public const int abc_font_family_subhead_material = 0x7f090028;
			
			// aapt resource value: 0x7f090029
			public const int abc_font_family_title_material = 0x7f090029;
			
			// aapt resource value: 0x7f090013
			public const int abc_search_hint = 0x7f090013;
			
			// aapt resource value: 0x7f090014
			public const int abc_searchview_description_clear = 0x7f090014;
			
			// aapt resource value: 0x7f090015
			public const int abc_searchview_description_query = 0x7f090015;
			
			// aapt resource value: 0x7f090016
			public const int abc_searchview_description_search = 0x7f090016;
			
			// aapt resource value: 0x7f090017
			public const int abc_searchview_description_submit = 0x7f090017;
			
			// aapt resource value: 0x7f090018
			public const int abc_searchview_description_voice = 0x7f090018;
			
			// aapt resource value: 0x7f090019
			public const int abc_shareactionprovider_share_with = 0x7f090019;
			
			// aapt resource value: 0x7f09001a
			public const int abc_shareactionprovider_share_with_application = 0x7f09001a;
			
			// aapt resource value: 0x7f09001b
			public const int abc_toolbar_collapse_description = 0x7f09001b;
			
			// aapt resource value: 0x7f090032
			public const int app_name = 0x7f090032;
			
			// aapt resource value: 0x7f09002a
			public const int appbar_scrolling_view_behavior = 0x7f09002a;
			
			// aapt resource value: 0x7f09002b
			public const int bottom_sheet_behavior = 0x7f09002b;
			
			// aapt resource value: 0x7f09002c
			public const int character_counter_pattern = 0x7f09002c;
			
			// aapt resource value: 0x7f090007
			public const int common_google_play_services_unknown_issue = 0x7f090007;
			
			// aapt resource value: 0x7f090002
			public const int default_web_client_id = 0x7f090002;
			
			// aapt resource value: 0x7f090008
			public const int fcm_fallback_notification_channel_label = 0x7f090008;
			
			// aapt resource value: 0x7f090003
			public const int firebase_database_url = 0x7f090003;
			
			// aapt resource value: 0x7f090000
			public const int gcm_defaultSenderId = 0x7f090000;
			
			// aapt resource value: 0x7f090004
			public const int google_api_key = 0x7f090004;
			
			// aapt resource value: 0x7f090001
			public const int google_app_id = 0x7f090001;
			
			// aapt resource value: 0x7f090005
			public const int google_crash_reporting_api_key = 0x7f090005;
			
			// aapt resource value: 0x7f090006
			public const int google_storage_bucket = 0x7f090006;
			
			// aapt resource value: 0x7f090038
			public const int library_name = 0x7f090038;
			
			// aapt resource value: 0x7f09002d
			public const int password_toggle_content_description = 0x7f09002d;
			
			// aapt resource value: 0x7f09002e
			public const int path_password_eye = 0x7f09002e;
			
			// aapt resource value: 0x7f09002f
			public const int path_password_eye_mask_strike_through = 0x7f09002f;
			
			// aapt resource value: 0x7f090030
			public const int path_password_eye_mask_visible = 0x7f090030;
			
			// aapt resource value: 0x7f090031
			public const int path_password_strike_through = 0x7f090031;
			
			// aapt resource value: 0x7f09001c
			public const int search_menu_title = 0x7f09001c;
			
			// aapt resource value: 0x7f09001d
			public const int status_bar_notification_info_overflow = 0x7f09001d;
			
			// aapt resource value: 0x7f090033
			public const int version = 0x7f090033;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
