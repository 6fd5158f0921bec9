/*
 * Bridges telephony host events to an external call-handler program, launching it with the
 * caller's dial string when a call starts ringing. Load reads and upgrades settings. If a host is
 * present, it then starts a background thread and subscribes to host events. The event handler
 * only queues events, and the thread drains the queue one event at a time, in arrival order.
 * Unload unsubscribes and completes the queue, which ends the thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.MicroHis
{
    [CrmAddinDescription(Author = "QX", Description = AddinDescription)]
    [CrmAddinActionFeatureParameters(
        CanCreateActivity = false,
        CanShowActivity = false,
        CanShowRecord = false)]
    // ReSharper disable once UnusedMember.Global
    public sealed class MicroHisAddin : CrmAddinBase
    {
        private const string AddinDescription = "MicroHIS";
        private readonly IAddinHost _telephony;

        public override string Description => AddinDescription;

        internal MicroHisSettings Settings { get; private set; }

        /// <summary>
        /// Ids of calls that have already launched the handler; used only on the background thread.
        /// </summary>
        private List<string> lCalls = new List<string>();
        private BlockingCollection<AddinHostEventEventArgs> _events;

        public MicroHisAddin(string id, IAddinHost telephony) : base(id)
        {
            _telephony = telephony;
        }

        public override ICrmConfiguration CreateConfiguration()
        {
            return new MicroHisConfig(this);
        }

        public override async Task Load(IKeyValueStorage storage)
        {
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            if (_telephony != null)
            {
                _events = new BlockingCollection<AddinHostEventEventArgs>();
                // Started before subscribing; as a background thread it does not keep the process
                // alive.
                new Thread(SynchronousEventHandler) {IsBackground = true}.Start();
                _telephony.Event += Telephony_Event;
            }
        }

        private void Telephony_Event(object sender, AddinHostEventEventArgs e)
        {
            try
            {
                // A null queue counts as completed, so the event is dropped and logged.
                if (!(_events?.IsAddingCompleted ?? true))
                {
                    _events?.Add(e);
                }
                else
                {
                    Logger.Error("Not adding telephony event, addin is unloading");
                }
            }
            catch (InvalidOperationException)
            {
                // CompleteAdding can run between the check above and Add, which then throws.
                Logger.Error("Failed to add telephony event, addin is unloading");
            }
        }

        private void SynchronousEventHandler()
        {
            while (!_events.IsCompleted)
            {
                try
                {
                    // Take blocks until an event arrives. After CompleteAdding, it throws
                    // InvalidOperationException once the queue is empty, which ends the loop
                    // below. Payloads other than CallsChanged are discarded.
                    switch (_events.Take().Event.Payload)
                    {
                        // Waiting here keeps handling sequential, so lCalls is never used by two
                        // events at once.
                        case CallsChangedEventModel.CallsChangedModel calls:
                            // ReSharper disable once AsyncConverter.AsyncWait
                            ProcessChangedCallsAsync(calls).Wait();
                            break;
                    }
                }
                catch (SystemException ex) when (ex is InvalidOperationException || ex is OperationCanceledException)
                {
                    break;
                }
            }
        }

        private async Task ProcessChangedCallsAsync(CallsChangedEventModel.CallsChangedModel callsChanged)
        {
            foreach (var callData in callsChanged.Calls)
            {
                await CallNotifyAsync(callData).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// With waitForExit, it blocks and returns the exit code and the collected output.
        /// Otherwise it returns Int32.MinValue at once, with null stdout and stderr. pid is set
        /// either way. Output lines are joined with no separator, so the lines "a" and "b" give
        /// "ab".
        /// </summary>
        public static int Run(string exe, string cmdline, bool waitForExit, out string stdout, out string stderr, out int pid)
        {
        	var process = new Process
        	{
        		StartInfo = new ProcessStartInfo
        		{
        			FileName = exe,
        			Arguments = cmdline,
        			UseShellExecute = false,
        			RedirectStandardOutput = true,
        			RedirectStandardError = true,
        			CreateNoWindow = true
        		}
        	};

        	var stdOutSb = new StringBuilder();
        	var stdErrSb = new StringBuilder();
        	process.OutputDataReceived += (sender, args) => { stdOutSb.Append(args.Data); };
        	process.ErrorDataReceived += (sender, args) => { stdErrSb.Append(args.Data); };

        	process.Start();
        	pid = process.Id;
            
        	process.BeginOutputReadLine();
        	process.BeginErrorReadLine();

        	if (waitForExit)
        	{
                process.WaitForExit();
        		stdout = stdOutSb.ToString();
        		stderr = stdErrSb.ToString();
        		return process.ExitCode;
                
            }

            stdout = null;
        	stderr = null;
        	return Int32.MinValue;
        }

		/// <summary>
		/// Launches the handler the first time a call id is seen ringing, and forgets the id once
		/// the call disconnects or dials, so a later ring with that id launches it again.
		/// Exceptions, including a failed launch, are logged and swallowed so the event loop keeps
		/// running.
		/// </summary>
		private async Task CallNotifyAsync(MergedCallModel callData)
		{
		    try
		    {
                if ((callData.CallState == CallState.Ringing) && !lCalls.Contains(callData.Id))
		        {
		            lCalls.Add(callData.Id);
		            // Whitespace, control characters and double quotes are stripped so the value
		            // stays one argument: "+1 555 0100" becomes "/callerid=+15550100".
		            var dialString = new string((callData?.RemoteParty?.DialString ?? "")
		                .Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c) && c != '"').ToArray());
		            var argsCallerId = $"/callerid={dialString}";
		            int proc;
		            string stdout = null;
                    string stderr = null;
                    Logger.Debug($"Running call handler utility: '\"{Settings.CallHandlerExePath}\" {argsCallerId}'");
                    // The handler runs detached; this returns once the process has started.
                    Run(Settings.CallHandlerExePath, argsCallerId, false, out stdout, out stderr, out proc);
		            if (!string.IsNullOrEmpty(stdout))
		            {
		                Logger.Trace($"Call handler utility output: {stdout}");
		            }

		            if (!string.IsNullOrEmpty(stderr))
		            {
		                Logger.Error($"Call handler utility error: {stderr}");
		            }
		        }

		        if (callData.CallState == CallState.Disconnected || callData.CallState == CallState.Dialing)
		        {
		            lCalls.Remove(callData.Id);
		        }
		    }
		    catch (Exception ex)
		    {
		        Logger.Exception(ex);
		    }
		}

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new MicroHisSettings();
                return;
            }

            Settings = await MicroHisSettings
                .LoadAsync(storage)
                .ConfigureAwait(false);
        }

        private async Task UpgradeSettingsAsync()
        {
            // Fresh settings already carry CurrentVersion, so only an older stored Version
            // triggers a rewrite.
            if (MicroHisSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = MicroHisSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false);
            }
        }

        public override Task Unload()
        {
            if (_telephony != null)
            {
                _telephony.Event -= Telephony_Event;
                // Later Adds fail from here on, and the handler thread exits once the queue is
                // drained.
                _events?.CompleteAdding();
                _events?.Clear();
            }
            return Task.CompletedTask;
        }
    }
}
