/*
 * Reads and writes a row's member values by metadata member.
 */
namespace WelriVio.Database
{
   public interface IFastMemberAccess
   {
      object GetMemberValue( IMetaDataMember member );
      void SetMemberValue( IMetaDataMember member, object value );
   }
}
