/*
 * Imports configuration left by an earlier desktop client version into the current session: login
 * credentials, presence favourites, dialing and events add-in settings, and CRM add-in setups. The
 * constructor ties each import to an outside signal: credentials follow discovery, presence
 * follows peer changes, and each login runs settings, events and CRMs in turn on a background
 * task. Settings.xml is found and parsed through a per-instance cache, while Presence.xml is read
 * again on each attempt. The presence, settings, events and CRM imports share one async lock and a
 * static per-process flag, and every kind also writes an empty marker file beside its source so
 * later runs skip it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.XPath;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin.Dialing;
using IXRIRIX.Common.Addin.Events;
using static IXRIRIX.Common.Addin.Events.Configuration;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Branding;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Utils;
using IXRIRIX.Domain.Models;
using Nito.AsyncEx;

namespace IXRIRIX.Domain.Managers
{
	/// <summary>
	/// Importer from Venus v3 (WPF)
	/// </summary>
	public class ImportV3Manager : IImportV3Manager
	{
		/// <summary>
		/// Marker extensions fed to Path.ChangeExtension, so a source of Settings.xml gets a
		/// sibling such as Settings.crms.imported; presence uses the default "imported" extension
		/// instead.
		/// </summary>
		private const string CrmsImportedExt = "crms.imported";
		private const string CredsImportedExt = "creds.imported";
		private const string SettingsImportedExt = "settings.imported";
		private const string EventsImportedExt = "events.imported";

		private readonly UcSession _session;
		private readonly ICrmAddinManager _crmAddinManager;
		private readonly IFavouritesManager _favouritesManager;
		private readonly IPeerHubManager _peerHubManager;
		private readonly IKeyValueStorageFactory _storageFactory;
		/// <summary>
		/// Case-insensitive lookups from raw V3 event fields to trigger enums; DoImportEvents falls
		/// back to the All member when a value is missing or not listed.
		/// </summary>
		private readonly Dictionary<string, CallStateMatch> V3CallStateMap = new Dictionary<string, CallStateMatch>(StringComparer.OrdinalIgnoreCase)
			{
				{ "connected", CallStateMatch.Connected },
				{ "completed", CallStateMatch.Completed },
				{ "missed", CallStateMatch.Missed },
				{ "ringing", CallStateMatch.Ringing },
			};
		private readonly Dictionary<string, CallDirectionMatch> V3CallDirectionMap = new Dictionary<string, CallDirectionMatch>(StringComparer.OrdinalIgnoreCase)
			{
				{ "o", CallDirectionMatch.Outbound },
				{ "i", CallDirectionMatch.Inbound },
			};
		private readonly Dictionary<string, CallScopeMatch> V3CallScopeMap = new Dictionary<string, CallScopeMatch>(StringComparer.OrdinalIgnoreCase)
			{
				{ "1", CallScopeMatch.Internal },
				{ "0", CallScopeMatch.External },
			};
		/// <summary>
		/// Serializes the four login/peer-driven imports, so a peer change arriving during the
		/// login task waits rather than running dialogs or writes concurrently.
		/// </summary>
		private readonly AsyncLock _importOverlapLock = new AsyncLock();
		/// <summary>
		/// Filled lazily by ReadSettings; a null result is not cached, so the directory search
		/// repeats on the next call until something is found.
		/// </summary>
		private V3Settings _v3Settings;

		/// <summary>
		/// Static, so one attempt counts for every instance in the process; nothing here resets
		/// them to false, so only a restart allows another attempt.
		/// </summary>
		private static bool IsPresenceProcessed { get; set; }
		private static bool IsSettingsProcessed { get; set; }
		private static bool IsEventsProcessed { get; set; }
		private static bool IsCrmsProcessed { get; set; }

		#region .ctor

		public ImportV3Manager(UcSession session, ICrmAddinManager crmAddinManager, IFavouritesManager favouritesManager, IDiscoveryManager discoveryManager, IPeerHubManager peerHubManager, IKeyValueStorageFactory storageFactory)
		{
			_session = session;
			_crmAddinManager = crmAddinManager;
			_favouritesManager = favouritesManager;
			_peerHubManager = peerHubManager;
			_storageFactory = storageFactory;

			// When discovery already happened, credentials are imported synchronously inside the
			// constructor; otherwise each Discovered event triggers an attempt and the creds
			// marker stops repeats.
			if (discoveryManager.IsDiscovered)
			{
				ImportCreds();
			}
			else
			{
				discoveryManager.Discovered += (sender, args) =>
					{
						ImportCreds();
					};
			}

			// Each peer change queues a presence attempt on the thread pool; the early returns in
			// ImportPresence make extra attempts cheap until one proceeds.
			_peerHubManager.PeersChanged += (sender, args) =>
				{
					Task.Run(ImportPresence);
				};

			session.LoggedIn += (sender, args) =>
				{
					Task.Run(async () =>
						{
							// One blob is shared by ImportSettings and ImportEvents, which both
							// modify it in place, so it is pushed once below; each step has its
							// own try so a failure in one does not stop the next.
							var cfg = _session.GetConfigurationBlob();
							var settingsImported = false;
							var eventsImported = false;
							try
							{
								settingsImported = await ImportSettings(cfg);
							}
							catch
							{
							}
							try
							{
								eventsImported = await ImportEvents(cfg);
							}
							catch
							{
							}
							try
							{
								// Pushed only when at least one of the two steps reported a change
								// to the blob.
								if (eventsImported || settingsImported) await _session.UpdateConfiguration(cfg, true);
							}
							catch (Exception ex)
							{
								// Nothing reached the server, so the markers are removed and a later
								// process imports the settings and events again.
								Logger.Warning("Failed to push imported configuration: " + ex.Message);
								// Only the markers for the kinds that reported a change are
								// removed; the static flags stay set, so the retry happens in a
								// later process.
								try
								{
									var v3 = ReadSettings();
									if (v3 != null && settingsImported) ClearProcessed(v3.FileName, SettingsImportedExt);
									if (v3 != null && eventsImported) ClearProcessed(v3.FileName, EventsImportedExt);
								}
								catch (Exception clearEx)
								{
									Logger.Warning("Failed to remove import markers: " + clearEx.Message);
								}
							}

							try
							{
								// Runs after the push because DoImportV3Crm fetches its own
								// configuration blob and pushes it separately.
								await ImportCrms();
							}
							catch
							{
							}
						});
				};
		}

		#endregion

		private V3Settings ReadSettings()
		{
			return _v3Settings ?? (_v3Settings = LocateAndLoadSettings());
		}

		private void ImportCreds()
		{
			Logger.Trace();

			// Checked before any file is read, so with the branding switch off nothing is located
			// or marked.
			if (!Branding.Other.ImportCredentials.Value)
			{
				Logger.Debug("Don't import V3 creds");
				return;
			}

			try
			{
				var v3 = ReadSettings();
				if (v3 == null) return;

				// Credentials use neither the lock nor a static flag; the marker file is their
				// only guard against repeats.
				if (IsAlreadyProcessed(v3.FileName, CredsImportedExt))
				{
					Logger.Debug("Not imported creds from " + v3.FileName + " - already processed");
					return;
				}

				var dev = v3.MainDevice;

				// The username is stored encrypted and the server as plain text.
				var pref = Preferences.Default;
				Logger.Debug("Found V3 username: " + dev.User + ", server: " + dev.Server);
				pref.SetEncryptedString((PreferencesKey)"Login.Username", dev.User);
				pref.SetString((PreferencesKey)"Login.Server", dev.Server);

				// Own try so a password decode failure only loses the password: username and
				// server are already stored and the marker is still written below, so the password
				// is not attempted again.
				try
				{
					if (!dev.Password.IsNullOrEmpty())
					{
						var decodedText = V3PasswordDecoder.DecodeText(dev.Password);
						pref.SetEncryptedString((PreferencesKey)"Login.Password", decodedText);
					}
				}
				catch (Exception ex)
				{
					Logger.Warning("Failed to decode password: " + ex.Message);
				}

				SetProcessed(v3.FileName, CredsImportedExt);

			}
			catch (Exception ex)
			{
				// Failures before SetProcessed leave no marker, so the next discovery or start
				// tries again.
				Logger.Warning("Something wrong importing V3 creds: " + ex.Message);
			}
		}

		private async Task ImportCrms()
		{
			Logger.Trace();

			// Returning early for a missing login or missing settings leaves IsCrmsProcessed
			// false, so a later login in the same process can retry.
			using (await _importOverlapLock.LockAsync())
			{
				if (IsCrmsProcessed)
				{
					Logger.Debug("Crms import will not be carried out for this process");
					return;
				}

				if (!_session.IsLoggedIn) return;
				var v3 = ReadSettings();
				if (v3 == null) return;

				if (IsAlreadyProcessed(v3.FileName, CrmsImportedExt))
				{
					IsCrmsProcessed = true;
					Logger.Debug("Crms not imported from " + v3.FileName + " - already processed");
					return;
				}

				try
				{
					// A settings file with no CRM entries still counts as imported and gets a
					// marker.
					var hasCrms = v3.Crms != null && v3.Crms.Any();

					var imported = true;
					if (hasCrms)
					{
						imported = await DoImportV3Crm(v3.Crms);
					}

					// DoImportV3Crm returns false only when the user answers No, so no marker is
					// written and the question returns next start; the finally still blocks
					// retries in this process, and exceptions propagate without a marker.
					if (imported)
					{
						SetProcessed(v3.FileName, CrmsImportedExt);
					}
				}
				finally
				{
					IsCrmsProcessed = true;
				}
			}
		}

		private async Task ImportPresence()
		{
			Logger.Trace();

			using (await _importOverlapLock.LockAsync())
			{
				if (IsPresenceProcessed)
				{
					Logger.Debug("Presence import will not be carried out for this process");
					return;
				}

				if (!_session.IsLoggedIn)
					return; // no point

				// for large mode we can't wait for all peers to be downloaded before importing favourites
				//	so wait for at least one peerhub change
				if (!_peerHubManager.IsLargeMode && !_peerHubManager.Peers.Any())
					// either not logged in or peers collection is still being populated
					return;

				// LocateAndLoadPresence returns a (null, null) tuple rather than null when nothing
				// is found, so FileName is the not-found signal.
				var v3 = LocateAndLoadPresence();

				if (v3.FileName == null)
				{
					Logger.Debug("Don't import V3 presence because it wasn't found");
					return;
				}

				// Checked after locating the file, so a branding-disabled presence feature leaves
				// no marker and the flag unset.
				if (!Branding.General.PresenceEnabled.Value)
				{
					Logger.Debug("Don't import V3 presence because it's disabled in branding");
					return;
				}

				if (IsAlreadyProcessed(v3.FileName))
				{
					IsPresenceProcessed = true;
					Logger.Debug("Not imported from " + v3.FileName + " - already processed");
					return;
				}

				try
				{
					// No leaves no marker so the question returns next start; Cancel writes the
					// marker without importing; Yes writes it when DoImportV3Presence returns
					// true, which it does whenever it completes.
					var userPick = await Platform.Current.ShowQuestionDialog((string)(TranslatedString)"Import Configuration", (string)(TranslatedString)"User presence from a previous installation has been found. Would you like to import it?", DialogStyle.YesNoCancel);
					var processed = userPick != DialogResult.No;
					if (userPick == DialogResult.Yes) processed = await DoImportV3Presence(v3.Presence);

					if (processed)
					{
						SetProcessed(v3.FileName);
					}
				}
				catch (Exception ex)
				{
					Logger.Warning("General warning has occured during import: " + ex.Message);
					// Rethrown after logging; the flag is still set in finally, and the exception
					// ends the Task.Run task started by the PeersChanged handler.
					throw;
				}
				finally
				{
					IsPresenceProcessed = true;
				}
			}
		}

		#region Events import

		private async Task<bool> ImportEvents(ConfigurationBlob cfg)
		{
			Logger.Trace();

			// Checked outside the lock, so a disabled branding switch returns without waiting on
			// other imports.
			if (!Branding.Other.ImportEvents.Value)
			{
				Logger.Debug("Don't import V3 events");
				return false;
			}

			using (await _importOverlapLock.LockAsync())
			{
				if (IsEventsProcessed)
				{
					Logger.Debug("Import events will not be carried out for this process");
					return false;
				}

				if (!_session.IsLoggedIn)
					return false;
				var v3 = ReadSettings();
				if (v3 == null) return false;

				if (IsAlreadyProcessed(v3.FileName, EventsImportedExt))
				{
					IsEventsProcessed = true;
					Logger.Debug("Events not imported from " + v3.FileName + " - already processed");
					return false;
				}

				var res = false;
				try
				{
					res = DoImportEvents(cfg, v3);
					// The marker is written even when DoImportEvents found nothing usable, so an
					// events section with no supported entries is not re-examined on later runs.
					SetProcessed(v3.FileName, EventsImportedExt);
				}
				catch (Exception ex)
				{
					Logger.Warning("General warning has occured during import: " + ex.Message);
					// Rethrown after logging with no marker written; the login task's empty catch
					// swallows it and leaves eventsImported false.
					throw;
				}
				finally
				{
					IsEventsProcessed = true;
				}
				return res;
			}
		}

		private static string MapParameters(string v3Params, CallDirectionMatch match)
		{
			// Rewrites V3 %placeholders% into {Call.*} tokens; caller and called depend on
			// direction, e.g. "%Call\CallerContact\Tel%" becomes {Call.LocalTel} for Outbound but
			// {Call.RemoteTel} for Inbound or All.
			return v3Params.ToSafeString().ReplaceAll(new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
				{
					{"%Id%", "{Call.Id}" },
					{"%IsOutbound%", "{Call.Direction}"},
					{"%Call\\CallerContact\\Tel%", match == CallDirectionMatch.Outbound ? "{Call.LocalTel}" : "{Call.RemoteTel}"},
					{"%Call\\CalledContact\\Tel%", match == CallDirectionMatch.Outbound ? "{Call.RemoteTel}" : "{Call.LocalTel}"},
					{"%Call\\Contact\\Tel%", "{Call.RemoteTel}"},
					{"%Call\\Contact\\DisplayTel%", "{Call.RemoteTel}"},
					{"%Call\\DurationTotal%", "{Call.Duration}"}
				});
		}

		private bool DoImportEvents(ConfigurationBlob cfg, V3Settings s)
		{
			if (s.Events == null)
				return false;

			// Each V3 event becomes one trigger/action Item; entries that yield no trigger or no
			// action are logged and skipped rather than failing the whole import.
			var configItems = new List<Item>();
			var counter = 0;
			foreach (var v3 in s.Events)
			{
				IXRIRIX.Common.Addin.Events.Trigger trigger = null;
				counter++;
				Logger.Debug($"Importing event {counter}/{s.Events.Length}: {v3.Category}...");
				// Only "custom" (a labelled button) and "call" categories produce triggers,
				// compared after lower-casing.
				switch (v3.Category?.ToLower())
				{
					case "custom":
						trigger = new ButtonTrigger { Label = v3.Text };
						break;
					case "call":
						// Null fields are replaced by an empty key because Dictionary lookups
						// throw on a null key; e.g. Id "Ringing", Direction "i", External "0"
						// yields Ringing, Inbound, External.
						trigger = new CallTrigger
						{
							CallState = V3CallStateMap.GetValueOrDefault(v3.Id ?? string.Empty, CallStateMatch.All),
							CallDirection = V3CallDirectionMap.GetValueOrDefault(v3.Direction ?? string.Empty, CallDirectionMatch.All),
							CallScope = V3CallScopeMap.GetValueOrDefault(v3.External ?? string.Empty, CallScopeMatch.All),
						};
						break;
				}
				if (trigger == null)
				{
					Logger.Warning($"Importing event {counter}/{s.Events.Length}: {v3.Category}... Failed (unsupported category)");
					continue;
				}
				ActionInfo action = null;
				// Button triggers pass All, so their caller/called placeholders map the same way
				// as inbound calls.
				var parameters = MapParameters(v3.Parameters, (trigger as CallTrigger)?.CallDirection ?? CallDirectionMatch.All);
				// An application of "msgbox" shows a message box, any other application runs that
				// program, and with no application the parameters are used as a URL when they are
				// mailto: or an absolute URI.
				if (v3.Application != null)
				{
					if (v3.Application.Equals("msgbox", StringComparison.OrdinalIgnoreCase))
					{
						action = new ShowMessageBoxActionInfo { Parameters = parameters };
					}
					else
					{
						action = new RunExternalProgramActionInfo { Program = v3.Application, Parameters = parameters };
					}
				}
				else if (parameters != null)
				{
					// ultra hack: apple mail can't handle mailto: calls with urlencoded values; but URI.TryCreate -> CanOpenUrl does urlencoding even with preparsed string
					if (parameters.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) || Uri.TryCreate(parameters, UriKind.Absolute, out var uri))
					{
						action = new OpenWebPageActionInfo { Url = parameters };
					}
				}

				if (action == null)
				{
					Logger.Warning($"Importing event {counter}/{s.Events.Length}: {v3.Category}... Failed (unsupported application {v3.Application}, params: {v3.Parameters})");
					continue;
				}
				Logger.Debug($"Importing event {counter}/{s.Events.Length}: {v3.Category}... Done ({trigger.GetType().Name}, {action.GetType().Name})");
				configItems.Add(new Item(trigger, action));
			}

			// The EventsAddin entry is replaced only when something was imported, so an existing
			// events configuration is not overwritten with an empty list.
			if (configItems.Any())
			{
				cfg.Addins["EventsAddin"] = new ConfigurationBlob.AddinBlob
				{
					Enabled = true,
					Configuration = new IXRIRIX.Common.Addin.Events.Configuration { Items = configItems }.Save(),
				};
			}

			// The count is tracked even when zero.
			Analyst.Current.TrackEvent("ImportV3.Events", new Dictionary<string, string>
				{
					{"ImportedEvents", configItems.Count.ToString()},
				});
			return configItems.Any();
		}

		#endregion

		#region Settings import

		private async Task<bool> ImportSettings(ConfigurationBlob cfg)
		{
			Logger.Trace();

			using (await _importOverlapLock.LockAsync())
			{
				if (IsSettingsProcessed)
				{
					Logger.Debug("Import settings will not be carried out for this process");
					return false;
				}

				if (!_session.IsLoggedIn) return false;
				var v3 = ReadSettings();
				if (v3 == null) return false;

				if (IsAlreadyProcessed(v3.FileName, SettingsImportedExt))
				{
					IsSettingsProcessed = true;
					Logger.Debug("Settings not imported from " + v3.FileName + " - already processed");
					return false;
				}

				var res = false;
				try
				{
					// Unlike events, exceptions are logged and swallowed here; the marker is
					// written only if DoImportSettings completed, while the flag is set either
					// way.
					res = DoImportSettings(cfg, v3);
					SetProcessed(v3.FileName, SettingsImportedExt);
				}
				catch (Exception ex)
				{
					Logger.Warning("General warning has occured during import: " + ex.Message);
				}
				finally
				{
					IsSettingsProcessed = true;
				}
				return res;
			}
		}

		private bool DoImportSettings(ConfigurationBlob cfg, V3Settings s)
		{
			Logger.Trace();

			var doPush = false;
			// Any Dialing section replaces the DialingAddin entry, keeping only textboxes of type
			// "Windows"; doPush becomes true even if that list ends up empty.
			if (s.Dialing != null)
			{
				cfg.Addins["DialingAddin"] = new ConfigurationBlob.AddinBlob
				{
					Enabled = true,
					Configuration = new IXRIRIX.Common.Addin.Dialing.Configuration
					{
						AppDialing = s.Dialing.AppDialing,
						ClipboardDialing = s.Dialing.ClipboardDialing,
						FocusDialing = s.Dialing.FocusDialing,
						AppDialingInfos = s.Dialing.ApplicationTextboxes.ToEnumerableWithNullCheck().Where(w => w.Type.Equals("Windows", StringComparison.OrdinalIgnoreCase)).Select(z => new IXRIRIX.Common.Addin.Dialing.Configuration.AppDialingInfo
							{
								ClassName = z.Textbox,
								ProcessName = z.Application,
								InfoType = IXRIRIX.Common.Addin.Dialing.Configuration.InfoType.StandardWindowsApp,
								FormName = z.Form,
							}).ToList(),
					}.Save()
				};
				doPush = true;
			}

			// Only the first permanent add-in whose type is cloud contacts is used; with none
			// available the option is ignored.
			if (s.MainDevice.UseCloudContacts)
			{
				var cloudAddin = _crmAddinManager.PermanentAddins.FirstOrDefault(f => f.Type.IsCloudContacts);
				if (cloudAddin != null)
				{
					cfg.Items["ConfigurationItems.PermanentContactsAddinTypeId"] = cloudAddin.Type.AddinTypeId;
					doPush = true;
				}
			}

			// True means cfg was changed and needs pushing.
			return doPush;
		}

		#endregion

		#region Presence import

		private async Task<bool> DoImportV3Presence(V3Presence v3)
		{
			Logger.Trace();

			// Ids is a comma-separated list; from each entry the part after the first colon is
			// taken via Optional(1), trimmed and passed through DigitsOnly, and entries that end
			// up empty are dropped.
			var parsedNumbers = v3.Ids.ToSafeString().Split(',').Where(w => !w.IsNullOrEmpty()).Select(s =>
			{
				var pp = s.Trim().Split(':').Optional(1);
				return pp?.Trim().DigitsOnly();
			}).Where(w => !w.IsNullOrEmpty()).ToArray();

			Logger.Debug($"Import {parsedNumbers.Length} parsed numbers. " +
					$"Total peers: {_peerHubManager.Peers.Count()} (large mode: {_peerHubManager.IsLargeMode}), favourites: {_favouritesManager.Favourites.Length}");

			var toImport = new List<PeerModel>();
			foreach (var parsedNumber in parsedNumbers)
			{
				// In large mode peers are not all loaded, so a server search takes the first
				// match; otherwise the in-memory peers are scanned by their telephone index.
				PeerHubPeerModel peer;
				if (_peerHubManager.IsLargeMode)
					peer = (await _peerHubManager.SearchPeers(new SearchParametersModel(parsedNumber) { Count = 1 })).FirstOrDefault();
				else
					peer = _peerHubManager.Peers.FirstOrDefault(f => f.TelephonesIndex.Contains(parsedNumber));

				if (peer == null)
				{
					Logger.Debug("V3 peer " + parsedNumber + " not found in V4 peers");
					continue;
				}

				// Peers already in favourites are skipped and so count as "not imported" in the
				// final dialog, together with numbers that found no peer.
				if (_favouritesManager.IsFavourite(peer.Id))
				{
					Logger.Debug("V3 peer " + parsedNumber + " (" + peer.Id + ") is already in favourites");
					continue;
				}

				toImport.Add(new PeerModel(peer));
			}

			Logger.Debug($"Importing {toImport.Count} records into favourites");
			await _favouritesManager.AddToFavourites(toImport);

			// Shown after the favourites call completes; the method then reports success
			// regardless of how many records were added.
			await Platform.Current.ShowInfoDialog((string)(TranslatedString)"Import finished", new TranslatedString("Imported: <1>, not imported: <2>", toImport.Count, (parsedNumbers.Length - toImport.Count)));
			return true;
		}

		private static V3Settings LocateAndLoadSettings()
		{
			Logger.Trace();

			// The branding value is a list of directory names relative to the application-data
			// folders; the first directory giving a document that contains a MainDevice wins.
			var locations = Branding.Other.ImportCrmConfiguratonDirectory.Value;
			if (!locations.Any()) return null;

			foreach (var dir in locations)
			{
				Logger.Debug("Trying to load V3 settings from " + dir);
				var doc = ReadSettingsFrom(dir, out var fileName);

				if (doc == null)
				{
					Logger.Debug("Main device not loaded from " + dir + " - empty/invalid/not exist");
					continue;
				}

				var md = ParseMainDevice(doc);
				if (md == null)
				{
					Logger.Debug("Not imported from " + dir + " - no MainDevice found");
					continue;
				}

				// ParseCrms yields lazily, so it is materialized here while the document is in
				// hand.
				var crms = ParseCrms(doc).ToArray();
				var dialing = ParseDialing(doc);
				var events = ParseEvents(doc);

				return new V3Settings(fileName)
				{
					MainDevice = md,
					Crms = crms,
					Dialing = dialing,
					Events = events,
				};
			}

			return null;
		}

		private static (string FileName, V3Presence Presence) LocateAndLoadPresence()
		{
			// Presence is looked up only under the per-user application-data folder, unlike
			// settings which also try the machine-wide folder.
			var locations = Branding.Other.ImportCrmConfiguratonDirectory.Value;
			if (!locations.Any())
			{

				Logger.Warning($"No directories provided ({Branding.Other.ImportCrmConfiguratonDirectory.Value})");
				return (null, null);
			}

			foreach (var dir in locations)
			{
				var fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), dir, "Presence.xml");
				Logger.Debug("Trying to import V3 presence from " + fileName);
				if (!File.Exists(fileName)) continue;

				try
				{
					// Ids is null when the element is missing; a parse error is logged and the
					// next directory is tried.
					var doc = File.ReadAllText(fileName).ToXDocument();
					return (fileName, new V3Presence
					{
						Ids = doc.XPathSelectElement("./Values/Ids")?.Value,
					});
				}
				catch (Exception ex)
				{
					Logger.Error("There's something wrong during parsing the presence " + ex.Message);
				}
			}

			return (null, null);
		}

		#endregion

		#region Crms

		private async Task<bool> DoImportV3Crm(IEnumerable<V3Crm> addins)
		{
			// Type names of add-ins the user owns; matched add-ins outside this set are added to
			// the unlocked list below.
			var nonRestricted = _crmAddinManager.OwnedAddins.Select(s => s.Type.TypeFullName).ToSet(StringComparer.OrdinalIgnoreCase);

			// Pairs each legacy add-in available here with the V3 CRM entry whose ShortName equals
			// its type name, ignoring case, and drops add-ins with no match.
			var toImport = _crmAddinManager.AllAvailableAddins.Where(w => w.Type.IsLegacy).Select(s => new
			{
				V4Addin = s,
				V3Addin = addins.FirstOrDefault(f => f.ShortName.Equals(s.Type.TypeFullName, StringComparison.OrdinalIgnoreCase))
			}).Where(w => w.V3Addin != null).ToArray();

			if (!toImport.Any())
			{
				Logger.Debug("Nothing to import. Leaving");
				// True so that the caller writes the marker and the settings are not examined
				// again.
				return true;
			}

			var prompt = new StringBuilder();
			prompt.AppendLine((string)(TranslatedString)"CRM configuration from a previous installation has been found:");
			prompt.AppendLine();
			prompt.AppendLine(string.Join(Environment.NewLine, toImport.Select(s => s.V4Addin.Description)));
			prompt.AppendLine();
			prompt.AppendLine((string)(TranslatedString)"Would you like to import it?");
			var userPick = await Platform.Current.ShowQuestionDialog((string)(TranslatedString)"Import Configuration", prompt.ToString(), DialogStyle.YesNoCancel);
			// No returns false so the caller writes no marker; Cancel returns true so the import
			// is skipped but marked as done.
			if (userPick == DialogResult.No) return false;
			if (userPick == DialogResult.Cancel) return true;

			var toBeUnlocked = new HashSet<string>();
			var cfg = _session.GetConfigurationBlob();
			foreach (var import in toImport)
			{
				var addin = import.V3Addin;

				// Entries are keyed by the V3 Id, so an existing entry with the same Id is
				// replaced; the V3 frequency is taken as seconds.
				cfg.CrmAddins[addin.Id] = new ConfigurationBlob.CrmAddinBlob(import.V4Addin.Type.AddinTypeId)
				{
					Name = addin.Name,
					Cached = addin.Cached,
					Enabled = true,
					CreateActivityOnCallEnd = addin.ActivityCreate,
					ShowActivityOnCall = addin.ActivityShow,
					Priority = addin.Priority,
					CacheFrequency = addin.Frequency,
					CacheFrequencyUnit = CacheFrequencyUnit.Seconds,
				};

				if (!nonRestricted.Contains(import.V4Addin.Type.TypeFullName))
					toBeUnlocked.Add(import.V4Addin.Type.TypeFullName);

				var storage = _storageFactory.GetCrmAddinStorage(addin.Id);
				// The raw XML of the V3 CRM element is kept in that add-in's storage under
				// "Config".
				await storage.SetString("Config", addin.Raw);
			}

			if (toBeUnlocked.Any())
			{
				// add unlocked with imported ones
				var unlock = UcEnvironment.UnlockedAddins.ToSet();
				toBeUnlocked.ForEach(f => unlock.Add(f));
				// Merged with the existing set so earlier unlocks are kept and duplicates
				// collapse.
				UcEnvironment.UnlockedAddins = unlock.ToArray();
			}

			await _session.UpdateConfiguration(cfg, true);

			return true;
		}

		#endregion

		#region Common

		private static void ClearProcessed(string fileName, string ext)
		{
			// Removes the marker that SetProcessed wrote for the same source file and extension.
			File.Delete(Path.ChangeExtension(fileName, ext));
		}

		private static void SetProcessed(string fileName, string ext = "imported")
		{
			// A marker is an empty file whose name is the source file with its extension replaced;
			// only its existence matters.
			File.WriteAllText(Path.ChangeExtension(fileName, ext), string.Empty);
		}

		private static bool IsAlreadyProcessed(string fileName, string ext = "imported")
		{
			return File.Exists(Path.ChangeExtension(fileName, ext));
		}

		#endregion

		#region XML parsing

		private static V3MainDevice ParseMainDevice(XDocument doc)
		{
			// Takes the first element in document order whose local name starts with "MainDevice",
			// ignoring case, wherever it sits.
			var e = doc.Descendants().FirstOrDefault(w => w.Name.LocalName.StartsWith("MainDevice", StringComparison.OrdinalIgnoreCase));
			if (e == null) return null;

			var v3Device = new V3MainDevice
			{
				Server = e.Element("Ip")?.Value?.ReplaceAll(new[] { "https://", "http://" }, string.Empty),
				User = e.Element("User")?.Value,
				Password = e.Element("Password")?.Value,
				UseCloudContacts = e.Element("UseCloudContacts")?.Value == "Yes",
			};

			return v3Device;
		}

		private static V3Event[] ParseEvents(XDocument doc)
		{
			var e = doc.Descendants().FirstOrDefault(w => w.Name.LocalName.StartsWith("Events", StringComparison.OrdinalIgnoreCase));
			if (e == null) return null;

			List<V3Event> parsed = null;
			var v3Apps = e.Element("Applications");
			if (v3Apps == null) return null;

			parsed = new List<V3Event>();
			// looks weird, however v3 seems to iterate with 1-based index
			for (var i = 1; i < int.MaxValue; i++)
			{
				// Children are read as Event1, Event2 and so on, stopping at the first missing
				// number, so with Event1, Event2 and Event4 present only two are read.
				var v3App = v3Apps.Element($"Event{i}");
				if (v3App == null) break;

				parsed.Add(new V3Event
				{
					Id = v3App.Element("Id")?.Value,
					Direction = v3App.Element("Direction")?.Value,
					Category = v3App.Element("Category")?.Value,
					External = v3App.Element("External")?.Value,
					Application = v3App.Element("Application")?.Value,
					Parameters = v3App.Element("Parameters")?.Value,
					Text = v3App.Element("Text")?.Value,
				});
			}
			// Null is returned when the Events or Applications element is missing, which
			// DoImportEvents treats as nothing to import.
			return parsed.ToArray();
		}

		private static V3Dialing ParseDialing(XDocument doc)
		{
			var e = doc.Descendants().FirstOrDefault(w => w.Name.LocalName.StartsWith("Dialing", StringComparison.OrdinalIgnoreCase));
			if (e == null) return null;
			var v3ApplicationTextboxes = e.Element("ApplicationTextboxes");

			List<V3ApplicationTextbox> parsed = null;
			if (v3ApplicationTextboxes != null)
			{
				parsed = new List<V3ApplicationTextbox>();
				// looks weird, however v3 seems to iterate with 1-based index
				for (var i = 1; i < int.MaxValue; i++)
				{
					// Same numbered scan as events, using Textbox1, Textbox2 and so on.
					var v3App = v3ApplicationTextboxes.Element($"Textbox{i}");
					if (v3App == null) break;

					parsed.Add(new V3ApplicationTextbox
					{
						Type = v3App.Element("Type")?.Value,
						Application = v3App.Element("Application")?.Value,
						Form = v3App.Element("Form")?.Value,
						Textbox = v3App.Element("Textbox")?.Value,
					});
				}
			}

			// Each flag is true only when its element holds exactly "1"; ApplicationTextboxes
			// stays null when the element is missing.
			var dialing = new V3Dialing
			{
				ClipboardDialing = e.Element("ClipboardOn")?.Value == "1",
				FocusDialing = e.Element("FocusOn")?.Value == "1",
				AppDialing = e.Element("ApplicationOn")?.Value == "1",
				ApplicationTextboxes = parsed,
			};

			return dialing;
		}

		private static IEnumerable<V3Crm> ParseCrms(XDocument doc)
		{
			// Matches elements whose local name starts with "CRM" (case-sensitive) anywhere in the
			// document.
			foreach (var xe in doc.Descendants().Where(w => w.Name.LocalName.StartsWith("CRM")))
			{
				var shortName = xe.Element("ShortName")?.Value;
				var fileName = xe.Element("Filename")?.Value;
				var name = xe.Element("Name")?.Value;
				var id = xe.Element("Id")?.Value;
				// A missing element gives false for these flags, true for Disabled and 0 for
				// Frequency.
				var cached = xe.Element("Cached").IfNull(() => false, e => e.Value == "1");
				var acreate = xe.Element("ActivityCreate").IfNull(() => false, e => e.Value == "1");
				var ashow = xe.Element("ActivityCreate").IfNull(() => false, e => e.Value == "1");
				var disable = xe.Element("Disabled").IfNull(() => true, e => e.Value == "1");
				var freq = xe.Element("Frequency").IfNull(() => 0, e => e.Value.ToSafe(0));
				// Priority comes from the name suffix, e.g. CRM2 gives 2, converted with
				// ToSafe(0).
				var priority = xe.Name.LocalName.Substring(3).ToSafe(0);

				// The whole element, including its tag, is kept as XML text for the add-in's
				// storage.
				var raw = xe.ToString();

				yield return new V3Crm
				{
					Raw = raw,
					Cached = cached,
					Filename = fileName,
					Name = name,
					ShortName = shortName,
					Id = id,
					ActivityCreate = acreate,
					ActivityShow = ashow,
					Disabled = disable,
					Frequency = freq,
					Priority = priority
				};
			}
		}

		private static XDocument ReadSettingsFrom(string dir, out string fileName)
		{
			fileName = null;
			// The machine-wide application-data folder is tried first and the per-user folder only
			// when that yields no document; fileName follows whichever attempt ran last, so it is
			// null when neither succeeds.
			var res = GenNewReadSettings(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
			fileName = res.FileName;
			if (res.Doc == null)
			{
				res = GenNewReadSettings(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
				fileName = res.FileName;
			}
			return res.Doc;

			(XDocument Doc, string FileName) GenNewReadSettings(string appDataDir)
			{
				var settingsFile = Path.Combine(appDataDir, dir, "Settings.xml");

				if (!File.Exists(settingsFile)) return (null, null);
				var xml = File.ReadAllText(settingsFile);
				if (xml.IsNullOrEmpty()) return (null, null);

				var doc = xml.ToXDocument();

				// A document whose DeviceMode is "user", ignoring case, is rejected as if no file
				// existed.
				var devMode = doc.Descendants("DeviceMode").SingleOrDefault()?.Value;
				if (devMode?.ToLower() == "user") return (null, null);

				return (doc, settingsFile);
			}
		}

		#endregion

		#region DTO-s

		/// <summary>
		/// Parsed contents of one Settings.xml; FileName is the path from which the marker file
		/// names are derived.
		/// </summary>
		private class V3Settings
		{
			public string FileName { get; }

			public V3Settings(string fileName)
			{
				FileName = fileName;
			}

			public V3MainDevice MainDevice { get; set; }
			public V3Dialing Dialing { get; set; }
			public V3Crm[] Crms { get; set; }
			public V3Event[] Events { get; internal set; }
		}

		private class V3MainDevice
		{
			public string Server { get; set; }
			public string User { get; set; }
			public string Password { get; set; }
			public bool UseCloudContacts { get; set; }
		}

		private class V3ApplicationTextbox
		{
			public string Type { get; set; }
			public string Application { get; set; }
			public string Form { get; set; }
			public string Textbox { get; set; }
		}

		private class V3Dialing
		{
			public bool ClipboardDialing { get; set; }
			public bool FocusDialing { get; set; }
			public bool AppDialing { get; set; }
			public List<V3ApplicationTextbox> ApplicationTextboxes { get; set; }
		}

		/// <summary>
		/// One numbered Event element with its child values kept as raw strings for DoImportEvents
		/// to map.
		/// </summary>
		private class V3Event
		{
			public string Id { get; set; }
			public string Direction { get; set; }
			public string External { get; set; }
			public string Category { get; set; }
			public string Application { get; set; }
			public string Text { get; set; }
			public string Parameters { get; internal set; }

			[VerboseDescription]
			public override string ToString()
			{
				return $"Id: {this.Id}, Direction: {this.Direction}, External: {this.External}, Category: {this.Category}, Application: {this.Application}, Text: {this.Text}, Parameters: {this.Parameters}";
			}
		}

		/// <summary>
		/// One CRM element; Raw holds its full XML and Priority comes from the number in its
		/// element name.
		/// </summary>
		private class V3Crm
		{
			public string Raw { get; set; }
			public string ShortName { get; set; }
			public string Filename { get; set; }
			public string Name { get; set; }
			public bool Cached { get; set; }
			public int Frequency { get; set; }
			public bool ActivityCreate { get; set; }
			public bool ActivityShow { get; set; }
			public string Id { get; set; }
			public bool Disabled { get; set; }
			public int Priority { get; set; }
		}

		/// <summary>
		/// Holds the raw comma-separated Ids text from Presence.xml, parsed later by
		/// DoImportV3Presence.
		/// </summary>
		private class V3Presence
		{
			public string Ids { get; set; }
		}

		#endregion
	}
}
