/*
 * Pops caller numbers into another desktop window. On load the addin reads and version-stamps its
 * settings, then subscribes to host call events. Each call change is filtered by direction, scope
 * and call type, and dropped when there is no remote number or when it repeats the last popped
 * call. Otherwise the number is sent with WM_COPYDATA to the window whose title equals the
 * AppTitle setting, as a packed record built in unmanaged memory.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using CrmAddin.Common.Events;
using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Helpers;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Storage;
using IXRIRIX.Common.Windows.Native;

namespace CrmAddin.RenmeRo
{
    [CrmAddinDescription(
        Author = "DEV",
        Description = AddinDescription,
        WithEvents = true)]
    public sealed class RenmeRoAddin : CrmAddinBase
    {
        private const string AddinDescription = "RenmeRo";
        private readonly IAddinHost _host;
        private AddinHostEventHandler _eventHandler;
        /// <summary>
        /// Tag of the most recent popped call; only one is kept, so an event for another call
        /// replaces it.
        /// </summary>
        private string _lastPop;
        internal RenmeRoSettings Settings { get; private set; }

        #region Overrides of CrmAddinBase

        public override string Description => AddinDescription;

        public RenmeRoAddin(string id, IAddinHost host)
            : base(id)
        {
            _host = host;
        }

        public override ICrmConfiguration CreateConfiguration() => new RenmeRoConfig(this);

        public override async Task Load(IKeyValueStorage storage)
        {
            // Settings are loaded and upgraded before the handler is subscribed, so CallChanged
            // never sees Settings null.
            await InitializeSettingsAsync(storage).ConfigureAwait(false);
            await UpgradeSettingsAsync().ConfigureAwait(false);

            _eventHandler = new AddinHostEventHandler(Description, _host);
            _eventHandler.CallChanged += CallChanged;
        }

        private async Task InitializeSettingsAsync(IKeyValueStorage storage)
        {
            if (storage == null)
            {
                Settings = new RenmeRoSettings();
            }
            else
            {
                Settings = await RenmeRoSettings.LoadAsync(storage).ConfigureAwait(false);
            }
        }

        private async Task UpgradeSettingsAsync()
        {
            // Example: a stored Version 0 against CurrentVersion 1 is set to 1 and saved at once;
            // fresh settings already carry CurrentVersion and skip this.
            if (RenmeRoSettings.CurrentVersion > Settings.Version)
            {
                Logger.Info("Settings need to be upgraded, this may take a few seconds...");
                Settings.Version = RenmeRoSettings.CurrentVersion;
                await Settings.Save().ConfigureAwait(false); //save upgraded settings right away
            }
        }

        public override Task Unload()
        {
            // The null check covers Unload without a finished Load, when no handler exists.
            _eventHandler?.Shutdown();
            return Task.CompletedTask;
        }

        #endregion Overrides of CrmAddinBase


        #region EventHandling

        

        private void CallChanged(object sender, IXRIRIX.Domain.Models.MergedCallModel callData)
        {
            try
            {
                if (!EventHelper.PassesEventConfig(Settings, callData))
                {
                    // With the fixed settings the filter reads 'All/All/Rin|Con', each value cut
                    // to its first three characters.
                    Logger.Trace(
                        $"Ignoring {callData.Direction}/{callData.CallState} call event because it does not match the configured " +
                        $"filter '{Settings.Direction.Substring(0, 3)}/{Settings.Scope.Substring(0, 3)}/{string.Join("|", Settings.CallTypes.Select(ct => ct.Substring(0, 3)))}'.");
                    return;
                }
                if (string.IsNullOrEmpty(callData.RemoteParty?.Number?.Tel))
                {
                    Logger.Trace("Ignoring event. Remote party telephone number is unknown.");
                    return;
                }
                // Joining call id and number means repeated events for one call, such as Ringing
                // then Connected, pop once, while a new call or changed number pops again.
                var tag = callData.Id + ", tel: " + callData.RemoteParty.Number.Tel;
                if (tag == _lastPop)
                {
                    Logger.Trace("Ignoring event as we've already done a pop for " + tag);
                    return;
                }
                _lastPop = tag;

                // AppTitle is passed as the target window title; the literal "UC" fills the
                // record's application-name field.
                SendData(callData.RemoteParty.Number.Tel, "UC", Settings.AppTitle);


            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }

        }

        #endregion EventHandling
        /// <summary>
        /// Packed with the default ANSI charset this is 256 + 256 + 4 = 516 bytes; longer strings
        /// are truncated to the fixed fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct JRecToPass
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string s; //Phonenumber
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string fm; //AppName
            public int i;
        }

        private const uint WM_COPYDATA = 0x004A;

        public void SendData(string Phone, string AppName, string TargetHandle)
        {


            // A null class name makes FindWindow match by exact window title, so AppTitle must
            // equal the receiver's caption; IntPtr.Zero means nothing is sent.
            var targetWindow = User32.FindWindow(null, TargetHandle);

            if (targetWindow == IntPtr.Zero)
            {
                Logger.Error("SendData Failed to find window : " + TargetHandle);
                return;
            }

            var copyDataStructPtr = IntPtr.Zero;
            var recordPtr = IntPtr.Zero;

            try
            {
                Logger.Trace("SendData Target : " + TargetHandle + " CLI : " + Phone);

                var record = new JRecToPass();
                record.s = " " + Phone + "\0";
                record.fm = " " + AppName + "\0";
                record.i = 32;

                recordPtr = IntPtrAlloc(record);

                var copyData = new COPYDATASTRUCT();
                copyData.dwData = IntPtr.Zero;
                copyData.cbData = Marshal.SizeOf(record);
                copyData.lpData = recordPtr;

                copyDataStructPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(copyData));

                Marshal.StructureToPtr(copyData, copyDataStructPtr, false);

                // SendMessage blocks until the target has handled the message, so both buffers
                // stay valid throughout and are freed only afterwards.
                User32.SendMessage(targetWindow, WM_COPYDATA, IntPtr.Zero, copyDataStructPtr);

            }
            catch (Exception ex)
            {
                Logger.Error("SendData Target : " + TargetHandle + " CLI : " + Phone + "Exception : " + ex.Message);
            }
            finally
            {
                // Each block is released by the allocator that created it: CoTaskMem for the
                // descriptor, HGlobal for the record.
                if (copyDataStructPtr != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(copyDataStructPtr);
                if (recordPtr != IntPtr.Zero)
                    Marshal.FreeHGlobal(recordPtr);
            }
        }


        internal struct COPYDATASTRUCT
        {
            /// <summary>
            /// Field order mirrors the Win32 COPYDATASTRUCT; default sequential layout keeps it.
            /// </summary>
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }



        /// <summary>
        /// Copies a struct into fresh HGlobal memory owned by the caller, who must release it with
        /// FreeHGlobal; fDeleteOld is false because the block holds nothing yet.
        /// </summary>
        public static IntPtr IntPtrAlloc<T>(T param)
        {
            var result = Marshal.AllocHGlobal(Marshal.SizeOf(param));
            Marshal.StructureToPtr(param, result, false);
            return result;
        }
    }
}
