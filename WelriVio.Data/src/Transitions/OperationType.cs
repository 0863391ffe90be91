/*
 * Kinds of datastore operation, with fixed numeric values.
 */
namespace WelriVio.Data.Transitions
{
	public enum OperationType
	{
		Insert  = 0,
		Delete  = 1,
		Update  = 2,
		Perform = 3,
	}
}
