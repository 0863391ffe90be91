// Stand-in for Android.Resource (the platform's own resource ids) and the platform strings the stand-in knows.
namespace Android
{
	public sealed partial class Resource
	{
		public static class Id
		{
			public const int Content = 0x01020002;
			public const int Home = 0x0102002c;
			public const int Text1 = 0x01020014;
			public const int List = 0x0102000a;
			public const int Title = 0x01020016;
			public const int Message = 0x0102000b;
			public const int Button1 = 0x01020019;
			public const int Button2 = 0x0102001a;
			public const int Button3 = 0x0102001b;
			public const int Cut = 0x01020020;
			public const int Paste = 0x01020022;
			public const int PasteAsPlainText = 0x01020031;
		}

		public static class Layout
		{
			public const int SimpleListItem1 = 0x01090003;
			public const int SimpleSpinnerItem = 0x01090008;
			public const int SimpleSpinnerDropDownItem = 0x01090009;
			public const int SimpleDropDownItem1Line = 0x0109000a;
			public const int SimpleListItemSingleChoice = 0x01090010;
			public const int SimpleListItemMultipleChoice = 0x01090011;
		}

		public static class Attribute
		{
			public const int TextColorSecondary = 0x01010038;
			public const int StateEnabled = 0x0101009e;
			public const int StatePressed = 0x010100a7;
			public const int PaddingLeft = 0x010100d6;
			public const int PaddingTop = 0x010100d7;
			public const int PaddingRight = 0x010100d8;
			public const int PaddingBottom = 0x010100d9;
			public const int LayoutMargin = 0x010100f6;
			public const int ProgressBarStyleHorizontal = 0x01010078;
			public const int ListDivider = 0x01010214;
		}

		public static class Color
		{
			public const int Transparent = 0x0106000d;
			public const int White = 0x0106000b;
			public const int Black = 0x0106000c;
		}

		public static class Style
		{
			public const int ThemeNoTitleBar = 0x01030006;
			public const int ThemeLightNoTitleBar = 0x0103000c;
			public const int ThemeBlackNoTitleBarFullscreen = 0x01030009;
		}

		public static class String
		{
			public const int Ok = 0x0104000a;
			public const int Cancel = 0x01040000;
			public const int Yes = 0x01040013;
			public const int No = 0x01040009;

			/// <summary>
			/// Real platform strings are localized resources, but here each of the four known names
			/// gives fixed English text, and any other name comes back as given.
			/// </summary>
			internal static string Text(string name)
			{
				switch (name)
				{
					case nameof(Ok): return "OK";
					case nameof(Cancel): return "Cancel";
					case nameof(Yes): return "Yes";
					case nameof(No): return "No";
					default: return name;
				}
			}
		}
	}
}
