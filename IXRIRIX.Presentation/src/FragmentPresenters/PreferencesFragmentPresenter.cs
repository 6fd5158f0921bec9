/*
 * Loads the string preferences a fragment asks for, keeps them in step with changes made
 * elsewhere, and saves the values the fragment submits. Keys listed in EncryptedPreferences are
 * read and written through the encrypted-string calls; all other keys are plain strings. A save
 * first asks the fragment for permission, then writes the value, may start a contact sync, and
 * reports completion or the error back.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Managers;
using IXRIRIX.Presentation.EventArgs;
using IXRIRIX.Presentation.Fragments;

namespace IXRIRIX.Presentation.FragmentPresenters
{
    public class PreferencesFragmentPresenter : FragmentPresenter<IPreferencesFragment>
    {
        private readonly IPlatformManager _platformManager;

        /// <summary>
        /// Keys stored encrypted; any key not in this list is read and written as a plain string.
        /// </summary>
        private static readonly string[] EncryptedPreferences =
            {"Login.Password"};

        public PreferencesFragmentPresenter(IViewPresenter parent, IPlatformManager platformManager = null) :
            base(parent)
        {
            _platformManager = platformManager;
        }

        protected override void OnAttachFragment()
        {
            base.OnAttachFragment();
            Common.Preferences.Preferences.Default.StringSet += PreferencesOnStringSet;

            // Each key is loaded in its own try block, so an unreadable preference is logged and
            // skipped and the rest still load.
            foreach (var key in Fragment.RequiredPreferences)
                try
                {
                    var value = EncryptedPreferences.Contains(key)
                        ? Common.Preferences.Preferences.Default.GetEncryptedOrLegacyStringOrDie((Common.Preferences.PreferencesKey) key, true)
                        : Common.Preferences.Preferences.Default.GetString((Common.Preferences.PreferencesKey) key);

                    Fragment.LoadPreference(key, value);
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                }

            Fragment.SavePreference += FragmentOnSavePreference;
        }

        private void PreferencesOnStringSet(object sender, StringSetEventArgs e)
        {
            OnFragment(f =>
            {
                if (f.RequiredPreferences.Contains(e.Key))
                    f.LoadPreference(e.Key, e.Value);
            });
        }

        private async void FragmentOnSavePreference(object sender, PreferenceEventArgs args)
        {
            Exception ex = null;
            try
            {
                // After this await the save may continue on a pool thread. Completion is still
                // reported from the finally block, including when the fragment declines and the
                // method returns early.
                if (!await args.InvokeStarting().ConfigureAwait(false))
                    return;

                SavePreference(args.Name, args.Value);
                OnPreferenceSet(args.Name);
            }
            catch (Exception exception)
            {
                ex = exception;
            }
            finally
            {
                OnFragment(f => args.InvokeCompleted(ex));
            }
        }

        private void OnPreferenceSet(string name)
        {
            switch (name)
            {
                case "Synchronization.IncludeDialThroughPrefix":
                case "Synchronization.SyncContactMethod":
                    // Either synchronization key starts a contact sync in the background, without
                    // waiting for it.
                    Task.Run(() => _platformManager.ForceSyncContacts());
                    break;
            }
        }

        private void SavePreference(string name, string value)
        {
            // The handler is detached during this write so the fragment is not reloaded with the
            // value it just saved, then attached again.
            Common.Preferences.Preferences.Default.StringSet -= PreferencesOnStringSet;

            if (EncryptedPreferences.Contains(name))
                Common.Preferences.Preferences.Default.SetEncryptedString((Common.Preferences.PreferencesKey) name, value);
            else
                Common.Preferences.Preferences.Default.SetString((Common.Preferences.PreferencesKey) name, value);

            Common.Preferences.Preferences.Default.StringSet += PreferencesOnStringSet;
        }

        protected override void OnDetachFragment()
        {
            base.OnDetachFragment();
            Common.Preferences.Preferences.Default.StringSet -= PreferencesOnStringSet;
            Fragment.SavePreference -= FragmentOnSavePreference;
        }
    }
}
