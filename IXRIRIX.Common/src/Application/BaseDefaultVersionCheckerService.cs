/*
 * Checks for application and CRM add-in updates against server URLs taken from branding, and
 * downloads installers. CheckNewVersion builds a query URL, fetches an XML document, deserializes
 * it into the nested Version type, and Evaluate turns its rules into a VersionResult; subclasses
 * supply ApplyVersion. The CRM path reads a JSON add-in list through an AsyncLocked holder,
 * downloading it only while the holder has no value, and serves both the add-in listing and the
 * local-versus-remote comparison from it. All HTTP traffic shares one lazily created HttpClient,
 * which Dispose releases only if it was ever created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Newtonsoft.Json;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

namespace IXRIRIX.Common.Application
{
    public abstract class BaseDefaultVersionCheckerService : IVersionCheckerService, IDisposable
    {
        /// <summary>
        /// JSON shape of the CRM add-in list: a "CrmAddin" array whose entries carry an Id, a
        /// display Name, a Classification, a Version, a download Url and an Advisory text.
        /// </summary>
        [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
        private class CrmAddinInfoDto {
            [JsonProperty("CrmAddin")]
            public CrmAddinDto[] CrmAddin { get; set; }

            [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
            public class CrmAddinDto
            {
                [JsonProperty("Id")]
                public string Id { get; set; }
                
                [JsonProperty("Name")]
                public string Name { get; set; }
                
                [JsonProperty("Classification")]
                public string Classification { get; set; }

                /// <summary>
                /// Spelled out as System.Version because, inside this class, the bare name Version
                /// refers to the nested XML type declared below.
                /// </summary>
                [JsonProperty("Version")]
                public System.Version Version { get; set; }

                [JsonProperty("Url")]
                public string Url { get; set; }

                [JsonProperty("Advisory")]
                public string Advisory { get; set; }
            }
        }

        /// <summary>
        /// Maps the rule "action" attribute from the XML to an update action, ignoring case.
        /// Evaluate uses the indexer, so a rule whose action is not one of these three keys throws
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<string, VersionUpdateAction> ActionToVersionUpdateActionMap =
          new Dictionary<string, VersionUpdateAction>(StringComparer.OrdinalIgnoreCase) {
            {"notify", VersionUpdateAction.Optional},
            {"remind", VersionUpdateAction.Recommended},
            {"force", VersionUpdateAction.Mandatory},
          };

        public abstract Task<bool> ApplyVersion(VersionResult version);

        private readonly Lazy<HttpClient> _httpClient;
        private readonly AsyncLocked<CrmAddinInfoDto> _crmAddinInfo = new AsyncLocked<CrmAddinInfoDto>();

        protected BaseDefaultVersionCheckerService()
        {
            // The client is built on first use, so a service that never makes a request creates no
            // client. It uses the proxy and has a 5-second timeout, which applies to the version
            // XML, the CRM list and the installer download alike.
            _httpClient = new Lazy<HttpClient>(() =>
            {
                var client = HttpClientFactory.Default.CreateHttpClient(handler =>
                {
                    handler.UseProxy = true;
                    return handler;
                });

                client.Timeout = TimeSpan.FromSeconds( 5);
                return client;
            });
        }

        public virtual async Task<VersionResult> CheckNewVersion(VersionCheckInfo info)
        {
            var version = await DownloadVersionXml(info);
            return Evaluate(version);
        }

        public virtual string GetInstallerFileName(VersionResult v)
        {
            // Keeps only the last path segment of the download URL, so a URL ending in
            // "/setup.exe" becomes "setup.exe" inside the integrator temp folder.
            var fileName = Path.GetFileName(v.DownloadUrl);
            return Path.Combine(Platform.Platform.Current.IntegratorTempFolder, fileName);
        }

        public virtual async Task DownloadWithProgress(string outputFile, VersionResult version, CancellationToken ctToken, Action<double> onProgress = null)
        {
            var downloader = new HttpClientDownloadWithProgress(_httpClient.Value);

            // The using statement covers the awaited download, so the file stream is closed after
            // the download finishes, fails or is cancelled.
            using(var fs = FileUtils.OpenWrite(outputFile))
            await downloader.Download(version.DownloadUrl, fs, ctToken, (size, downloaded, percentage) =>
            {
                // The downloader can report progress without a percentage; those reports are
                // dropped, so onProgress only ever receives actual values.
                if (percentage != null) {
                    onProgress?.Invoke(percentage.Value);
                }
            });
        }

        public async Task<KeyValuePair<string, string>[]> FetchCrmAddinInfo(
            CrmVersionCheckInfo info)
        {
            // Reduces the cached add-in list to Id/Name pairs. When no CRM info URL is configured,
            // the list is empty and so is the result.
            return
                            (await FetchCrmAddinInfoDto(info))
                                .CrmAddin.Select(s => new KeyValuePair<string, string>(s.Id, s.Name))
                                .ToArray();
        }

        private static string BuildCrmUrl(CrmVersionCheckInfo info) {
            var u = Branding.Branding.Crm.InfoUrl.Value;
            // Returning null here is how FetchCrmAddinInfoDto learns that no CRM server is
            // configured.
            if(u.IsNullOrEmpty()) {
                return null;
            }

            var uri = new UriBuilder(u);
            // ParseQueryString on an empty string gives an empty collection whose ToString
            // URL-encodes each value. This keeps user names or product names containing special
            // characters from breaking the query string.
            var query = HttpUtility.ParseQueryString(string.Empty);
            query["username"] = info.Username;
            query["version"] = info.Version.ToString();
            query["platform"] = info.Platform;
            query["accesscode"] = info.ProductCode;
            query["brand"] = info.ProductName;
            query["license"] = string.Join(",", info.Licenses.ToEnumerableWithNullCheck());
            uri.Query = query.ToString();
            return uri.ToString();
        }

        private async Task<CrmAddinInfoDto> FetchCrmAddinInfoDto(
            CrmVersionCheckInfo info)
        {
            // The lambda receives the value currently held and returns a pair, with the same
            // object in both slots: the value to keep and the value to hand back. A download
            // happens only when nothing is held yet.
            return await _crmAddinInfo.UpdateObjectForResult(async f => {
                // f are the old settings

                if (f == null) {
                    var url = BuildCrmUrl(info);
                    // The empty list is returned in both slots, so an unconfigured server behaves
                    // like a server that lists no add-ins.
                    if(string.IsNullOrEmpty(url)) {
                        // return empty 
                        var addins = new CrmAddinInfoDto() {
                            CrmAddin = new CrmAddinInfoDto.CrmAddinDto[0]
                        };
                        return Tuple.Create(addins, addins);
                    }

                    try
                    {
                        Logger.Debug("Downloading crm info list from " + url);                        
                        f = await _httpClient.Value.GetForResultAs<CrmAddinInfoDto>(url);
                        Logger.Debug($"Downloading crm info list completed ({f.CrmAddin.Length} entries)");
                    }
                    catch (Exception e)
                    {
                        // Server error responses are logged as their body text, and any other
                        // failure is logged as a full exception. Both are rethrown, so callers see
                        // the failure and not an empty list.
                        var re = e as HttpResponseException;
                        if (re != null) {
                            Logger.Warning(re.Content);
                        }
                        else
                        {
                            Logger.Exception(e);
                        }
                        throw;
                    }
                }

                return Tuple.Create(f, f);
            });
        }

        public async Task<VersionResult> CheckCrmAddinVersion(CrmVersionCheckInfo info,
          CrmAddinType crmAddinType)
        {
            Logger.Trace($"{nameof(crmAddinType)}; {crmAddinType}");
            // Among entries whose Id matches the add-in's full type name (ignoring case), the
            // highest version is taken, because the list is sorted in descending order first.
            var newVersion =
                           (await FetchCrmAddinInfoDto(info))
                               .CrmAddin.OrderByDescending(o => o.Version)
                               .FirstOrDefault(f => string.Equals(f.Id, crmAddinType.TypeFullName, StringComparison.CurrentCultureIgnoreCase));
            
            if (newVersion == null) {
                Logger.Warning("Addin " + crmAddinType.AddinTypeId + " is not in the server list. Leaving.");
                return VersionResult.Invalid;
            }

            try {
                // A missing path, or a path with no file behind it, leads to a CrmDownload result
                // that carries the remote version and URL.
                if (crmAddinType.AssemblyLocation.IsNullOrEmpty() || !File.Exists(crmAddinType.AssemblyLocation))
                {
                    Logger.Warning("Addin " + crmAddinType.AddinTypeId + " does not exist locally. " + crmAddinType.AssemblyLocation);
                    return new VersionResult(VersionUpdateAction.CrmDownload, newVersion.Version.ToString(), newVersion.Url, newVersion.Name);
                }

                // If the file has no FileVersion, or it cannot be parsed, the Version constructor
                // throws; the catch below logs the exception and rethrows it.
                var localVersion = new System.Version(FileVersionInfo.GetVersionInfo(crmAddinType.AssemblyLocation).FileVersion);
                if (localVersion >= newVersion.Version) {
                    return new VersionResult(VersionUpdateAction.None, newVersion.Version.ToString(), newVersion.Url, newVersion.Name);
                }

                Logger.Info($"Addin {crmAddinType.AddinTypeId}. Local version: {localVersion}, remote version: {newVersion.Version} ({newVersion.Classification})");
                // Only the update case copies Advisory and Classification. The server list cannot
                // make a CRM update anything stronger than Optional.
                return new VersionResult(VersionUpdateAction.Optional, newVersion.Version.ToString(), newVersion.Url, newVersion.Name) {
                    Advisory = newVersion.Advisory,
                    Classification = newVersion.Classification
                };
            }
            catch(Exception e) {
                Logger.Exception(e);
                throw;
            }
        }

        protected virtual VersionResult Evaluate(Version newVersion)
        {
            // Only the local Revision number is compared with the rule values; Major and Minor are
            // not.
            var localVersion = UcEnvironment.Version.Revision;
            string updateUrl = "";
            var action = VersionUpdateAction.None;

            foreach (var rule in newVersion.Rules)
            {
                decimal n = rule.Value;
                // Rules are applied in document order; an operator other than LT, EQ or LE
                // (case-insensitive) never matches.
                VersionUpdateAction a = ActionToVersionUpdateActionMap[rule.action];
                var op = rule.@operator;

                bool r = false;

                switch (op.ToUpperInvariant())
                {
                    // Example: local revision 120 with a rule "lt" 150 upper-cases to "LT", and
                    // 120 < 150 gives a match.
                    case "LT": r = localVersion < n; break;
                    case "EQ": r = localVersion == n; break;
                    case "LE": r = localVersion <= n; break;
                    default:
                        break;
                }

                // A matching rule replaces the current action only if its action compares greater,
                // so the greatest matching action wins whatever the rule order. UpdateUrl is taken
                // only when some rule matches; otherwise the result keeps an empty URL and None.
                if (r && a > action)
                {
                    action = a;
                    updateUrl = newVersion.UpdateUrl;
                }
            }

            // The result's version string is built as "Major.Minor.Revision" from the server
            // document, e.g. "5.2.130".
            return new VersionResult(action, $"{newVersion.Major}.{newVersion.Minor}.{newVersion.Revision}", updateUrl, null);
        }

        private async Task<Version> DownloadVersionXml(VersionCheckInfo info)
        {
            var url = BuildXmlUrl(info);
            return (await _httpClient.Value.GetStringAsync(url)).DeserializeFromXml<Version>();
        }

        protected virtual string BuildXmlUrl(VersionCheckInfo info)
        {
            var url = Branding.Branding.Current.GetString("UpgradeUrlString");
            if (url.IsNullOrEmpty()) {
                // Unlike the CRM URL, a missing upgrade URL is an error here, because the XML
                // version check cannot run without it.
                throw new InvalidOperationException("UpgradeUrl is missing!");
            }

            var uri = new UriBuilder(url);

            var query = HttpUtility.ParseQueryString(string.Empty);
            query["ProductId"] = info.ProductId;
            query["ProductCode"] = info.ProductCode;
            query["Major"] = info.Version.Major.ToString();
            query["Minor"] = info.Version.Minor.ToString();
            query["Revision"] = info.Version.Revision.ToString();

            uri.Query = query.ToString();

            return uri.ToString();
        }

        /// <summary>
        /// XML-serializable form of the server's version document. The root element is named after
        /// the class, and each entry of the Rules array is a "Rule" element.
        /// </summary>
        [Serializable]
        [DesignerCategory("code")]
        [XmlType(AnonymousType = true)]
        [XmlRoot(Namespace = "", IsNullable = false)]
        public class Version
        {
            private string nameField;

            private decimal majorField;

            private byte minorField;

            private ushort revisionField;

            private ushort brandNumberField;

            private byte forceDowngradeField;

            private string currStatusField;

            private string updateUrlField;

            private VersionRule[] rulesField;

            public string Name
            {
                get => this.nameField;
                set => this.nameField = value;
            }

            public decimal Major
            {
                get => this.majorField;
                set => this.majorField = value;
            }

            public byte Minor
            {
                get => this.minorField;
                set => this.minorField = value;
            }

            public ushort Revision
            {
                get => this.revisionField;
                set => this.revisionField = value;
            }

            public ushort BrandNumber
            {
                get => this.brandNumberField;
                set => this.brandNumberField = value;
            }

            public byte ForceDowngrade
            {
                get => this.forceDowngradeField;
                set => this.forceDowngradeField = value;
            }

            public string CurrStatus
            {
                get => this.currStatusField;
                set => this.currStatusField = value;
            }

            public string UpdateUrl
            {
                get => this.updateUrlField;
                set => this.updateUrlField = value;
            }

            [XmlArrayItem("Rule", IsNullable = false)]
            public VersionRule[] Rules
            {
                get => this.rulesField;
                set => this.rulesField = value;
            }
        }

        /// <summary>
        /// A single rule: "operator" and "action" are XML attributes, and the element's text is
        /// parsed as the decimal threshold, e.g. a rule with operator "LE", action "force" and text
        /// 120.
        /// </summary>
        [Serializable]
        [DesignerCategory("code")]
        [XmlType(AnonymousType = true)]
        public class VersionRule
        {
            private string operatorField;

            private string actionField;

            private decimal valueField;

            [XmlAttribute]
            public string @operator
            {
                get => this.operatorField;
                set => this.operatorField = value;
            }

            [XmlAttribute]
            public string action
            {
                get => this.actionField;
                set => this.actionField = value;
            }

            [XmlText]
            public decimal Value
            {
                get => this.valueField;
                set => this.valueField = value;
            }
        }

        public void Dispose() {
            // Checking IsValueCreated avoids building a client only to dispose it.
            if(_httpClient.IsValueCreated) {
                _httpClient.Value.Dispose();
            }
        }
    }
}
