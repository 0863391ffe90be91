namespace WelriVio.Database
{
   /// <summary>
   /// Contract of information regarding a local enumeration
   /// </summary>
   public interface IMetaEnumValue
   {
      /// <summary>
      /// Maps a server value to its local value and display name.
      /// </summary>
      string ServerValue { get; }
      string DisplayName { get; }
      object LocalValue { get; }
      bool ClientOnly { get; }
   }
}
