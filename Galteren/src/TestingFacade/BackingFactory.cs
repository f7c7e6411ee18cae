namespace Galteren.TestingFacade
{
    /// <summary>
    /// Makes the backing of a facade; the facades make theirs once, in a static initialiser.
    /// </summary>
    internal static class BackingFactory
    {
        /// <summary>
        /// The implementation given.
        /// </summary>
        internal static T Create<T>(T implementation) where T : class => implementation;
    }
}
