/*
 * Relation kinds; Association and ObjRef alias Reference and ObjectConnection.
 */
namespace WelriVio.Database
{
   public enum RelationType
   {
      Reference,
      ObjectConnection,
      Association = Reference,
      ObjRef = ObjectConnection,
   }
}
