// The resource ids of this project's layouts, strings and drawables (Resources/), named as the code uses them.
namespace WelriVio.RemoteAssistance
{
	public partial class Resource
	{
		public partial class Color
		{
			/// <summary>
			/// Each group's ids share one upper half, 0x7f73 for Color here, and count up from 1 in
			/// the low half.
			/// </summary>
			public const int WeltadorWhite = 0x7f730001;
		}

		public partial class Id
		{
			/// <summary>
			/// Id values run 0x7f750001 to 0x7f75000e with no gaps, assigned in alphabetical order
			/// of the names.
			/// </summary>
			public const int accept_call_button = 0x7f750001;
			public const int call_image = 0x7f750002;
			public const int caller_id = 0x7f750003;
			public const int caller_id_incoming_call = 0x7f750004;
			public const int caller_id_ongoing_call = 0x7f750005;
			public const int caller_name = 0x7f750006;
			public const int caller_name_incoming_call = 0x7f750007;
			public const int caller_name_ongoing_call = 0x7f750008;
			public const int calling_label = 0x7f750009;
			public const int decline_call_button = 0x7f75000a;
			public const int end_call_button = 0x7f75000b;
			public const int ignore_call_button = 0x7f75000c;
			public const int incoming_call = 0x7f75000d;
			public const int incoming_call_image = 0x7f75000e;
		}

		public partial class Layout
		{
			/// <summary>
			/// The three call screens share the 0x7f77 upper half and differ only in the low
			/// number, 1 to 3.
			/// </summary>
			public const int IncomingCallScreen = 0x7f770001;
			public const int OngoingCallScreen = 0x7f770002;
			public const int OutgoingCallScreen = 0x7f770003;
		}
	}
}
