namespace WelriVio.Database
{
   public interface IAccessValue
   {
      /// <summary>
      /// The result says whether a value was found; C# ensures value is assigned either way.
      /// </summary>
      bool GetValue( IMetaDataMember member, object row, out object value );
      bool AlwaysFound { get; }
      // Read only implementations cannot set a value
      bool ReadOnly { get; }
      // This throws an exception if the member is read only set
      void SetValue( IMetaDataMember member, object row, object value );
   }
}
