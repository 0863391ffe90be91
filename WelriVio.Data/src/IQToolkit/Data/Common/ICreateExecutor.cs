/*
 * An executor-factory interface, plus the node kinds, join kinds and sort directions used by the
 * query toolkit's expression and SQL-building code.
 */
namespace IQToolkit.Data.Common
{
   internal interface ICreateExecutor
	  {
	  QueryExecutor CreateExecutor();
	}

	internal enum DbExpressionType
	  {
	  None,
	  Table,
	  ClientJoin,
	  Column,
	  Select,
	  Projection,
	  Entity,
	  Join,
	  Aggregate,
	  Scalar,
	  Exists,
	  In,
	  Grouping,
	  AggregateSubquery,
	  IsNull,
	  Between,
	  RowCount,
	  NamedValue,
	  OuterJoined,
	  Batch,
	  Function,
	  Block,
	  If,
	  Declaration,
	  Variable
	}

	internal enum JoinType
	{
	  CrossJoin,
	  InnerJoin,
	  CrossApply,
	  OuterApply,
	  LeftOuter,
	  SingletonLeftOuter
	}

	internal enum OrderType
	{
	  Ascending,
	  Descending,
	}
}
