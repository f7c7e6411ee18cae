using System;
using System.Collections.Concurrent;

namespace Galteren.TestingFacade
{
    /// <summary>
    /// Lets tests stand in their own backing for a facade. The facades make their backing once,
    /// in a static initialiser, so a replacement must be registered before the facade is first used.
    /// </summary>
    internal static class BackingFactory
    {
        private static readonly ConcurrentDictionary<Type, object> Replacements = new ConcurrentDictionary<Type, object>();

        internal static void Register<T>(T replacement) where T : class => Replacements[typeof(T)] = replacement;

        /// <summary>
        /// The replacement registered for T, or else the implementation given.
        /// </summary>
        internal static T Create<T>(T implementation) where T : class =>
            Replacements.TryGetValue(typeof(T), out object replacement) ? (T)replacement : implementation;
    }
}
