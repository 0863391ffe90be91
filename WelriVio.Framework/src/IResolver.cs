/*
 * Resolves objects by type, also in try form, and builds up existing objects.
 */
using System;
namespace WelriVio.Framework
{
    public interface IResolver
    {
        bool TryResolve<T>(out T result) where T : class;
        object Resolve(Type type);
        object BuildUp(object obj);
    }
}
