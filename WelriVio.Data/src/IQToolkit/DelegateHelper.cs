/*
 * Turns a reflected MethodInfo into a strongly typed Func delegate whose type arguments are known
 * only at run time. CreateFunc picks one of the generic Func factories found by reflection when
 * the type is initialized, choosing by type-argument count. It closes that factory over the given
 * types and invokes it. Static methods receive every argument, while for instance methods the
 * first argument is the call target. Two-argument instance methods declared on FieldReader or a
 * base of it use a bound delegate cached per target rather than a reflection Invoke on each call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using IQToolkit.Data.Common;

namespace IQToolkit
{
   /// <exclude/>
   static class DelegateHelper
   {
	  private sealed class DelegateCache
	  {
		 private ConcurrentDictionary<MethodInfo, Delegate> _cache = new ConcurrentDictionary<MethodInfo, Delegate>();
		 /// <summary>
		 /// The outer table is weakly keyed by target instance, so each instance's cache lives only
		 /// as long as that instance. The inner dictionary holds one bound delegate per method.
		 /// </summary>
		 private static readonly ConditionalWeakTable<object, DelegateCache> _methodCache = new ConditionalWeakTable<object, DelegateCache>();

		 public static Delegate GetDelegate(object instance, MethodInfo method, Type type)
		 {
			return _methodCache.GetValue(instance, (key => new DelegateCache())).GetDelegateInner(instance, method, type);
		 }

		 private Delegate GetDelegateInner(object instance, MethodInfo method, Type type)
		 {
			return _cache.GetOrAdd(method, ( obj => method.CreateDelegate(type, instance) ));
		 }
	  }

	  private static IReadOnlyDictionary<int, MethodInfo> _funcMethods = InitFuncMethods();

	  private static IReadOnlyDictionary<int, MethodInfo> InitFuncMethods()
	  {
		 // The key is the generic-argument count, return type included, so Func<T, R> maps to 2.
		 // Each Func overload needs a distinct count, since ToDictionary throws on duplicate keys.
		 return typeof(DelegateHelper)
			 .GetRuntimeMethods()
			 .Where(x => x.Name == "Func")
			 .Where(x => x.IsPublic || x.IsStatic)
			 .ToDictionary(m => m.GetGenericArguments().Length);
	  }

	  public static Object CreateFunc(MethodInfo method, Type[] types)
	  {
		 // The last element of types is the return type. For example, { typeof(Row), typeof(int) }
		 // selects Func<T, R> and yields a Func<Row, int>.
		 if (_funcMethods.TryGetValue(types.Length, out MethodInfo func))
		 {
			return func.MakeGenericMethod(types).Invoke(null, new Object[] { method });
		 }
		 else
		 {
			throw new ArgumentException("No Func method available for given number of types");
		 }
	  }

	  public static Func<R> Func<R>(MethodInfo method)
	  {
		 return () => (R)method.Invoke(null, null);
	  }

	  public static Func<T, R> Func<T, R>(MethodInfo method)
	  {
		 if (method.IsStatic)
			return x => (R)method.Invoke(null, new object[] { x });
		 else
			return x => (R)method.Invoke(x, null);
	  }

	  public static Func<T1, T2, R> Func<T1, T2, R>(MethodInfo method)
	  {
		 if (method.IsStatic)
			return (x1, x2) => (R)method.Invoke(null, new object[] { x1, x2 });

		 if (method.DeclaringType.GetTypeInfo().IsAssignableFrom(typeof(FieldReader).GetTypeInfo()))
		 {
			Type funcType = typeof(Func<T2, R>);
			return (x1, x2) =>
			{
			   var func = (Func<T2, R>)DelegateCache.GetDelegate(x1, method, funcType);
			   return func(x2);
			};
		 }

		 // For any other instance method, x1 is the target and x2 is its only argument.
		 return (x1, x2) => (R)method.Invoke(x1, new object[] { x2 });
	  }

	  public static Func<T1, T2, T3, R> Func<T1, T2, T3, R>(MethodInfo method)
	  {
		 if (method.IsStatic)
			return (x1, x2, x3) => (R)method.Invoke(null, new object[] { x1, x2, x3 });
		 else
			return (x1, x2, x3) => (R)method.Invoke(x1, new object[] { x2, x3 });
	  }

	  public static Func<T1, T2, T3, T4, R> Func<T1, T2, T3, T4, R>(MethodInfo method)
	  {
		 if (method.IsStatic)
			return (x1, x2, x3, x4) => (R)method.Invoke(null, new object[] { x1, x2, x3, x4 });
		 else
			return (x1, x2, x3, x4) => (R)method.Invoke(x1, new object[] { x2, x3, x4 });
	  }
   }
}
