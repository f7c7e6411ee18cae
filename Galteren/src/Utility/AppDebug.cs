/*
 * Keeps a single text log in persistent storage and can e-mail it. Every entry passes through
 * WriteToLog, which reads the whole stored log, appends one timestamped line and saves it all
 * back. Entries are labelled with the calling method's class and name, found by counting stack
 * frames ("lookback"). For that count to stay correct, every method in the chain is marked
 * NoInlining. Assert and EmailLog add a mail composer holding the log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Essentials;

using Galteren.DataEntities;
using Galteren.PelneLio;
using System.Runtime.CompilerServices;

namespace Galteren.Utility
{
    public static class AppDebug
    {
        /// <summary>
        /// Does nothing when the condition holds. Otherwise it logs the message and opens a mail
        /// composer. Because it is async void, callers cannot await it, and failures inside
        /// EmailLog are caught there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static async void Assert(bool condition, string message = "")
        {
            if (condition)
                return;

            Log(message, 2);

            await EmailLog("GALTEREN Debug Log - Assert Failed", message);
        }

        /// <summary>
        /// E-mails the log with the user, the site, the message and the device to the debug address.
        /// </summary>
        internal static async Task EmailLog(string subject, string message)
        {
            try
            {
                GalterenApplication.GlobalModel.GalterenOptions.TryGetValue("RemoteSiteId", out string remoteSiteId);
                // The body is the user name, the RemoteSiteId option, the message, the device info
                // and the full stored log. When the option is missing, remoteSiteId is null and
                // the concatenation renders it as empty.
                var body = GalterenApplication.GlobalModel.User.Name + " " + remoteSiteId + "\n" + message + "\n\n" + MobileDeviceInfo.ConstructMobileDeviceInfo() + "\n" + GetLog();

                await Xamarin.Essentials.Email.ComposeAsync(subject, body, new string[] { "debuglog@vendor.example" });
            }
            catch (Exception ex)
            {
                // No e-mail app, or no user yet: only logged, so a failed assert never crashes the
                // app from its async void.
                LogException(ex, true);
            }
        }

        /// <summary>
        /// Each public overload passes lookback 3. Frame 0 is the private Log, 1 is the private
        /// LogException, 2 is this overload and 3 is its caller, whose name labels the line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogException(Exception ex, bool simpleLog = false)
        {
            LogException(ex, null, simpleLog, 3);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogException(Exception ex, Visit v, bool simpleLog = false)
        {
            LogException(ex, new Visit[] { v }, simpleLog, 3);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogException(Exception ex, IEnumerable<Visit> v, bool simpleLog = false)
        {
            LogException(ex, v, simpleLog, 3);
        }

        /// <summary>
        /// Uses lookback 2: frame 0 is the private Log, 1 is this method and 2 is the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(string content)
        {
            Log(content, 2);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void LogException(Exception ex, IEnumerable<Visit> visits, bool simpleLog, int lookback)
        {
            // this is used for exceptions that are thrown for user feedback, but we dont care
            // that the prev visit may be out of order or a duplicate
            if (ErrorResponse.ExceptionHasResponseType(ex) && ErrorResponseType.INFO == ErrorResponse.GetExceptionResponseType((AppException)ex))
            {
                return;
            }

            var inner = ex.InnerException;

            // This short path writes one labelled line with the outer message and, if there is
            // one, the direct inner message, such as "Send failed --> Connection refused". Socket
            // failures always take it, with no stack trace and no visits.
            if (simpleLog || inner is SocketException)
            {
                Log(inner != null ? ex.Message + " --> " + inner.Message : ex.Message, lookback);
                return;
            }

            // find most innermost exception
            var mostInner = ex;
            // Only the innermost exception's ToString (its type, message and stack) is written.
            // The messages of the outer wrappers are not.
            while (mostInner.InnerException != null) { mostInner = mostInner.InnerException; }

            WriteToLog((ErrorResponse.ExceptionHasResponseType(ex) ? "ERROR ORIGINALLY FROM SERVER:\n" : "") +
                mostInner.ToString());

            // Each visit is serialized to JSON, separated by blank lines, and written as one more
            // log entry.
            if (visits != null)
            {
                var sb = new StringBuilder();
                sb.Append("The exception occurred during these visits or while transmitting these visits:");
                foreach (Visit v in visits)
                {
                    sb.Append("\n\n" + JSONUtil.Serialize(v) + "\n\n");
                }
                WriteToLog(sb.ToString());
            }
        }

        /// <summary>
        /// Log additional content when a known error is detected.
        /// </summary>
        /// <param name="ex">The exception being logged</param>
        /// <param name="content">Any additional text, such as error code, etc.</param>
        public static void Log(Exception ex, string content)
        {
            if (String.IsNullOrWhiteSpace(content))
            {
                content = "";
            }

            WriteToLog(ex.ToString());

            // After the exception, it writes one line per frame of the current stack, starting
            // with this method at frame 0. Each line carries the same content, so the entry
            // records the whole call path.
            var stackTrace = new StackTrace();

            StackFrame[] stackFrames = stackTrace.GetFrames(); // get method calls (frames)

            for (int i = 0; i < stackFrames.Length; i++)
            {
                var methodInfo = stackTrace.GetFrame(i).GetMethod();
                var methodName = methodInfo.Name;
                var className = methodInfo.DeclaringType.Name;

                WriteToLog(className + "." + methodName + ": \"" + content + "\"");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Log(string content, int lookback)
        {
            if (String.IsNullOrWhiteSpace(content)) { content = ""; }
            
            var methodInfo = new StackTrace().GetFrame(lookback).GetMethod();
            var methodName = methodInfo.Name;
            var className = methodInfo.DeclaringType.Name;

            WriteToLog(className + "." + methodName + ": \"" + content + "\"");
        }

        /// <summary>
        /// Each line reads "MM/dd/yyyy HH:mm:ss: content" in UTC. The full log is rewritten under
        /// "AppLog" on every call and keeps growing until ClearLog deletes it.
        /// </summary>
        private static void WriteToLog(string content)
        {
            Console.WriteLine(content);
            var logcontents = GetLog();
            var currenttime = DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss");

            if (String.IsNullOrEmpty(logcontents))
            {
                FileHelper.Persist(currenttime + ": " + content, "AppLog");
            }
            else
            {
                FileHelper.Persist(logcontents + "\n" + currenttime + ": " + content, "AppLog");
            }
        }

        public static string GetLog()
        {
            // Returns "" instead of null when nothing has been stored yet.
            return FileHelper.RetrieveOrNull<string>("AppLog") ?? "";
        }

        public static void ClearLog()
        {
            FileHelper.Delete("AppLog");
        }
    }
}
