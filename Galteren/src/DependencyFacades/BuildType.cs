namespace Galteren.DependencyFacades
{
    internal static class BuildType
    {
#if DEBUG
        public static bool IsDebug => true;
        #else
        public static bool IsDebug => false;
#endif
    }
}
