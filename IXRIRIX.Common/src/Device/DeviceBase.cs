using System;
using System.Threading;
using System.Threading.Tasks;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.EventArgs;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Logging;

namespace IXRIRIX.Common.Device
{
    // Base of every device: Load runs InnerLoad (its result becomes InitialState), then a keep-alive loop calls
    // KeepAliveProc until the device is unloaded or KeepAliveProc throws TerminateKeepAliveException.
    public abstract class DeviceBase : IDevice, IDisposable
    {
        public class KeepAliveState
        {
            public KeepAliveState(CancellationToken cancellationToken)
            {
                CancellationToken = cancellationToken;
            }

            public bool IsFirstTime { get; internal set; } = true;
            // Milliseconds until the next iteration after a successful one.
            public int NextIterationDelay { get; set; } = 30 * 1000;
            // Milliseconds until the next iteration after one that threw.
            public int NextIterationDelayOnException { get; set; } = 10 * 1000;
            public CancellationToken CancellationToken { get; }
        }

        private readonly object _sync = new object();
        private CancellationTokenSource _keepAliveCts;
        private Task _keepAliveTask;
        private SemaphoreSlim _forceKeepAlive = new SemaphoreSlim(0);
        private bool _isReady;
        private Contact _ownerContactInt;
        private Contact _ownerContactExt;
        private Area _area;

        protected DeviceBase(DeviceType deviceType)
        {
            DeviceType = deviceType;
        }

        public event EventHandler<ReadyChangedEventArgs> ReadyChanged;
        public event EventHandler<ContactChangedEventArgs> OwnerContactIntChanged;
        public event EventHandler<ContactChangedEventArgs> OwnerContactExtChanged;
        public event EventHandler<KeepAliveEventArgs> KeepAlive;

        public string Id => LoadInfo?.Id;
        public DeviceType DeviceType { get; }
        public bool IsLoaded { get; private set; }
        public virtual bool IsVirtual => false;
        public DeviceLoadInfo LoadInfo { get; private set; }
        protected object InitialState { get; private set; }

        public bool IsReady
        {
            get => _isReady;
            protected set
            {
                if (_isReady == value) return;
                _isReady = value;
                ReadyChanged?.Invoke(this, new ReadyChangedEventArgs { IsReady = value });
            }
        }

        public Contact OwnerContactInt
        {
            get => _ownerContactInt;
            protected set
            {
                _ownerContactInt = value;
                OwnerContactIntChanged?.Invoke(this, new ContactChangedEventArgs(value));
            }
        }

        public Contact OwnerContactExt
        {
            get => _ownerContactExt;
            protected set
            {
                _ownerContactExt = value;
                _area = null;
                OwnerContactExtChanged?.Invoke(this, new ContactChangedEventArgs(value));
            }
        }

        // The owner's area, from the external owner number (or the load info's external number).
        public Area Area
        {
            get
            {
                if (_area != null) return _area;
                var tel = OwnerContactExt?.Tel ?? LoadInfo?.ExternalTel;
                return _area = string.IsNullOrEmpty(tel) ? Area.UnknownArea : AreaProvider.Default.CreateArea(tel) ?? Area.UnknownArea;
            }
        }

        public abstract IFeature GetFeature(FeatureType type);
        protected abstract Task<object> InnerLoad(DeviceLoadInfo loadInfo);
        protected abstract Task InnerUnload(bool reset);
        protected abstract Task KeepAliveProc(KeepAliveState arg);

        public async Task Load(DeviceLoadInfo loadInfo)
        {
            if (IsLoaded) await Unload();
            LoadInfo = loadInfo;
            _area = null;
            InitialState = await InnerLoad(loadInfo);
            IsLoaded = true;
            lock (_sync)
            {
                _keepAliveCts = new CancellationTokenSource();
                _forceKeepAlive = new SemaphoreSlim(0);
                var token = _keepAliveCts.Token;
                _keepAliveTask = Task.Run(() => KeepAliveLoop(token));
            }
        }

        public async Task Unload(bool reset = false)
        {
            Task loop;
            lock (_sync)
            {
                _keepAliveCts?.Cancel();
                loop = _keepAliveTask;
                _keepAliveTask = null;
            }
            if (loop != null) await loop;
            try
            {
                await InnerUnload(reset);
            }
            finally
            {
                ReadyState(false);
                IsLoaded = false;
            }
        }

        // Sets readiness; a given hook state goes to the telephony feature, otherwise not ready means Offline.
        protected void ReadyState(bool ready, HookState hookState = default)
        {
            var telephony = this.TelephonyFeature();
            if (telephony != null)
            {
                if (hookState != HookState.Unknown) telephony.HookState = hookState;
                else if (!ready) telephony.HookState = HookState.Offline;
                else if (telephony.HookState == HookState.Offline || telephony.HookState == HookState.Unknown) telephony.HookState = HookState.OnHook;
            }
            IsReady = ready;
        }

        // Runs the next keep-alive iteration now instead of after the delay.
        protected void ForceKeepAlive()
        {
            _forceKeepAlive.Release();
        }

        // Contacts that are not internal are formatted for the device's area.
        public Contact CreateContact(ContactInfo contactInfo)
        {
            var info = (ContactInfo)contactInfo.Clone();
            if (info.InternalInfo == null && info.ExternalInfo == null)
                info.ExternalInfo = new ContactInfo.ExternalContactInfo { FormattingArea = Area };
            return Contact.Create(info);
        }

        private async Task KeepAliveLoop(CancellationToken token)
        {
            var state = new KeepAliveState(token);
            long iteration = 0;
            while (!token.IsCancellationRequested)
            {
                Exception error = null;
                try
                {
                    await KeepAliveProc(state);
                }
                catch (TerminateKeepAliveException ex)
                {
                    Logger.Info($"{DeviceType}: keep-alive stopped: {ex.Message}");
                    return;
                }
                catch (Exception ex) when (token.IsCancellationRequested && ex is OperationCanceledException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    Logger.Exception(ex);
                    error = ex;
                }
                KeepAlive?.Invoke(this, new KeepAliveEventArgs(iteration++, error, InitialState));
                state.IsFirstTime = false;
                try
                {
                    await _forceKeepAlive.WaitAsync(error == null ? state.NextIterationDelay : state.NextIterationDelayOnException, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }
        }

        public virtual void Dispose()
        {
            lock (_sync) _keepAliveCts?.Cancel();
        }
    }
}
