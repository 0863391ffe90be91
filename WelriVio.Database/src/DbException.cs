using System;

namespace WelriVio.Database
{
   /// <summary>
   /// Raised by the database layer; ExceptionType tells callers which failure it was.
   /// </summary>
   public class DbException : Exception
   {
      public DbException(string message, Exception inner)
         : base(message, inner)
      {
      }

      public DbException(string message, Exception inner, DbExceptionType exceptionType)
         : base(message, inner)
      {
         ExceptionType = exceptionType;
      }

      public DbExceptionType ExceptionType { get; protected set; }
   }
}
