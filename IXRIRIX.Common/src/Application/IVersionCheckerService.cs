/*
 * Defines the update-check service contract, a no-op implementation that reports no update, and a
 * static holder whose Default starts as that no-op. The request types carry product and CRM add-in
 * details for checks. VersionResult turns an update action into header and prompt text. For CRM
 * add-ins it uses the Classification and Advisory text when present, and otherwise fixed phrases.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;
using IXRIRIX.Common.CrmAddin;

namespace IXRIRIX.Common.Application {

    /// <summary>
    /// Contract for checking, downloading and applying product and CRM add-in updates.
    /// </summary>
    public interface IVersionCheckerService {
        Task<VersionResult> CheckNewVersion(VersionCheckInfo info);
        Task<VersionResult> CheckCrmAddinVersion(CrmVersionCheckInfo info, CrmAddinType crmAddinType);
        Task<KeyValuePair<string, string>[]> FetchCrmAddinInfo(CrmVersionCheckInfo info);
        Task<bool> ApplyVersion(VersionResult version);
        string GetInstallerFileName(VersionResult v);
        Task DownloadWithProgress(string outputFile, VersionResult version, CancellationToken ctToken, Action<double> onProgress = null);
    }

    /// <summary>
    /// Returns completed tasks holding Invalid results, false or an empty array, and an empty file
    /// name, so nothing is checked, downloaded or applied.
    /// </summary>
    public class NullVersionCheckerService : IVersionCheckerService {
        public NullVersionCheckerService() { }
        public Task<bool> ApplyVersion(VersionResult version) => Task.FromResult(false);
        public string GetInstallerFileName(VersionResult v) => string.Empty;
        public Task DownloadWithProgress(string outputFile, VersionResult version, CancellationToken ctToken, Action<double> onProgress = null) => Task.CompletedTask;
        public Task<VersionResult> CheckCrmAddinVersion(CrmVersionCheckInfo info, CrmAddinType crmAddinType) => Task.FromResult(VersionResult.Invalid);
        public Task<KeyValuePair<string,string>[]> FetchCrmAddinInfo(CrmVersionCheckInfo info) => Task.FromResult(Array.Empty<KeyValuePair<string, string>>());
        public Task<VersionResult> CheckNewVersion(VersionCheckInfo info) => Task.FromResult(VersionResult.Invalid);
    }

    /// <summary>
    /// Process-wide holder for the service; Initialize only assigns Default.
    /// </summary>
    public static class VersionCheckerService {
        [Obsolete("Set Default property instead")]
        public static void Initialize(IVersionCheckerService e) => Default = e;
        public static IVersionCheckerService Default { get; set; } = new NullVersionCheckerService();
    }

    public class VersionCheckInfo {
        public string ProductCode { get; set; }
        /// <summary>
        /// These defaults apply when a caller leaves the values unset: a fixed product id and
        /// version 1.0.
        /// </summary>
        public string ProductId { get; set; } = "Venus";
        public Version Version { get; set; } = new Version(1, 0);
    }

    public class CrmVersionCheckInfo {
        public string Username { get; set; }
        public Version Version { get; set; }
        public string[] Licenses { get; set; }
        public string Platform { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
    }

    /// <summary>
    /// Result of a version check. UpdateAction picks the text, and a non-null CrmAddinDescription
    /// marks this as a CRM add-in result.
    /// </summary>
    public class VersionResult {
        /// <summary>
        /// Fixed texts for each update level, with separate wording for CRM add-in updates.
        /// </summary>
        public static class Phrases {
            public const string MandatoryHeader = "Mandatory update required";
            public const string MandatoryPrompt = "There is a mandatory update available. This is a security update so it should be installed now.";
            public const string RecommendedHeader = "Recommended update available";
            public const string RecommendedPrompt = "There is a recommended update available. To ensure system stability we recommend you to install as soon as possible.";
            public const string OptionalHeader = "Optional update available";
            public const string OptionalPrompt = "There is an optional update available. To ensure best performance it is recommended you upgrade this software.";

            public const string MandatoryHeaderCrm = "Update required";
            public const string MandatoryPromptCrm = "There is a mandatory update. It should be installed now to use this integration.";
            public const string RecommendedHeaderCrm = "Recommended update available";
            public const string RecommendedPromptCrm = "There is a recommended update available. It is recommended you upgrade to ensure the best performance for this integration.";
            public const string OptionalHeaderCrm = "Optional update available";
            public const string OptionalPromptCrm = "There is an optional update available. You can upgrade to get the latest version of this integration.";
            
            public const string DownloadPromptCrm = "New CRM addin will be installed";
        }

        /// <summary>
        /// Shared no-update result with action None and an empty version and URL, so HeaderPhrase
        /// and PromptPhrase return null.
        /// </summary>
        public static VersionResult Invalid { get; } = new VersionResult(VersionUpdateAction.None, string.Empty, string.Empty);
        /// <summary>
        /// For CRM add-in results, replaces the default prompt when it is non-null.
        /// </summary>
        public string Advisory { get; set; }
        /// <summary>
        /// For CRM add-in results, replaces the default header when it is non-null.
        /// </summary>
        public string Classification { get; set; }
        public string CrmAddinDescription { get; }
        public string DownloadUrl { get; }

        /// <summary>
        /// crmAddinDescription decides IsCrmAddin: passing null, the default, makes this a product
        /// result even if Advisory or Classification are set later.
        /// </summary>
        public VersionResult(VersionUpdateAction updateAction, string newVersion, string downloadUrl, string crmAddinDescription = null) {
            UpdateAction = updateAction;
            NewVersion = newVersion;
            DownloadUrl = downloadUrl;
            CrmAddinDescription = crmAddinDescription;
        }
        /// <summary>
        /// For example, Recommended with CrmAddinDescription "X" and a null Classification gives
        /// "Recommended update available", and with Classification "Minor" it gives "Minor".
        /// CrmDownload returns the description itself, and None returns null.
        /// </summary>
        public string HeaderPhrase {
            get {
                switch (UpdateAction) {
                case VersionUpdateAction.Mandatory:
                    // These literals match the Phrases header constants, so wording changes must
                    // be made in both places.
                    return IsCrmAddin ? Classification??"Update required" : "Mandatory update required";
                case VersionUpdateAction.Optional:
                    return IsCrmAddin ? Classification??"Optional update available" : "Optional update available";
                case VersionUpdateAction.Recommended:
                    return IsCrmAddin ? Classification??"Recommended update available" : "Recommended update available";
                case VersionUpdateAction.CrmDownload:
                    return CrmAddinDescription;
                default:
                    return null;
                }
            }
        }
        /// <summary>
        /// CrmDownload always prompts with the fixed download text and ignores Advisory. The other
        /// levels mirror HeaderPhrase, using Advisory in place of Classification.
        /// </summary>
        public string PromptPhrase {
            get {
                switch (UpdateAction) {
                case VersionUpdateAction.CrmDownload:
                    return Phrases.DownloadPromptCrm;
                case VersionUpdateAction.Mandatory:
                    // The inline CRM defaults equal the matching Phrases constants.
                    return IsCrmAddin ? Advisory ?? "There is a mandatory update. It should be installed now to use this integration." : Phrases.MandatoryPrompt;
                case VersionUpdateAction.Optional:
                    return IsCrmAddin ? Advisory??"There is an optional update available. You can upgrade to get the latest version of this integration." : Phrases.OptionalPrompt;
                case VersionUpdateAction.Recommended:
                    return IsCrmAddin ? Advisory??"There is a recommended update available. It is recommended you upgrade to ensure the best performance for this integration." : Phrases.RecommendedPrompt;
                default:
                    return null;
                }
            }
        }
        /// <summary>
        /// Any non-null description, even an empty one, counts as a CRM add-in result.
        /// </summary>
        public bool IsCrmAddin => CrmAddinDescription != null;
        public string NewVersion { get; }
        public VersionUpdateAction UpdateAction { get; }
    }
}
