/*
 * Joins two strings with a newline. When either is null or empty, the other is returned unchanged,
 * so "a" and "" give "a".
 */
using System;

namespace Galteren.Utility
{
    static class ExtString
    {
        internal static string AddToNextLine(this string str, string nextStr)
        {
            if (String.IsNullOrEmpty(str))
            {
                return nextStr;
            }
            if (String.IsNullOrEmpty(nextStr))
            {
                return str;
            }
            return str + "\n" + nextStr;
        }
    }
}
