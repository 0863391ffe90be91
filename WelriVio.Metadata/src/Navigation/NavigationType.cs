/*
 * Kinds of navigation target: page, assistant, tree or external.
 */
namespace WelriVio.Metadata.Navigation
{
	public enum NavigationType
	{
		Page,
		Assistant,
		Tree,
		External
	}
}
