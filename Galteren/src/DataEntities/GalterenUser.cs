using Galteren.Model;
using Galteren.Utility;
using Newtonsoft.Json;

namespace Galteren.DataEntities
{
    /// <summary>
    /// A class for encapsulating the user's Galteren credentials so they can be passed
    /// around with one object.
    /// </summary>
    public class GalterenUser
    {
        /// <summary>
        /// The ip of the network.
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        /// The port of the network.
        /// </summary>
        public string Port { get; set; }

        /// <summary>
        /// The username of the user.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// The password of the user.
        /// </summary>
        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// The name of the user (generally first, middle, then last).
        /// </summary>
        public string Name { get; set; }

        public GalterenUser()
        {
            Ip = "";
            Port = "";
            Username = "";
            Password = "";
            Name = "";
        }

        /// <summary>
        /// Deep copy constructor
        /// </summary>
        /// <param name="user">The user to copy</param>
        public GalterenUser(GalterenUser user)
        {
            // All the fields are strings, and strings are immutable, so copying the references
            // gives an independent copy.
            this.Ip = user.Ip;
            this.Port = user.Port;
            this.Username = user.Username;
            this.Password = user.Password;
            this.Name = user.Name;
        }

        /// <summary>
        /// Validates the user credentials
        /// </summary>
        /// <param name="ip">The ip to validate.</param>
        /// <param name="port">The port to validate.</param>
        /// <param name="username">The username to validate.</param>
        /// <param name="password">The password to validate.</param>
        /// <returns>Error message as defined by network validation</returns>
        public static string Validate(string ip, string port, string username, string password)
        {
            // Every problem is collected rather than stopping at the first, so the user sees them
            // all at once. An empty result means the input is valid.
            string error = string.Empty;

            // First check if the ip is empty
            if (string.IsNullOrEmpty(ip))
            {
                error += "Please enter an IP.\n";
            }
            else
            {
                // When it's not empty determine the problem.
                error += NetworkValidation.ValidateIP(ip);
            }

            // Check if the port is empty
            if (string.IsNullOrEmpty(port))
            {
                error += "Please enter a port.\n";
            }
            else
            {
                // When it's not empty determine the problem
                error += NetworkValidation.ValidatePort(port);
            }

            // Check the username
            if (string.IsNullOrEmpty(username))
            {
                error += "Please enter a username.\n";
            }

            // Check the password
            if (string.IsNullOrEmpty(password))
            {
                // This message has no trailing newline because it is always the last one added.
                error += "Please enter a password.";
            }

            return error;
        }
    }
}
