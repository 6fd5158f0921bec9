using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;
using IXRIRIX.Common.Windows.Application;
using IXRIRIX.Common.Windows.Utils;
using WinFormsApplication = System.Windows.Forms.Application;

namespace IXRIRIX.Common.Windows.Platform
{
    // IPlatform on Windows: per-user folders, a DPAPI-kept key, WinForms dialogs, the shell and the registry.
    public class WindowsPlatform : IPlatform
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string CallToKey = @"Software\Classes\callto";
        private const string HandoffKey = @"Software\Microsoft\Windows\CurrentVersion\Telephony\HandoffPriorities";
        private const string ProvidersKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Telephony\Providers";
        private const string TapiDriverFile = "UcTapiDriver.tsp";

        private CallRequest _lastCallRequest;
        private string _signedThumbrint;
        private bool _signedThumbrintRead;

        public static WindowsPlatform Default { get; } = new WindowsPlatform();

        public WindowsPlatform()
        {
            foreach (var folder in new[] { IntegratorAppDataFolder, IntegratorLogsFolder, IntegratorTempFolder, ExtraCrmsFolder })
                FileUtils.EnsureDirectory(folder);
        }

        // Folders are named after the program (UcEnvironment.AppFriendlyName is set before the platform starts).
        private static string AppFolderName => UcEnvironment.AppFriendlyName ?? "Integrator";

        private static string ExePath => WinFormsApplication.ExecutablePath;

        public RuntimePlatformKind Kind => RuntimePlatformKind.Windows;

        public string Version => UcEnvironment.Version.ToString();

        public string Language => CultureInfo.CurrentUICulture.Name;

        public string IntegratorAppDataFolder => Path.Combine(UcEnvironment.SystemAppDataPath ?? Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppFolderName);

        public string IntegratorProgramDataFolder => Path.Combine(UcEnvironment.SystemProgramDataPath ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AppFolderName);

        public string IntegratorLogsFolder => UcEnvironment.SystemLogsPath != null ? Path.Combine(UcEnvironment.SystemLogsPath, AppFolderName) : Path.Combine(IntegratorAppDataFolder, "Logs");

        public string IntegratorTempFolder => Path.Combine(Path.GetTempPath(), AppFolderName);

        public string ExtraCrmsFolder => Path.Combine(IntegratorAppDataFolder, "Crms");

        // Thumbprint of the certificate that signed this program; null when it is not signed.
        public string SignedThumbrint
        {
            get
            {
                if (!_signedThumbrintRead)
                {
                    CertificateUtils.TryGetCertificateThumbrintFromFile(ExePath, out _signedThumbrint, out _);
                    _signedThumbrintRead = true;
                }
                return _signedThumbrint;
            }
        }

        public string EncryptionKey { get; private set; }

        public bool IsEncryptionKeyInitialized { get; private set; }

        // A branding key (GeneralEncryptionKeyString) wins; without one the user's own random key is used.
        public void InitializeEncryptionKey(string key = null)
        {
            IsEncryptionKeyInitialized = !key.IsNullOrEmpty();
            EncryptionKey = IsEncryptionKeyInitialized ? key : LoadOrCreateUserKey();
        }

