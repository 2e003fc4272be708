using System;

namespace BestHTTP.Authentication
{
    /// <summary>
    /// Contains information about an authentication.
    /// </summary>
    public sealed class Credentials
    {
        /// <summary>
        /// The authentication type is left as Unknown.
        /// </summary>
        public Credentials(string userName, string password) : this(AuthenticationTypes.Unknown, userName, password)
        { }

        /// <summary>
        /// Values are set only here. The private setters keep them fixed for the life of the
        /// instance.
        /// </summary>
        public Credentials(AuthenticationTypes type, string userName, string password)
        {
            this.Type = type;
            this.UserName = userName;
            this.Password = password;
        }

        #region Public Properties

        /// <summary>
        /// Type of the authentication.
        /// <remarks>Can be only Basic or Digest.</remarks>
        /// </summary>
        public AuthenticationTypes Type { get; private set; }

        /// <summary>
        /// Username to authenticate.
        /// </summary>
        public string UserName { get; private set; }

        /// <summary>
        /// Password to authenticate.
        /// </summary>
        public string Password { get; private set; }

        #endregion
    }
}
