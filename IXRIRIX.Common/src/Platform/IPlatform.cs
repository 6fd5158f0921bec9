using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using IXRIRIX.Common.Application;

namespace IXRIRIX.Common.Platform
{
    // What the operating system offers the client: folders, dialogs, browser, keys, protocol handlers.
    public interface IPlatform
    {
        RuntimePlatformKind Kind { get; }

        string Version { get; }

        string Language { get; }

        string IntegratorAppDataFolder { get; }

        string IntegratorProgramDataFolder { get; }

        string IntegratorLogsFolder { get; }

        string IntegratorTempFolder { get; }

        string ExtraCrmsFolder { get; }

        string SignedThumbrint { get; }

        string EncryptionKey { get; }

        bool IsEncryptionKeyInitialized { get; }

        void InitializeEncryptionKey(string key = null);

        ICapability GetCapability(PlatformCapabilityKind kind);

        void OpenUrlInBrowser(string url);

        void OpenFile(string path);

        void RunApp(string program, string arguments);

        void MailTo(string to, string subject, string body);

        void CopyToClipboard(string text);

        string GetTextFromClipboard();

        Task ShowError(string title, string message);

        Task ShowMessageBox(string title, string message);

        Task ShowInfoDialog(string title, string message);

        Task<DialogResult> ShowQuestionDialog(string title, string message, DialogStyle style = DialogStyle.YesNo);

        Task<string> ShowInputDialog(string title, string message);

        Task<string> ShowFilePickerDialog(string initialDirectory, Dictionary<string, string[]> filters);

        void Abort();

        void Restart();

        void Register();

        void InstallUpdates(VersionResult version);

        void EnabledRunOnStartup(bool enable);

        event EventHandler LastCallRequestChanged;

        void SetCallRequest(CallRequest request);

        CallRequest TakeLastCallRequest();

        void MakeCallToTeams(string target);

        bool IsTeamsInstalled { get; }

        bool IsWebexInstalled { get; }

        Task EnableCallTo(bool enable);

        Task EnableTapiHandler(bool enable);

        Task EnableTapiDriver(bool enable);

        Task<bool> IsCallToEnabled();

        Task<bool> IsTapiHandlerEnabled();

        Task<bool> IsTapiDriverEnabled();

        Task EnableSsl(int port, bool enable);

        Task<bool> IsSslEnabled(int port);

        string SelfSignedCertificateFileName { get; }

        string AltSelfSignedCertificateFileName { get; }

        X509Certificate2 FindServerCertificate(string name);
    }
}
