using System;

namespace Galteren.Utility
{
    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string message) : base(message) { }

        public AppException(string message, Exception inner) : base(message, inner) { }
    }
}
