using WelriVio.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace WelriVio.Database
{
   #region Sql Queries and Updates

   // The implementation of the Where class
   /// <summary>
   /// A where element into a where clause
   /// </summary>
   public abstract class WhereElement : IWhereElement
   {
      #region Construction
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereDetail Create<T>( EOperand operand, ITypedColumnSpec column,
                                            EComparisonMethod comparison, T value, int valueIndex, string tableAlias )
      {
         // Check for a null value
         if( column == null ) 
            return null;

         // Create the element
         else
            return new WhereDetail( operand, column.ColumnName, column.ColumnType, comparison, value, valueIndex, tableAlias );
      }
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereDetail Create<T>( EOperand operand, ITypedColumnSpec column,
                                            EComparisonMethod comparison, T value, int valueIndex )
      {
         // Create the element
         return Create( operand, column, comparison, value, valueIndex, null );
      }
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereDetail Create<T>( EOperand operand, ITypedColumnSpec column,
                                            EComparisonMethod comparison, T value )
      {
         // Create the element
         return Create( operand, column, comparison, value, -1, null );
      }
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereBaseTyped CreateN<T>( EOperand operand, ITypedColumnSpec column,
                                            EComparisonMethod comparison, IEnumerable<T> values, int startValueIndex, string tableAlias )
      {
         // CreateN returns null when the column is null or there are no values. One value gives a
         // plain WhereDetail rather than a one-item list, and two or more give a WhereNDetail. For
         // example, {3, 7} with start index 2 gives a list, while {3} gives a WhereDetail with
         // value 3 and index 2.
         IWhereBaseTyped rv = null;

         // Check for a null value
         if( column != null )
         {
            // Check how many values there are
            int count = 0;
            // A null sequence counts as empty, so the result is null just as with no values.
            // Count() walks the sequence, and Single() or a later WriteSql walks it again.
            if( values != null )
               count = values.Count();

            // Check which sort of element to use
            if( count > 1 )
               rv = new WhereNDetail( operand, column.ColumnName, column.ColumnType, comparison, values, startValueIndex, tableAlias );

            else if( count == 1 )
               rv = new WhereDetail( operand, column.ColumnName, column.ColumnType, comparison, values.Single(), startValueIndex, tableAlias );
         }
               
         // Return the answer
         return rv;
      }
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereBaseTyped CreateN<T>( EOperand operand, ITypedColumnSpec column,
                                                EComparisonMethod comparison, IEnumerable<T> values, int startValueIndex )
      {
         // Create the element
         return CreateN( operand, column, comparison, values, startValueIndex, null );
      }
      /// <summary>
      /// Where detail constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="column">The column specifier (must contain the name at least)</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="value">The comparison value</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereBaseTyped CreateN<T>( EOperand operand, ITypedColumnSpec column,
                                                EComparisonMethod comparison, IEnumerable<T> values )
      {
         // Create the element
         return CreateN( operand, column, comparison, values, -1, null );
      }
      /// <summary>
      /// Where expression constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="expression">The expression itself</param>
      /// <returns></returns>
      public static IWhereElement Create( EOperand operand, ISqlExpression expression )
      {
         // Check for a null spec
         if( expression == null )
            return null;

         // Otherwise create a raw where
         else
            return new WhereExpression( operand, expression );
      }
      /// <summary>
      /// Where push bracket constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereElement CreatePushBracket( EOperand operand )
      {
         // Create the element
         return new WherePushBracket( operand );
      }
      /// <summary>
      /// Where pop bracket constructor
      /// </summary>
      /// <returns>The constructed RawWhere object</returns>
      public static IWhereElement CreatePopBracket()
      {
         // Create the element
         return new WherePopBracket();
      }
      /// <summary>
      /// Where nested constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="columnName">The name of the column</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="nestedSelect">The nested select statement</param>
      /// <param name="tableAlias">The table alias to use for qualifying the column names (usually null!)</param>
      /// <returns></returns>
      public static IWhereNNested CreateNNested( EOperand operand, string columnName,
                                                 EComparisonMethod comparison, ISelectSpec nestedSelect, string tableAlias )
      {
         // Check for a null spec
         if( String.IsNullOrEmpty( columnName ) ||
             nestedSelect == null || nestedSelect.Columns == null ||
             nestedSelect.Columns.Count( x => x != null ) != 1 )
            return null;

         // Otherwise create a nested where
         else
            return new WhereNNested( operand, columnName, comparison, nestedSelect, tableAlias );
         
      }
      /// <summary>
      /// Where nested constructor
      /// </summary>
      /// <param name="operand">The binding operator, one of And, Or or None</param>
      /// <param name="columnName">The name of the column</param>
      /// <param name="comparison">The comparison operator</param>
      /// <param name="nestedSelect">The nested select statement</param>
      /// <returns></returns>
      public static IWhereNNested CreateNNested( EOperand operand, string columnName,
                                                 EComparisonMethod comparison, ISelectSpec nestedSelect )
      {
         // Create the element
         return CreateNNested( operand, columnName, comparison, nestedSelect, null );
      }

      // The various implementations or simpler constructors
      public static IWhereBool CreateBool( EOperand operand, string columnName,
                                           EComparisonMethod comparison, bool value, string tableAlias )
      {
         // An empty or null column name gives null, not an element, so callers must handle a null
         // result.
         if( String.IsNullOrEmpty( columnName ) )
            return null;
         else
            return new WhereBool( operand, columnName, comparison, value, tableAlias );
      }
      /// <summary>
      /// Same as the overload with an alias, but passes a null table alias.
      /// </summary>
      public static IWhereBool CreateBool( EOperand operand, string columnName, EComparisonMethod comparison, bool value )
      {
         return CreateBool( operand, columnName, comparison, value, null );
      }
      public static IWhereInt CreateInt( EOperand operand, string columnName,
                                           EComparisonMethod comparison, int value, string tableAlias )
      {
         // An empty or null column name gives null, not an element.
         if( String.IsNullOrEmpty( columnName ) )
            return null;
         else
            return new WhereInt( operand, columnName, comparison, value, tableAlias );
      }
      /// <summary>
      /// Same as the overload with an alias, but passes a null table alias.
      /// </summary>
      public static IWhereInt CreateInt( EOperand operand, string columnName, EComparisonMethod comparison, int value )
      {
         return CreateInt( operand, columnName, comparison, value, null );
      }
      public static IWhereLong CreateLong( EOperand operand, string columnName,
                                           EComparisonMethod comparison, long value, string tableAlias )
      {
         // An empty or null column name gives null, not an element.
         if( String.IsNullOrEmpty( columnName ) )
            return null;
         else
            return new WhereLong( operand, columnName, comparison, value, tableAlias );
      }
      /// <summary>
      /// Same as the overload with an alias, but passes a null table alias.
      /// </summary>
      public static IWhereLong CreateLong( EOperand operand, string columnName, EComparisonMethod comparison, long value )
      {
         return CreateLong( operand, columnName, comparison, value, null );
      }

      #endregion

      #region Overrides
      /// <summary>
      /// Kind lets consumers tell the concrete element apart and cast to its interface, e.g.
      /// WhereInt to IWhereInt.
      /// </summary>
      public abstract EWhereElement Kind { get; }
      /// <summary>
      /// Operand binds this element to the one before it. None of the WriteSql overrides here write
      /// it, so whoever writes the clause must.
      /// </summary>
      public abstract EOperand Operand { get; }
      /// <summary>
      /// Each override appends to sb and writes nothing for a part whose sb or builder is null.
      /// </summary>
      public abstract void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode );
      #endregion

      // Class for just output popping a bracket
      protected class WherePopBracket : WhereElement
      {
         #region Construction
         /// <summary>
         /// A closing bracket binds to nothing, so its Operand is always None.
         /// </summary>
         public WherePopBracket() { }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.PopBracket; } }
         public override EOperand Operand { get { return EOperand.None; } }
         /// <summary>
         /// Nothing here checks that push and pop elements pair up; the order of elements in the
         /// list must balance them.
         /// </summary>
         public override void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode )
         {
            // If everything is valid then just write it out
            if( sb != null && builder != null )
               sb.Append( builder.CloseBracket );
         }
         #endregion
      }

      // Class for output pushing a bracket
      protected class WherePushBracket : WhereElement
      {
         // Member variables
         private EOperand m_operand;
         
         #region Construction
         /// <summary>
         /// The operand binds the whole bracketed group to what precedes it, e.g. And ( a Or b ).
         /// </summary>
         public WherePushBracket( EOperand operand ) { m_operand = operand; }
         #endregion

         #region Overrides
         public override EOperand Operand { get { return m_operand; } }
         public override EWhereElement Kind { get { return EWhereElement.PushBracket; } }
         public override void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode )
         {
            // If everything is valid then just write it out
            if( sb != null && builder != null )
               sb.Append( builder.OpenBracket );
         }
         #endregion
      }

      // Base class for the simple where elements
      protected abstract class WhereBase : WherePushBracket, IWhereBase
      {
         #region Construction
         /// <summary>
         /// Derives from WherePushBracket to reuse its operand storage. Every concrete subclass
         /// here overrides Kind, so none reports PushBracket.
         /// </summary>
         protected WhereBase( EOperand operand, string columnName,
                              EComparisonMethod comparison, string tableAlias )
            : base( operand )
         {
            ColumnName = columnName;
            Comparer = comparison;
            TableAlias = tableAlias;
         }
         #endregion

         #region Accessors
         public EComparisonMethod Comparer { get; private set; }
         public string ColumnName { get; private set; }
         public string TableAlias { get; private set; }
         #endregion

         #region Overrides
         /// <summary>
         /// Only WhereElement mode writes the comparison and value. Every other mode writes just
         /// the qualified column, and nothing at all if builder is null.
         /// </summary>
         public override void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode )
         {
            // Check for a normal where clause
            if( mode == SqlWriteMode.WhereElement )
               WriteSqlWhere( sb, info, builder );

            // Otherwise just write a simple column
            else if( builder != null )
               builder.WriteColumn( sb, TableAlias, ColumnName );
         }
         #endregion

         #region Inheritable Methods
         /// <summary>
         /// Subclasses write the column, then the comparison, then the value, and must cope with
         /// null arguments as the helpers below do.
         /// </summary>
         protected abstract void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder );
         /// <summary>
         /// Only builder is checked here; sb is passed on to the builder as it is.
         /// </summary>
         protected void WriteColumn( StringBuilder sb, SqlBuilder builder )
         {
            // Switch on the null-ness of the parameters
            if( builder != null )
               builder.WriteColumn( sb, TableAlias, ColumnName );
         }
         /// <summary>
         /// The builder maps Comparer to its operator text.
         /// </summary>
         protected void WriteComparison( StringBuilder sb, SqlBuilder builder )
         {
            // Switch on the null-ness of the parameters
            if( sb != null && builder != null )
               sb.Append( builder.ComparisonText( Comparer ) );
         }
         #endregion
      }

      // Base class for where elements that are typed
      protected abstract class WhereBaseTyped : WhereBase, IWhereBaseTyped
      {
         #region Construction
         protected WhereBaseTyped( EOperand operand, string columnName, Type columnType,
                                   EComparisonMethod comparison, string tableAlias )
            : base( operand, columnName, comparison, tableAlias )
         {
            ColumnType = columnType;
         }
         #endregion

         #region Accessors
         public Type ColumnType { get; private set; }
         #endregion
      }

      // Class for a boolean comparison type where element
      protected class WhereBool : WhereBaseTyped, IWhereBool
      {
         #region Construction
         public WhereBool( EOperand operand, string columnName,
                           EComparisonMethod comparison, bool value, string tableAlias )
            : base( operand, columnName, typeof( bool ), comparison, tableAlias )
         {
            Value = value;
         }
         #endregion

         #region Accessors
         public bool Value { get; private set; }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.WhereBool; } }
         #endregion

         #region Inheritable Members
         /// <summary>
         /// The value goes into the SQL as the builder's true or false literal, not as a parameter.
         /// </summary>
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the value
            WriteColumn( sb, builder );
            // The column is always written before the comparison, and the value follows it.
            WriteComparison( sb, builder );
            if( sb != null && builder != null )
               sb.Append( Value ? builder.TrueLiteral : builder.FalseLiteral );
         }
         #endregion
      }

      // Class for a int comparison type where element
      protected class WhereInt : WhereBaseTyped, IWhereInt
      {
         #region Construction
         public WhereInt( EOperand operand, string columnName,
                          EComparisonMethod comparison, int value, string tableAlias )
            : base( operand, columnName, typeof( int ), comparison, tableAlias )
         {
            Value = value;
         }
         #endregion

         #region Accessors
         public int Value { get; private set; }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.WhereInt; } }
         #endregion

         #region Inheritable Members
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the value
            WriteColumn( sb, builder );
            WriteComparison( sb, builder );
            // The number is written inline as text rather than as a parameter, so only sb needs
            // checking.
            if( sb != null )
               sb.Append( ObjectConverter.ToString( Value ) );
         }
         #endregion
      }

      // Class for a long comparison type where element
      protected class WhereLong : WhereBaseTyped, IWhereLong
      {
         #region Construction
         public WhereLong( EOperand operand, string columnName,
                           EComparisonMethod comparison, long value, string tableAlias )
            : base( operand, columnName, typeof( int ), comparison, tableAlias )
         {
            Value = value;
         }
         #endregion

         #region Accessors
         public long Value { get; private set; }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.WhereLong; } }
         #endregion

         #region Inheritable Members
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the column
            WriteColumn( sb, builder );
            WriteComparison( sb, builder );
            // Written inline as text rather than as a parameter, as in WhereInt.
            if( sb != null )
               sb.Append( ObjectConverter.ToString( Value ) );
         }
         #endregion
      }

      // Internal class to store where details
      protected class WhereDetail : WhereBaseTyped, IWhereDetail
      {
         #region Construction
         /// <summary>
         /// Value is stored as object, so a value type passed through Create&lt;T&gt; is boxed
         /// here.
         /// </summary>
         public WhereDetail( EOperand operand, string columnName, Type columnType,
                             EComparisonMethod comparison, object value, int valueIndex, string tableAlias )
            : base( operand, columnName, columnType, comparison, tableAlias )
         {
            Value = value;;
            // A ValueIndex of -1 means no fixed parameter index; the overloads without an index
            // pass -1.
            ValueIndex = valueIndex;
         }
         #endregion

         #region Accessors
         public object Value { get; private set; }
         public int ValueIndex { get; private set; }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.Where; } }
         #endregion
         #region Members
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the element if the required arguements are there
            WriteColumn( sb, builder );
            // The column is written before this check, so with a null info the output ends after
            // the column name. A value the builder treats as null uses NullComparisonText and
            // writes no parameter, since an ordinary comparison with SQL NULL is never true.
            if( sb != null && builder != null && info != null )
            {
               // Check for a null comparison
               if( builder.ValueIsNull( ColumnType, Value ) )
                  sb.Append( builder.NullComparisonText( Comparer ) );

               // Otherwise output the comparison and value
               else
               {
                  WriteComparison( sb, builder );
                  // ColumnType goes with the value so the statement info can type the parameter.
                  info.WriteParameter( sb, ColumnType, Value, ValueIndex );
               }
            }
         }

         /// <summary>
         /// Gives text such as "And Amount Equals 5". The invariant culture keeps number formatting
         /// the same on every device.
         /// </summary>
         public override string ToString()
         {
            return String.Format( CultureInfo.InvariantCulture, "{0} {1} {2} {3}", 
                                    Operand, ColumnName, Comparer, Value );
         }
         #endregion
      }

      // Internal class to store where details
      protected class WhereNDetail : WhereBaseTyped, IWhereNDetail
      {
         #region Construction
         public WhereNDetail( EOperand operand, string columnName, Type columnType,
                              EComparisonMethod comparison, IEnumerable values, int startValueIndex, string tableAlias )
            : base( operand, columnName, columnType, comparison, tableAlias )
         {
            Values = values;
            StartValueIndex = startValueIndex;
         }
         #endregion

         #region Accessors
         public IEnumerable Values { get; private set; }
         public int StartValueIndex { get; private set; }
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.WhereN; } }
         #endregion

         #region Members
         /// <summary>
         /// Writes the column, the list comparison text, then a bracketed list with one parameter
         /// per value.
         /// </summary>
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the element if the required arguements are there
            WriteColumn( sb, builder );
            if( sb != null && info != null && builder != null )
            {
               // Output the comparison and start the bracket
               sb.Append( builder.MultiComparisonText( Comparer ) );
               sb.Append( builder.OpenBracket );

               // Now output the value list
               bool first = true;
               // With StartValueIndex -1 every value is written with index -1. Otherwise the
               // indexes run on from it, e.g. a start of 4 with three values gives 4, 5 and 6.
               int index = StartValueIndex;
               // CreateN builds this class only for two or more values, so the brackets are not
               // left empty when it is used.
               foreach( object value in Values )
               {
                  // Output the comma separator after the first
                  if( first ) first = false;
                  else sb.Append( builder.CommaSeparator );

                  // Handle the parameter appropriately
                  info.WriteParameter( sb, ColumnType, value, index );
                  if( StartValueIndex >= 0 )
                     ++index;
               }

               // Close the bracket
               sb.Append( builder.CloseBracket );
            }
         }
         #endregion
      }

      // Internal class to store where details
      protected class WhereNNested : WhereBase, IWhereNNested
      {
         #region Construction
         /// <summary>
         /// CreateNNested builds this only when the nested select has exactly one non-null column,
         /// because the column is compared against that single column's results.
         /// </summary>
         public WhereNNested( EOperand operand, string columnName,
                              EComparisonMethod comparison, ISelectSpec nestedSelect, string tableAlias )
            : base( operand, columnName, comparison, tableAlias )
         {
            NestedSelect = nestedSelect;
         }

         #endregion

         #region Accessors
         public ISelectSpec NestedSelect { get; private set;}
         #endregion

         #region Overrides
         public override EWhereElement Kind { get { return EWhereElement.WhereNNested; } }
         #endregion

         #region Members
         /// <summary>
         /// NestedSelect is not checked for null here; CreateNNested ensures it is set.
         /// </summary>
         protected override void WriteSqlWhere( StringBuilder sb, IStatementInfo info, SqlBuilder builder )
         {
            // Output the comparison and start the bracket
            WriteColumn( sb, builder );
            if( sb != null && builder != null )
            {
               sb.Append( builder.MultiComparisonText( Comparer ) );
               sb.Append( builder.OpenBracket );

               // Output the nested select statement
               NestedSelect.WriteSql( sb, info, builder, SqlWriteMode.Statement );

               // Close the bracket
               sb.Append( builder.CloseBracket );
            }
         }      
         #endregion
      }
      #region Raw Where Clause Element
      /// <summary>
      /// Not a WhereElement subclass: it passes all writing to the wrapped expression.
      /// </summary>
      internal sealed class WhereExpression : IWhereElement
      {
         public EWhereElement Kind { get { return EWhereElement.WhereExpression; } }

         public EOperand Operand { get; }
         public ISqlExpression Expression { get; }
         /// <summary>
         /// Create( operand, expression ) builds this only for a non-null expression.
         /// </summary>
         internal WhereExpression( EOperand operand, ISqlExpression expression )
         {
            Operand = operand;
            Expression = expression;
         }
         public void WriteSql( StringBuilder sb, IStatementInfo info, SqlBuilder builder, SqlWriteMode mode )
         {
            // The mode is passed through unchanged, so the expression decides what to write in
            // each mode.
            Expression.WriteSql( sb, info, builder, mode );
         }
      }
      #endregion
   }
   #endregion
}
