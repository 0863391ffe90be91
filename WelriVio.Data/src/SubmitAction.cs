/*
 * Pending change kind for a row, with None for no change.
 */
namespace WelriVio.Data
{
	enum SubmitAction
	{
		None,
		Insert,
		Delete,
		Update
	}
}
