/*
 * Named SQL parameter that stores both the bare id and the prolog-prefixed name, using
 * SQLiteBuilder.Instance.ParameterProlog, alongside its type code, enumeration and value index.
 */
using WelriVio.Utility;
using System;
using TypeCode = WelriVio.Utility.TypeCode;

namespace WelriVio.Database.SQLite
{
   internal class SQLiteParameter : DbParameter
   {
      #region Private fields

      private string m_id;

      private string m_name;

      private TypeCode m_code;

      private IMetaEnumeration m_enumeration;

      private int m_index;

      #endregion

      #region Constructors

      internal SQLiteParameter(string id, TypeCode valueCode, IMetaEnumeration enumeration, int valueIndex)
      {
         // Empty ids are rejected too, with ArgumentNullException.
         if (string.IsNullOrEmpty(id))
            throw new ArgumentNullException("id");
         var prolog = SQLiteBuilder.Instance.ParameterProlog;
         // With no prolog, Id and Name are both the given id.
         if (string.IsNullOrEmpty(prolog))
         {
            m_id = id;
            m_name = id;
         }
         else if (id.StartsWith(prolog, StringComparison.OrdinalIgnoreCase))
         {
            // For prolog P, "Pname" gives Id "name" and Name "Pname"; the prefix test ignores
            // case, so Name keeps the caller's casing; an id equal to P alone leaves no name and
            // throws.
            if (id.Length == prolog.Length)
               throw new ArgumentOutOfRangeException("id");
            m_id = id.Substring(prolog.Length);
            m_name = id;
         }
         else
         {
            // An unprefixed "name" gives Id "name" and Name "Pname".
            m_id = id;
            m_name = prolog + id;
         }
         m_code = valueCode;
         m_enumeration = enumeration;
         m_index = valueIndex;
      }

      #endregion

      #region Override DbParameter

      public override string Name
      {
         get { return m_name; }
      }

      public override string Id
      {
         get { return m_id; }
      }

      public override TypeCode ValueCode
      {
         get { return m_code; }
      }

      public override int ValueIndex
      {
         get { return m_index; }
      }

      public override IMetaEnumeration Enumeration
      {
         get { return m_enumeration; }
      }

      #endregion
   }
}
