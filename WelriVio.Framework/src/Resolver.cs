using System;
using WelriVio.AppData.Execution;
using Unity;

namespace WelriVio.Framework;

/// <summary>
/// Static class that binds application code to the Unity dependency container.
/// It is a thin layer that can easily adapt to other dependency injection frameworks.
/// The default handler instance must be initialized by the Program main entry point.
/// </summary>
/// <remarks>
/// The usage of this class is deprecated and will (must) be removed in the future.
/// We should use passthrough constructors instead to get hold of the instance registered in the Bootstrapper/runtime.
/// </remarks>
public static class Resolver
{
	/// <summary>
	/// The target handler to use for dependency resolution.
	/// This is the root of the object graph (server-side).
	/// </summary>
	public static IResolver Handler { get; set; }

	/// <summary>
	/// Generic resolver method.
	/// </summary>
	/// <param name="type"></param>
	/// <returns></returns>
	public static object Resolve(Type type)
	{
		// Handler must be set before any call; a null Handler makes every method here throw
		// NullReferenceException.
		return Handler.Resolve(type);
	}

	/// <summary>
	/// Strongly typed resolver method.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public static T Resolve<T>()
	{
		return (T)Handler.Resolve(typeof(T));
	}

	/// <summary>
	/// Attempt to resolve a service, returns false if no service of that type is registered
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="result"></param>
	/// <returns></returns>
	public static bool TryResolve<T>(out T result) where T : class
	{
		// Returns false instead of throwing when T is not registered.
		return Handler.TryResolve(out result);
	}

	/// <summary>
	/// Dependency inject the values on the given object
	/// </summary>
	/// <param name="obj"></param>
	/// <returns></returns>
	public static object BuildUp(object obj)
	{
		// Injects dependencies into an existing object rather than creating a new one.
		return Handler.BuildUp(obj);
	}
}
