using System.Linq;

namespace Galteren.Utility
{
    internal static class TimeHelpers
    {
        /// <summary>
        /// Trims the time and puts a colon before the minutes of an all-digit time, so DateTime
        /// can parse it: "0900" gives "09:00". "09:00" and "" stay as they are.
        /// </summary>
        public static string TrimAndAddColon(string time)
        {
            time = time?.Trim();
            if (time == null || time.Length < 3 || time.Length > 4 || !time.All(char.IsDigit))
                return time;
            return time.Substring(0, time.Length - 2) + ":" + time.Substring(time.Length - 2);
        }
    }
}
