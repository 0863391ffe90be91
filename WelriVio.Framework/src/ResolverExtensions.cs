using Unity;
using Unity.Resolution;

namespace WelriVio.Framework;

/// <summary>
/// Extension methods to be able to make the Resolver generic.
/// The loose cast allows us to register and resolve via interfaces only available at runtime (platform specific interfaces).
/// </summary>
public static class ResolverExtensions
{
	/// <summary>
	/// Resolve a type from the dependency container
	/// </summary>
	/// <typeparam name="T">The registered type</typeparam>
	/// <param name="resolver">The Resolver instance</param>
	/// <returns></returns>
	public static T Resolve<T>(this IResolver resolver)
	{
		// The cast throws InvalidCastException if the resolved object is not a T.
		return (T)resolver.Resolve(typeof(T));
	}
}