        // A random key kept in the app-data folder, protected with DPAPI for the current user.
        private string LoadOrCreateUserKey()
        {
            var file = Path.Combine(IntegratorAppDataFolder, "user.key");
            if (File.Exists(file))
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(File.ReadAllBytes(file), null, DataProtectionScope.CurrentUser));

            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create())
                rng.GetBytes(bytes);
            var key = Convert.ToBase64String(bytes);
            File.WriteAllBytes(file, ProtectedData.Protect(Encoding.UTF8.GetBytes(key), null, DataProtectionScope.CurrentUser));
            return key;
        }

        public ICapability GetCapability(PlatformCapabilityKind kind) => kind == PlatformCapabilityKind.Network ? new WindowsNetworkCapability() : kind == PlatformCapabilityKind.Audio ? WindowsAudioCapability.Default : (ICapability)null;

        public void OpenUrlInBrowser(string url) => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });

        public void OpenFile(string path) => Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });

        public void RunApp(string program, string arguments) => Process.Start(program, arguments);

        public void MailTo(string to, string subject, string body) =>
            OpenUrlInBrowser($"mailto:{to}?subject={Uri.EscapeDataString(subject ?? "")}&body={Uri.EscapeDataString(body ?? "")}");

        public void CopyToClipboard(string text) => UiContext.Execute(() => Clipboard.SetText(text));

        public string GetTextFromClipboard()
        {
            string text = null;
            UiContext.Execute(() => text = Clipboard.GetText());
            return text;
        }

        public Task ShowError(string title, string message) => Show(title, message, MessageBoxButtons.OK, MessageBoxIcon.Error);

        public Task ShowMessageBox(string title, string message) => Show(title, message, MessageBoxButtons.OK, MessageBoxIcon.None);

        public Task ShowInfoDialog(string title, string message) => Show(title, message, MessageBoxButtons.OK, MessageBoxIcon.Information);

        public async Task<DialogResult> ShowQuestionDialog(string title, string message, DialogStyle style = DialogStyle.YesNo)
        {
            var buttons = style == DialogStyle.YesNoCancel ? MessageBoxButtons.YesNoCancel
                : style == DialogStyle.OkCancel ? MessageBoxButtons.OKCancel
                : style == DialogStyle.YesNo ? MessageBoxButtons.YesNo
                : MessageBoxButtons.OK;
            switch (await Show(title, message, buttons, MessageBoxIcon.Question).ConfigureAwait(false))
            {
                case System.Windows.Forms.DialogResult.Yes:
                    return DialogResult.Yes;
                case System.Windows.Forms.DialogResult.No:
                    return DialogResult.No;
                case System.Windows.Forms.DialogResult.OK:
                    return DialogResult.Ok;
                default:
                    return DialogResult.Cancel;
            }
        }

        private static Task<System.Windows.Forms.DialogResult> Show(string title, string message, MessageBoxButtons buttons, MessageBoxIcon icon) =>
            UiUtils.ExecuteUiNonblocking(() => MessageBox.Show(message, title, buttons, icon));

        // A small form with the message, a text box and OK/Cancel; null when cancelled.
        public Task<string> ShowInputDialog(string title, string message) => UiUtils.ExecuteUiNonblocking(() =>
        {
            using (var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterScreen, MinimizeBox = false, MaximizeBox = false, TopMost = true, ClientSize = new System.Drawing.Size(360, 110) })
            {
                var label = new Label { Text = message, Left = 10, Top = 10, Width = 340, Height = 30 };
                var box = new TextBox { Left = 10, Top = 45, Width = 340 };
                var ok = new Button { Text = "OK", Left = 190, Top = 75, DialogResult = System.Windows.Forms.DialogResult.OK };
                var cancel = new Button { Text = "Cancel", Left = 275, Top = 75, DialogResult = System.Windows.Forms.DialogResult.Cancel };
                form.Controls.AddRange(new Control[] { label, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                return form.ShowDialog() == System.Windows.Forms.DialogResult.OK ? box.Text : null;
            }
        });

        // Filters map a name to extensions ("Images" -> png, jpg); null when cancelled.
        public Task<string> ShowFilePickerDialog(string initialDirectory, Dictionary<string, string[]> filters) => UiUtils.ExecuteUiNonblocking(() =>
        {
            using (var dialog = new OpenFileDialog { InitialDirectory = initialDirectory })
            {
                if (filters != null && filters.Count > 0)
                    dialog.Filter = string.Join("|", filters.Select(f =>
                    {
                        var patterns = string.Join(";", f.Value.Select(e => "*." + e.TrimStart('*', '.')));
                        return $"{f.Key} ({patterns})|{patterns}";
                    }));
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.FileName : null;
            }
        });

        public void Abort() => WinFormsApplication.Exit();

        public void Restart() => WinFormsApplication.Restart();

        // The installer registers the program with Windows; a new access code changes nothing there.
        public void Register()
        {
        }

        // Runs the downloaded installer (or unpacks a CRM package) once its signature is authorized.
        public void InstallUpdates(VersionResult version) => new WindowsDefaultVersionCheckerService().InstallVersion(version, null);

        public void EnabledRunOnStartup(bool enable) => SetUserValue(RunKey, AppFolderName, enable ? $"\"{ExePath}\"" : null);

        public event EventHandler LastCallRequestChanged;

        public void SetCallRequest(CallRequest request)
        {
            _lastCallRequest = request;
            LastCallRequestChanged?.Invoke(this, System.EventArgs.Empty);
        }

        public CallRequest TakeLastCallRequest()
        {
            var request = _lastCallRequest;
            _lastCallRequest = null;
            return request;
        }

        // Numbers go to Teams as PSTN targets ("4:"), addresses as users.
        public void MakeCallToTeams(string target) =>
            ((IPlatform)this).OpenUrlInBrowser("msteams:/l/call/0/0?users=" + Uri.EscapeDataString(target.Contains("@") ? target : "4:" + target));

        public bool IsTeamsInstalled => IsProtocolRegistered("msteams");

        public bool IsWebexInstalled => IsProtocolRegistered("webexteams");

        private static bool IsProtocolRegistered(string scheme)
        {
            using (var key = Registry.ClassesRoot.OpenSubKey(scheme))
                return key != null;
        }

        private static string CallToCommand => $"\"{ExePath}\" --tel \"%1\"";

        public Task EnableCallTo(bool enable)
        {
            if (!enable)
            {
                Registry.CurrentUser.DeleteSubKeyTree(CallToKey, false);
                return Task.CompletedTask;
            }
            using (var key = Registry.CurrentUser.CreateSubKey(CallToKey))
            {
                key.SetValue("", "URL:callto Protocol");
                key.SetValue("URL Protocol", "");
                using (var command = key.CreateSubKey(@"shell\open\command"))
                    command.SetValue("", CallToCommand);
            }
            return Task.CompletedTask;
        }

        public Task<bool> IsCallToEnabled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(CallToKey + @"\shell\open\command"))
                return Task.FromResult(key?.GetValue("") as string == CallToCommand);
        }

        // Assisted telephony: this program handles tapiRequestMakeCall.
        public Task EnableTapiHandler(bool enable)
        {
            SetUserValue(HandoffKey, "RequestMakeCall", enable ? ExePath : null);
            return Task.CompletedTask;
        }

        public Task<bool> IsTapiHandlerEnabled()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(HandoffKey))
                return Task.FromResult(string.Equals(key?.GetValue("RequestMakeCall") as string, ExePath, StringComparison.OrdinalIgnoreCase));
        }

        // The TAPI service provider list: ProviderFileNameN/ProviderIDN entries, NumProviders and NextProviderID.
        public Task EnableTapiDriver(bool enable)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(ProvidersKey))
            {
                var entries = ReadProviders(key).Where(w => !IsOurDriver(w.Key)).ToList();
                if (enable)
                {
                    var nextId = Convert.ToInt32(key.GetValue("NextProviderID", 1));
                    entries.Add(new KeyValuePair<string, int>(Path.Combine(Path.GetDirectoryName(ExePath), TapiDriverFile), nextId));
                    key.SetValue("NextProviderID", nextId + 1);
                }
                foreach (var name in key.GetValueNames().Where(w => w.StartsWith("ProviderFileName") || w.StartsWith("ProviderID")))
                    key.DeleteValue(name);
                for (var i = 0; i < entries.Count; i++)
                {
                    key.SetValue("ProviderFileName" + i, entries[i].Key);
                    key.SetValue("ProviderID" + i, entries[i].Value);
                }
                key.SetValue("NumProviders", entries.Count);
            }
            return Task.CompletedTask;
        }

        public Task<bool> IsTapiDriverEnabled()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(ProvidersKey))
                return Task.FromResult(key != null && ReadProviders(key).Any(a => IsOurDriver(a.Key)));
        }

        private static bool IsOurDriver(string file) => string.Equals(Path.GetFileName(file), TapiDriverFile, StringComparison.OrdinalIgnoreCase);

        private static IEnumerable<KeyValuePair<string, int>> ReadProviders(RegistryKey key) =>
            Enumerable.Range(0, Convert.ToInt32(key.GetValue("NumProviders", 0)))
                .Select(i => new KeyValuePair<string, int>(key.GetValue("ProviderFileName" + i) as string, Convert.ToInt32(key.GetValue("ProviderID" + i, 0))))
                .Where(w => w.Key != null)
                .ToArray();

        private static void SetUserValue(string keyName, string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(keyName))
            {
                if (value == null)
                    key.DeleteValue(name, false);
                else
                    key.SetValue(name, value);
            }
        }

        // SSL for the local API: a self-signed localhost certificate that the web server picks up.
        public Task EnableSsl(int port, bool enable)
        {
            if (!enable)
            {
                FileUtils.Delete(SelfSignedCertificateFileName);
                return Task.CompletedTask;
            }
            using (var rsa = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName("localhost");
                request.CertificateExtensions.Add(names.Build());
                using (var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(10)))
                    File.WriteAllBytes(SelfSignedCertificateFileName, cert.Export(X509ContentType.Pfx, "password"));
            }
            return Task.CompletedTask;
        }

        public Task<bool> IsSslEnabled(int port) =>
            Task.FromResult(File.Exists(SelfSignedCertificateFileName) || File.Exists(AltSelfSignedCertificateFileName) || FindServerCertificate("IntegratorApi") != null);

        public string SelfSignedCertificateFileName => Path.Combine(IntegratorAppDataFolder, "IntegratorApi.pfx");

        // Put in place by the installer, beside the program data.
        public string AltSelfSignedCertificateFileName => Path.Combine(IntegratorProgramDataFolder, "IntegratorApi.pfx");

        // A certificate with a private key named CN=<name> in the user's, then the machine's, personal store.
        public X509Certificate2 FindServerCertificate(string name)
        {
            foreach (var location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                var store = new X509Store(StoreName.My, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    var cert = store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, "CN=" + name, true)
                        .OfType<X509Certificate2>().FirstOrDefault(f => f.HasPrivateKey);
                    if (cert != null)
                        return cert;
                }
                catch (CryptographicException)
                {
                    // A store that cannot be opened holds nothing for us.
                }
                finally
                {
                    store.Close();
                }
            }
            return null;
        }
    }
}
