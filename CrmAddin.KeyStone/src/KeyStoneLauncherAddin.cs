/*
 * Opens the configured URL template with the caller's number when a host call event passes the
 * configured filters, either through the system's default handler or through a chosen app. Load
 * reads the settings and requires a URL, then creates the handled-id set and subscribes to call
 * changes and removals, so no event can arrive before that state exists. Each call id triggers at
 * most one launch while it is tracked, and its removal event forgets the id. Unload detaches the
 * change handler and shuts the event handler down.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
using CrmAddin.Common.Events;

namespace CrmAddin.KeyStone
{
    [CrmAddinDescription(Author = "JDX", Description = AddinDescription, WithEvents = true)]
	public sealed class KeyStoneLauncherAddin : CrmAddinBase
	{
		private const string AddinDescription = "KeyStone Launcher";
		internal KeyStoneLauncherSettings Settings { get; private set; }

		public override string Description => AddinDescription;

		private readonly IAddinHost _host;
		private AddinHostEventHandler _eventHandler;

		public KeyStoneLauncherAddin(string id, IAddinHost host)
			: base(id)
		{
			_host = host;
		}

		public override ICrmConfiguration CreateConfiguration()
		{
			return new KeyStoneLauncherConfig(this);
		}

		public override async Task Load(IKeyValueStorage storage)
		{
			await InitializeSettingsAsync(storage).ConfigureAwait(false);
            // An empty Url stops Load before any handler is attached, so an unconfigured addin
            // never receives call events.
            if (string.IsNullOrEmpty(Settings.Url))
				throw new UserFriendlyException("Configuration required.");

            // The set is created before the subscriptions below because both handlers read it.
            _handledCallIds = new ConcurrentHashSet<string>();
			_eventHandler = new AddinHostEventHandler(Description, _host);
			_eventHandler.CallChanged += CallChanged;
			_eventHandler.CallRemoved += CallRemoved;
		}

        /// <summary>
        /// Ids of calls that have already launched; Add returning false is what prevents a second
        /// launch when later change events arrive for the same call.
        /// </summary>
        private ConcurrentHashSet<string> _handledCallIds;

        private void CallRemoved(object sender, MergedCallModel e)
        {
            // Forgetting ended calls keeps the set limited to live ones; an id that never launched
            // is simply not found.
            if (_handledCallIds.Remove(e.Id))
            {
                Logger.Trace($"Forgot call {e.Id}. Count: {_handledCallIds.Count}.");
            }
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
		{
            // Null storage gives default settings, whose Url is null, so Load then throws the
            // configuration error.
            Settings = storage == null ? new KeyStoneLauncherSettings() : await KeyStoneLauncherSettings.LoadAsync<KeyStoneLauncherSettings>(storage).ConfigureAwait(false);
		}

		/// <summary>
		/// Checks run in order: direction, state, remote party, number; each rejection logs and
		/// returns, and any exception is logged here rather than leaving the handler.
		/// </summary>
		private void CallChanged(object sender, MergedCallModel call)
		{
			try
			{
                if (!Common.Events.EventHelper.DirectionWantedEx(Settings.EventSettings.CallDirections, call.Direction))
                {
                    Logger.Trace($"Ignoring event. Call with direction '{call.Direction}' does not match configured direction filter: [{string.Join(", ", Settings.EventSettings.CallDirections)}].");
                    return;
                }

                if (!Common.Events.EventHelper.StateWanted(call, Settings.EventSettings.CallTypes))
                {
                    Logger.Trace($"Ignoring event. Call with state '{call.CallState}' does not match configured type filter: [{string.Join(", ", Settings.EventSettings.CallTypes)}].");
                    return;
                }

                if (call.RemoteParty == null)
                {
                    Logger.Warning($"Cannot handle call event because Remote Party is not set. Call: {call}.");
                    return;
                }

                // E.164 picks E164, "Dial string" picks DialString, and any other value, including
                // "Display format" or an unknown string, falls to DisplayTel.
                var tel = Settings.TelephoneNumberFormat == KeyStoneLauncherSettings.E164Format 
                    ? call.RemoteParty.E164 
                    : Settings.TelephoneNumberFormat == KeyStoneLauncherSettings.DialFormat
                    ? call.RemoteParty.DialString
                    : call.RemoteParty.DisplayTel;

                if (string.IsNullOrWhiteSpace(tel))
				{
					Logger.Warning($"Cannot handle call event because Remote Party telephone number is blank. Call: {call}. Participants: [{string.Join("; ", call.Participants.Select(p => p.VerboseDescription()))}].");
					return;
				}

				if (_handledCallIds.Add(call.Id))
				{
					Logger.Trace($"Handling call {call}. Count: {_handledCallIds.Count}.");

					// Every {{tel}} in the template is replaced, e.g. "search?q={{tel}}" with "+1
					// 555;0100" becomes "search?q=+1 5550100".
					string url = Settings.Url.Replace("{{tel}}", SanitizeTel(tel));
					// With no PopApp the URL itself is started, so the system's associated handler
					// opens it; otherwise the URL is the argument string for PopApp.
					if(string.IsNullOrEmpty(Settings.PopApp))
					{
                        Logger.Trace("Process.Start(\"" + url + "\")");
						System.Diagnostics.Process.Start(url);
                    }
					else
					{
                        Logger.Trace("Process.Start(\"" + Settings.PopApp + "\", \"" + url + "\")");
                        System.Diagnostics.Process.Start(Settings.PopApp, url);
                    }
				}
			}
			catch (Exception ex)
			{
				Logger.Exception(ex);
			}
		}

		private static string SanitizeTel(string tel)
		{
			// Keeps letters, digits and the characters space + - ( ) * # . and drops everything
			// else; null passes through unchanged.
			return tel == null ? null : new string(tel.Where(c => char.IsLetterOrDigit(c) || " +-()*#.".IndexOf(c) >= 0).ToArray());
		}

        public override Task Unload()
        {
			// The null check and reset make a repeated Unload, or one after a failed Load, do
			// nothing.
			if (_eventHandler != null)
			{
				_eventHandler.CallChanged -= CallChanged;
				_eventHandler.Shutdown();
				_eventHandler = null;
			}
			return Task.CompletedTask;
		}
    }
}
