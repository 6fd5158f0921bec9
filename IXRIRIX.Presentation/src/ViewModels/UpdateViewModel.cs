/*
 * Describes the software update status for display. The constructor maps the last version result's
 * update action to a fixed state message and decides whether a download is offered. Download
 * progress and the install and download flags can be set afterwards, and each raises change
 * notification through SetField.
 */
using IXRIRIX.Common;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.ViewModels
{
	public class UpdateViewModel : TranslatableViewModel
	{
		private const string UpToDate = "Your software is up to date";
        private const string Optional = "There is a new optional version available to download";
        private const string Mandatory = "There is a mandatory update available to download";
        private const string Recommended = "There is a new recommended version available to download";


        private string _translatedState;
		private string _state;
		private bool _canDownload;
		private double _progress;
		private bool _canInstall;
		public UpdateViewModel(VersionResult lastVersion = null)
		{
			// A null result counts as None, which means up to date.
			var updateAction = lastVersion?.UpdateAction ?? VersionUpdateAction.None;
			// Install is never enabled at construction; only a later setter can turn it on.
			CanInstall = false;

            switch (updateAction)
            {
                case VersionUpdateAction.Optional:
                    State = Optional;
                    // A pending update offers a download only if a download URL is present. For
                    // example, Mandatory with an empty URL shows the mandatory message but leaves
                    // CanDownload false.
                    CanDownload = (lastVersion != null ? !lastVersion.DownloadUrl.IsNullOrEmpty() : false);
                    break;
                case VersionUpdateAction.Recommended:
                    State = Recommended;
                    CanDownload = (lastVersion != null ? !lastVersion.DownloadUrl.IsNullOrEmpty() : false);
                    break;
                case VersionUpdateAction.Mandatory:
                    State = Mandatory;
                    CanDownload = (lastVersion != null ? !lastVersion.DownloadUrl.IsNullOrEmpty() : false);
                    break;
                // None and any unlisted action show the up-to-date message with nothing to
                // download.
                default:
                    State = UpToDate;
                    CanDownload = false;
                    CanInstall = false;
                    break;
            }
			// Runs after State is assigned, so the translation covers the chosen message.
			Translate();
		}

        
		public bool CanInstall
		{
			get => _canInstall;
			set => SetField(ref _canInstall, value);
		}

		public bool CanDownload
		{
			get => _canDownload;
			set => SetField(ref _canDownload,value);
		}

		public double DownloadProgress
		{
			get => _progress;
			set => SetField(ref _progress, value);
		}

		public string TranslatedState
		{
			get => _translatedState;
			set => SetField(ref _translatedState, value);
		}

		[Translatable(nameof(TranslatedState))]
		public string State
		{
			get => _state;
			set => SetField(ref _state, value);
		}
	}
}
