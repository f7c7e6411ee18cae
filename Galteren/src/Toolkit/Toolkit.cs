using Galteren.Utility;

namespace Galteren.Toolkit
{
    internal static class Toolkit
    {
        /// <summary>
        /// Start-up work App has no other place for: the inactivity lock watch.
        /// </summary>
        public static void Init()
        {
            Lock.Start();
        }
    }
}
