/*
 * Lets a configuration fragment show and change the application log level, but only when branding
 * turns data logging on; otherwise attach, load and save do nothing beyond the base class. On
 * attach the level list is filled from the LogLevel enum and the branding default is selected.
 * LoadFrom then replaces that selection with the stored preference, and SaveTo parses the selected
 * text back into the preference.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Presentation.FragmentPresenters.Configuration;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using System.Linq;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Utils;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters {
	public class LoggingFragmentPresenter : FragmentPresenter<ILoggingFragment>, ICfgFragmentPresenter {
		/// <summary>
		/// Logging fragment presenter constructor.
		/// </summary>
		/// <param name="parent">View presenter parent.</param>
		public LoggingFragmentPresenter( IViewPresenter parent ) : base( parent ) {
		}

		protected override void OnDetachFragment() {
			base.OnDetachFragment();
		}

		protected override void OnAttachFragment() {
			base.OnAttachFragment();

			// The branding default chosen here is only a starting value, because LoadFrom
			// overwrites the selection with the saved preference.
			if ( Branding.General.DataLoggingEnabled.Value ) {
				Fragment.LogLevels = EnumViewModel.FromEnum<LogLevel>().ToArray();
				Fragment.SelectedLogLevel = Branding.General.LogLevel.Value.ToString();
			}
		}

		/// <inheritdoc/>
		public Task LoadFrom( ConfigurationBlob cfg ) {
			if ( Branding.General.DataLoggingEnabled.Value ) {
				Fragment.SelectedLogLevel = IXRIRIX.Common.Preferences.Preferences.Misc.LogLevel.ToString();
			}
			
			return Task.CompletedTask;
		}

		/// <inheritdoc/>
		public Task SaveTo( ConfigurationBlob cfg ) {
			if ( Branding.General.DataLoggingEnabled.Value ) {
				// The selected display string is converted back to a LogLevel before it is stored.
				IXRIRIX.Common.Preferences.Preferences.Misc.LogLevel = Fragment.SelectedLogLevel.ToSafeEnum<LogLevel>();
			}
			
			return Task.CompletedTask;
		}
	}
}
