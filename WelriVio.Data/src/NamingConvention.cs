/*
 * Casing and separator styles a name can be written in.
 */
namespace WelriVio.Data
{
   public enum NamingConvention
   {
	  UpperCaseUnderscore,
	  UpperCase,
	  TitleCaseUnderscore,
	  TitleCase,
	  TitleCaseSpace,
	  LowerCaseUnderscore,
	  LowerCase,
	  CamelCase,
	  PascalCase
   }
}
