/*
 * Shows an update prompt whose page reports user choices through callbacks. Each choice is tracked
 * in analytics and either raises an event for the host or closes the window. The host then reports
 * back through SetProgress, SetDownloadState, DownloadFinished and InstallFinished. On load, the
 * update action picks the image, the criticality and the text sent to the page as "load_config".
 * The window starts 1 pixel tall; the page sets the real size through "form_resize".
 */
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Application;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Graphics;

using IXRIRIX.Common.Utils;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Common.X.Utils;

using System.Drawing;

using System;
using MyWebWindow;
using MyWebWindow.Extensions;
using MyWebWindow.Misc;
using MyWebWindow.Native;

namespace IXRIRIX.Common.X.Misc
{
	public class PUNWindow : WebWindow
	{
		private readonly VersionResult _version;
		/// <summary>
		/// Set only for CrmDownload, so a successful download goes straight to Install instead of
		/// showing the succeeded state.
		/// </summary>
		private bool _autoInstallAfterDownload;

		public PUNWindow(VersionResult version) : base(new NativeWindowConfiguration
		{
			Minimizable = false,
			Maximizable = false,
			Frameless = true,
			Resizable = false,
			Title = "Update available".Translate(),
			Size = new Size(500, 1).ScalingAware(),
			TopMost = true,
			ShowInTaskbar = false,
			ShowIcon = false,
		})
		{
			_version = version;
			this.ApplyBranding();
			LoadHtmlFromResource("PUNWindow.PUNWindow.html");
		}

		public event EventHandler Download;
		public event EventHandler CancelDownload;
		public event EventHandler Install;

		[Brandable(nameof(BrandingStrings.AboutLogoImage), Modifier = BrandingModifiers.Buffer)]
		private RawImage LogoImage { get; set; }

		[Brandable(nameof(BrandingStrings.ProductNameString))]
		private string ProductName { get; set; }

		public bool Result { get; private set; }

		[Callback("form_resize")]
		private void OnFormResize(EventData e)
		{
			// The page reports its content size in unscaled pixels. The window is resized with
			// scaling applied and then recentered.
			NativeWebWindow.ContentSize = new Size(e.Payload.Value<int>("width"), e.Payload.Value<int>("height")).ScalingAware();
			NativeWebWindow.CenterScreen();
		}

		[Callback("remind")]
		private void OnRemind()
		{
			// "Remind" and "ignore" both record Pun.Ignored and close, leaving Result false.
			Analyst.Current.TrackEvent("Pun.Ignored");
			Close();
		}

		[Callback("cancel")]
		private void OnCancel()
		{
			CancelDownload?.Invoke(this, System.EventArgs.Empty);
		}

		[Callback("ignore")]
		private void OnIgnore()
		{
			Analyst.Current.TrackEvent("Pun.Ignored");
			Close();
		}

		[Callback("install")]
		private void OnInstall()
		{
			Analyst.Current.TrackEvent("Pun.Install");
			Install?.Invoke(this, System.EventArgs.Empty);
		}

		[Callback("download")]
		private void OnDownload()
		{
			Analyst.Current.TrackEvent("Pun.Download");
			Download?.Invoke(this, System.EventArgs.Empty);
		}

		protected override void OnLoaded(JavaScriptEventEventArgs e)
		{
			base.OnLoaded(e);
			Analyst.Current.TrackEvent("Pun.Update.Triggered", DictionaryUtils.CreateStringDictionaryAndAdd("Version", _version.NewVersion));

			string srcImg, criticality;
			string header = _version.IsCrmAddin ? _version.CrmAddinDescription : ProductName;
			string title = _version.HeaderPhrase;
			string newVersion = _version.NewVersion;
			string prompt = _version.PromptPhrase;
			// Optional and CrmDownload share the green image and the "optional" criticality.
			// CrmDownload also swaps the title for the add-in description and drops the header.
			// Any other action throws.
			switch (_version.UpdateAction)
			{
				case VersionUpdateAction.Optional:
					srcImg = "green_update.png";
					criticality = "optional";
					break;
				case VersionUpdateAction.Recommended:
					srcImg = "orange_update.png";
					criticality = "recommended";
					break;
				case VersionUpdateAction.Mandatory:
					srcImg = "red_update.png"; 
					criticality = "mandatory";
					break;
				case VersionUpdateAction.CrmDownload:
					srcImg = "green_update.png";
					criticality = "optional";
					title = _version.CrmAddinDescription;
					header = null;
					_autoInstallAfterDownload = true;
					break;
				default:
					throw new InvalidOperationException(_version.UpdateAction.ToString());
			}

			// LogoImage or a resource that cannot be found yields a null data URI for that image
			// slot.
			this.SendFromCSharp("load_config", new
			{
				isCrmAddin = _version.IsCrmAddin,
				criticality,
				img = new {custom = LogoImage?.ToDataUri(), sync = LocateResource(srcImg)?.ToDataUri()},
				phrases = new { name = header, title, version = newVersion, prompt}
			});
		}

		public void SetProgress(int progress)
		{
			this.SendFromCSharp("set_progress", progress);
		}

		public void SetDownloadState(string state)
		{
			this.SendFromCSharp("set_download_state", state);
		}
		/// <summary>
		/// Result is true only when the install reported no exception. The window closes either
		/// way.
		/// </summary>
		public void InstallFinished(Exception ex)
		{
			if (ex != null)
			{
				Utils.MessageBoxUtils.ShowException(ex);
				Result = false;
			}
			else
			{
				Result = true;
			}

			Close();
		}

		/// <summary>
		/// A failure shows the error and marks the download failed at 100% progress. Success either
		/// raises Install at once or shows the succeeded state.
		/// </summary>
		public void DownloadFinished(Exception ex = null)
		{
			if (ex != null)
			{
				SetProgress(100);
				SetDownloadState(DownloadStates.Failed);
				Utils.MessageBoxUtils.ShowException(ex);
			}
			else if (_autoInstallAfterDownload)
			{
				Analyst.Current.TrackEvent("Pun.Install");
				Install.Raise(this);
			}
			else
			{
				SetDownloadState(DownloadStates.Succeeded);
			}
		}

		/// <summary>
		/// String states the page understands, passed through SetDownloadState.
		/// </summary>
		public static class DownloadStates
		{
			public const string Initial = "initial";
			public const string Downloading = "downloading";
			public const string Succeeded = "succeeded";
			public const string Failed = "failed";
		}
	}
}
