/*
 * Login form contract. Callers fill the option lists, product code, reset password url, advanced
 * options and permission flags through write-only setters. Credentials, server and connection
 * settings can be both read and written. The view raises PerformLogin with LoginAsyncEventArgs.
 * Choices such as connection method, directory mode and country are exchanged as strings, not enum
 * values.
 */
namespace IXRIRIX.Presentation.Fragments
{
    using System;
    using IXRIRIX.Common;
    using IXRIRIX.Common.Presentation;
    using IXRIRIX.Presentation.EventArgs;
    using IXRIRIX.Presentation.ViewModels;

    public interface ILoginFragment : IFragment
    {
        event EventHandler<LoginAsyncEventArgs> PerformLogin;

        string Server { get; set; }

        bool AutoLogin { get; set; }

        string Username { get; set; }

        string Password { get; set; }

        string SelectedConnectionMethod { get; set; }

        bool UseProxy { get; set; }

        bool IgnoreInvalidCertificates { get; set; }

        string Extension { get; set; }

        CountryViewModel[] Countries { set; }

        string SelectedCountryTwoLetterCode { get; set; }

        /// <summary>
        /// Write-only, like CanChangeProductCode and CanChangeServer, so the view never reports
        /// these values back.
        /// </summary>
        string ProductCode { set; }

        bool CanChangeProductCode { set; }

        bool CanChangeServer { set; }

        EnumViewModel[] ConnectionMethods { set; }

        EnumViewModel[] DirectoryModes { set; }

        string SelectedDirectoryMode { get; set; }

        LoginAdvancedOptions AdvancedOptions { set; }

        string ResetPasswordUrl { set; }

        string ClientId { get; set; }

        string ClientSecret { get; set; }

        string AccountName { get; set; }
    }
}
