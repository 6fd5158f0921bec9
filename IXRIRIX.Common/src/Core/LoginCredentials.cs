using System;
using System.Collections.Generic;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Core
{
    /// <summary>
    ///     Class LoginCredential.
    ///     This used as form data for login of user to receive token from UC Business server
    /// </summary>
    [Serializable]
    public sealed class LoginCredentials : ICloneable
    {
        public string Server { get; set; }

        public string Username { get; set; }

        public string LicensingUsername { get; set; }

        public string Password { get; set; }

        public string ProfileName { get; set; }

        public AccessToken AccessToken { get; set; }

        public string AccessTokenProviderId { get; set; }

        public string Extension { get; set; }

        public string CountryPhoneCode { get; set; }

        public string ClientSecret { get; set; }

        public string ClientId { get; set; }

        public Dictionary<string, string> CustomData { get; set; }

        /// <summary>
        ///     Server property or default server
        /// </summary>
        public string ServerOrDefault => Server.IsNullOrEmpty() ? UcEnvironment.Server : Server;

        public object Clone()
        {
            // MemberwiseClone is shallow: the copy shares AccessToken and the CustomData
            // dictionary with the original, so changes to either are seen by both.
            var clonedCredentials = (LoginCredentials) MemberwiseClone();

            return clonedCredentials;
        }

        /// <summary>
        ///     Id which you used for your app to compare with exist AccessToken result
        /// </summary>
        public string AccountName { get; set; }

        /// <summary>
        ///     Physical path to uc db folder
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        ///     Текстовое представление.
        /// </summary>
        /// <returns>Строка.</returns>
        public override string ToString()
        {
            // Uses Server, not ServerOrDefault, so an unset server gives "user@". Null parts
            // concatenate as empty strings.
            return Username + "@" + Server;
        }
    }
}
