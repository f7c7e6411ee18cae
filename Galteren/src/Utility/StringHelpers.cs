/*
 * Formats a string of exactly ten digits as a phone number with the area code in parentheses, and
 * returns null for anything else.
 */
using System.Linq;

namespace Galteren.Utility
{
    internal static class StringHelpers
    {
        /// <summary>
        /// "5550100100" gives "(555) 010-0100"; anything but ten digits gives null.
        /// </summary>
        public static string FormatPhone(string phone)
        {
            if (phone == null || phone.Length != 10 || !phone.All(char.IsDigit))
                return null;
            // Substring(6) takes the last four digits.
            return "(" + phone.Substring(0, 3) + ") " + phone.Substring(3, 3) + "-" + phone.Substring(6);
        }
    }
}
