/*
 * Database exception carrying a SQLite result code: the five shorter constructors forward to the
 * full one, defaulting the code to SQLITE_ERROR, and WriteAttributes exposes the code as an XML
 * attribute.
 */
using WelriVio.Utility;
using SQLitePCL;
using System;
using System.Data.Common;
using System.Globalization;
using System.Xml;

namespace WelriVio.Database.SQLite
{
   public class SQLiteException : DbException, IWriteAttributes
   {
      public SQLiteException() :
         this(raw.SQLITE_ERROR, null, null)
      {
      }

      public SQLiteException(string message) :
         this(raw.SQLITE_ERROR, message, null)
      {
      }

      public SQLiteException(string message, Exception inner) :
         this(raw.SQLITE_ERROR, message, inner)
      {
      }

      public SQLiteException(int r) :
         this(r, null, null)
      {
      }

      public SQLiteException(int r, string message) :
        this(r, message, null)
      {
      }

      public SQLiteException(int r, string message, Exception inner) :
         base(message, inner)
      {
         Result = r;
         const string notNull = "NOT NULL constraint failed: ";
         // A message such as "NOT NULL constraint failed: T.C" marks the error as Mandatory; other
         // messages leave ExceptionType unchanged.
         if (message != null && message.StartsWith(notNull))
            ExceptionType = DbExceptionType.Mandatory;
      }

      public int Result
      {
         get;
         private set;
      }

      public void WriteAttributes(XmlWriter writer)
      {
         // A null writer is ignored; the code is written in invariant-culture digits.
         if (writer != null)
            writer.WriteAttributeString("result", Result.ToString(CultureInfo.InvariantCulture));
      }
   }
}
