namespace WelriVio.Localization;
public class XamlStrings : Strings
{
   public XamlStrings() : base()
   {
   }
   /// <summary>
   /// Every instance returns the same static Strings, not itself.
   /// </summary>
   public Strings Loc { get { return _loc;}}
   /// <summary>
   /// Shared by all XamlStrings instances.
   /// </summary>
   private static Strings _loc = new Strings();
}
