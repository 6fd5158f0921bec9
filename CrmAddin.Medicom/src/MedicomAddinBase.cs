/*
 * Connects host call events to outgoing posts. Load runs these steps in order: read settings, bump
 * their version, make sure a client certificate file exists (downloading it when missing or
 * expired), build MedicomApi, then subscribe to the host's call events. Each call that passes the
 * event filter is posted once. Its id is kept in a concurrent set until the host reports the call
 * removed. Subclasses supply the description, certificate password and download address. Unload
 * takes the handlers off again.
 */
using CrmAddin.Common.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Misc;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;
using SystemTask = global::System.Threading.Tasks.Task;

namespace CrmAddin.Medicom
{
    public abstract class MedicomAddinBase : CrmAddinBase
    {
        /// <summary>
        /// Created in Load. The certificate password and intl access code it receives are fixed at
        /// that moment.
        /// </summary>
        internal MedicomApi _medicomApi;

        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;
        /// <summary>
        /// Ids of calls already posted. The set lets repeated change events for one call produce a
        /// single post.
        /// </summary>
        private ConcurrentHashSet<string> _handledCallIds;

        internal MedicomSettings Settings { get; private set; }

        internal abstract string certificatePassword { get; }
        internal abstract string pfxUrl { get; }

        /// <summary>
        /// Both paths are set in Load from Description, so each subclass gets its own folder and
        /// .pfx file under the local application data folder.
        /// </summary>
        internal string _certificateFile { get; set; }
        internal string _certificateDirectory { get; set; }

        public MedicomAddinBase(string id, IAddinHost host) : base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new MedicomConfig(this);
        }

        public override async SystemTask Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            // The upgrade reads Settings.Version, so it must run after InitializeSettingsAsync has
            // set Settings.
            await UpgradeSettingsAsync().ConfigureAwait(false);

            // Any null along the owner's number chain leaves this null. GetFormattedTel then
            // returns numbers unchanged.
            string _intlAccessCode = _host.OwnerContactExt?.Number?.ToPhoneNumber()?.Area?.Country?.IntAccess;

            _certificateDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + Path.DirectorySeparatorChar + Description;
            _certificateFile = _certificateDirectory + Path.DirectorySeparatorChar + Description + ".pfx";

            // Awaited before the API is built so a downloaded file is normally in place before the
            // first post. MedicomApi checks the file again on every post.
            await CheckCertificate().ConfigureAwait(false);

            _medicomApi = new MedicomApi(Settings, certificatePassword, _certificateFile, _intlAccessCode);

            // The set and the API exist before the handlers are attached, so CallChanged never
            // runs against null fields.
            _handledCallIds = new ConcurrentHashSet<string>();
            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
            _eventHandler.CallRemoved += CallRemoved;
        }

        private async SystemTask CheckCertificate()
        {
            if (File.Exists(_certificateFile))
            {
                // A password that cannot open the file makes this constructor throw. Nothing here
                // catches that, so Load fails.
                var cert = new X509Certificate2(_certificateFile, certificatePassword);
                DateTime expiryDate = DateTime.Parse(cert.GetExpirationDateString());
                if (expiryDate < DateTime.UtcNow)
                {
                    Logger.Debug("ERROR - Certificate has expired!");
                    await DownloadCertificate().ConfigureAwait(false);
                }
            }            
            else
            {
                Logger.Debug("Certificate not found - downloading.");
                await DownloadCertificate().ConfigureAwait(false);
            }
        }

        private async SystemTask DownloadCertificate()
        {
            // The directory is created before the try, so a failure here is not caught and
            // propagates out of Load.
            if (!Directory.Exists(_certificateDirectory))
                Directory.CreateDirectory(_certificateDirectory);

            try
            {               
                // FileMode.CreateNew below throws if the file exists, so any old copy is deleted
                // first.
                if (File.Exists(_certificateFile))
                {
                    File.Delete(_certificateFile);
                }

                using (var client = new HttpClient())
                {
                    using (var response = await client.GetAsync(pfxUrl))
                    {
                        // An error answer is not a certificate: nothing is saved, and the next Load downloads again.
                        response.EnsureSuccessStatusCode();
                        using (var stream = await response.Content.ReadAsStreamAsync())
                        {
                            using (FileStream fs = new FileStream(_certificateFile, FileMode.CreateNew))
                            {
                                await stream.CopyToAsync(fs);
                            }
                            Logger.Debug("Downloaded new certificate");
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here and Load carries on. Without a file, MedicomApi logs an
                // error and sends nothing on each post.
                Logger.Debug("Failed to download certificate " + ex.Message);
            }            
        }

        private async SystemTask InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new MedicomSettings();
            }
            else
            {
                // Loaded settings keep the storage they came from. Settings built without storage
                // have none, but those start at CurrentVersion, so the upgrade never tries to save
                // them.
                Settings = await MedicomSettings.LoadAsync(storage).ConfigureAwait(false);
            }   
        }

        private async SystemTask UpgradeSettingsAsync()
        {
            // The upgrade only stamps the new version number and saves. No other setting is
            // changed.
            if(MedicomSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");

                Settings.Version = MedicomSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        private void CallRemoved(object sender, MergedCallModel e)
        {
            // Remove reports false for ids never posted, such as filtered calls, so only posted
            // calls are logged.
            if (_handledCallIds.Remove(e.Id))
            {
                Logger.Trace($"Forgot call {e.Id}. Count: {_handledCallIds.Count}.");
            }
        }

        private void CallChanged(object sender, MergedCallModel callData)
        {
            // Filter the event data based on the configuration settings
            if (!EventHelper.PassesEventConfig(Settings, callData))
            {
                // Each part is cut to three characters. With the fixed Direction and Scope and the
                // default call types, the filter text reads 'Inb/All/Con'.
                Logger.Trace($"Ignoring {callData.Direction}/{callData.CallState} call event because it does not match the configured filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0, 3)))}'.");
                return;
            }


            // Only send one event per call.
            if (_handledCallIds.Add(callData.Id))
            {
                // Add returns false when the id is already present, so only the first passing
                // event posts. This runs on the event thread. Exceptions from the post other than
                // WebException are not caught here.
                _medicomApi.PostConnected(callData);
            }
        }

        public override SystemTask Unload()
        {
            // Takes the handlers off the events still queued (the shutdown hands them on), then stops
            // the call events, so an unloaded add-in sends nothing more.
            if (_eventHandler != null)
            {
                _eventHandler.CallChanged -= CallChanged;
                _eventHandler.CallRemoved -= CallRemoved;
            }
            _eventHandler?.Shutdown();
            return SystemTask.CompletedTask;
        }
    }
}
