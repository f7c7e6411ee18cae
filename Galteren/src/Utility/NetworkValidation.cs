/*
 * Checks the server address and port a user types. Each check returns an empty string when the
 * value is acceptable, or otherwise a message ending in a newline. Socket errors are turned into
 * plain messages for the screen.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Galteren.Utility
{
    internal static class NetworkValidation
    {
        /// <summary>
        /// "" for a literal IPv4 address (four parts) or IPv6 address; else a message ending in "\n".
        /// </summary>
        public static string ValidateIP(string ip)
        {
            bool valid = IPAddress.TryParse(ip, out IPAddress address)
                && (address.AddressFamily == AddressFamily.InterNetworkV6 || ip.Split('.').Length == 4);
            return valid ? "" : "The IP must be a numeric address, such as 192.168.1.20.\n";
        }

        /// <summary>
        /// "" for a port from 1 to 65535; else a message ending in "\n".
        /// </summary>
        public static string ValidatePort(string port)
        {
            // NumberStyles.None allows digits only, so " 80", "+80" and "8,080" fail while "0080"
            // passes as 80; a value too large for an int fails to parse.
            bool valid = int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out int number)
                && number >= 1 && number <= 65535;
            return valid ? "" : "The port must be a number from 1 to 65535.\n";
        }

        public static string SocketExceptionHelper(SocketException se)
        {
            switch (se.SocketErrorCode)
            {
                case SocketError.ConnectionRefused:
                    return "The server refused the connection. Please check the IP and port.";
                case SocketError.TimedOut:
                    return "The server did not answer in time. Please try again later.";
                case SocketError.HostUnreachable:
                case SocketError.NetworkUnreachable:
                    return "The server cannot be reached. Please check your internet connection.";
                case SocketError.ConnectionReset:
                case SocketError.ConnectionAborted:
                    return "The connection to the server was lost. Please try again.";
                // Codes not listed fall back to the exception's own message.
                default:
                    return se.Message;
            }
        }

        public static bool NetworkSeemsAvailable() => GalterenApplication.Device.IsNetworkAvailable();
    }
}
