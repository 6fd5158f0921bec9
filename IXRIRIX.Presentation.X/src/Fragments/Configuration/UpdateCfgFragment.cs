/*
 * Configuration fragment with one button that drives application updates. Depending on the bound
 * UpdateViewModel, the button shows Install, Download, progress with Cancel, or N/A. A click
 * raises Install or Download with Starting and Completed callbacks for the handler to invoke. A
 * running download keeps a cancellation source, so the next click cancels it instead of starting
 * anything. Text and enabled state are recomputed whenever the model is replaced or raises
 * PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using MyWebWindow;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Common.X.ConfigContent;
using IXRIRIX.Common.X.Extensions;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments.Configuration;
using IXRIRIX.Presentation.ViewModels;
using IXRIRIX.Presentation.X.Views;

namespace IXRIRIX.Presentation.X.Fragments.Configuration
{
    [ConfigFragment(ConfigFragmentType.Update)]
    public class UpdateCfgFragment : BaseCfgFragment, IUpdateCfgFragment
    {
        private readonly ContentElementWrapper _button;
        private UpdateViewModel _updateState;
        /// <summary>
        /// Non-null only while a download started here is running. It is cleared in that download's
        /// Completed callback and decides whether a click cancels.
        /// </summary>
        private CancellationTokenSource _cancelToken;

        public UpdateCfgFragment(BaseView parent)
            : base(parent, ConfigFragmentType.Update)
        {
            _button = ContentElement.CreateWithNewId("Button")
                .WithTitle("N/A")
                .WithText("Download")
                .CreateWrapper();
            _button.ButtonClick += (sender, args) => OnClick();
        }

        void OnClick()
        {
            // A click during a download cancels it. The source stays set until Completed runs, so
            // further clicks only cancel again.
            if (_cancelToken != null)
            {
                _cancelToken.Cancel();
                return;
            }

            // Install is checked before Download, the same order UpdateControls uses to pick the
            // button text.
            if (_updateState.CanInstall)
            {
                Install.Raise(this, new AsyncEventArgs
                {
                    Starting = () =>
                    {
                        _button.UpdateEnabled(false);
                        return Task.FromResult(true);
                    },
                    Completed = exception =>
                    {
                        // The button stays disabled after the install finishes, whether it
                        // succeeded or failed.
                        _button.UpdateEnabled(false);
                        if (exception != null)
                            Platform.Current.ShowException(exception, "Error");
                    },
                });
                return;
            }

            if (_updateState.CanDownload)
            {
                // Created before raising, so the handler receives its token and any click during
                // the download reaches the cancel branch.
                _cancelToken = new CancellationTokenSource();
                Download.Raise(this, new DownloadAsyncEventArgs
                {
                    CancellationToken = _cancelToken.Token,
                    Starting = () =>
                    {
                        _button.UpdateEnabled(false);
                        return Task.FromResult(true);
                    },
                    Completed = exception =>
                    {
                        _button.UpdateEnabled(true);
                        _cancelToken = null;
                        // A cancelled download ends quietly; any other exception is shown to the
                        // user.
                        if (exception != null && !(exception is OperationCanceledException))
                            Platform.Current.ShowException(exception, "Error");
                    },
                });
            }
        }

        public event EventHandler<DownloadAsyncEventArgs> Download;
        public event EventHandler<AsyncEventArgs> Install;

        public override void SetLoaded()
        {
            base.SetLoaded();
            _button.Parent = (WebWindow)Parent;
        }

        public override Content[] CreateContent()
        {
            return new[] { new Content(null, new[] { _button.Element }) };
        }

        public UpdateViewModel UpdateState
        {
            get { return _updateState; }
            set
            {
                // Unsubscribing the old model before switching stops a replaced model from still
                // updating this button.
                if (_updateState != null)
                    _updateState.PropertyChanged -= UpdateStateOnPropertyChanged;

                _updateState = value;
                if (_updateState != null)
                    _updateState.PropertyChanged += UpdateStateOnPropertyChanged;

                UpdateControls();
            }
        }

        void UpdateStateOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateControls();
        }

        void UpdateControls()
        {
            // Without a model the button reads N/A and is disabled.
            if (UpdateState == null)
            {
                _button.UpdateText("N/A");
                _button.UpdateEnabled(false);
                return;
            }

            _button.UpdateTitle(UpdateState.TranslatedState, false);
            if (UpdateState.CanInstall)
            {
                _button.UpdateEnabled(true);
                _button.UpdateText("Install");
                return;
            }

            if (UpdateState.CanDownload)
            {
                _button.UpdateEnabled(true);
                _button.UpdateText("Download");
                return;
            }

            // Reached during a download while the model offers neither install nor download. The
            // cast truncates the progress, so 42.7 shows "42%" followed by the translated Cancel
            // text.
            if (_cancelToken != null)
            {
                _button.UpdateEnabled(true);
                _button.UpdateText(((int)UpdateState.DownloadProgress) + "%" + "Cancel".Translate());
                return;
            }

            // Any other state, including no running download, leaves the button disabled.
            _button.UpdateEnabled(false);
        }
    }
}
