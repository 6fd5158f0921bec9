/*
 * Connects the host's call events to a Realworks client. Load reads the stored settings and
 * refuses to continue unless owner, system id and auth key are all set, then builds an HTTP client
 * whose base address embeds those values. Changed and removed calls from the host event handler
 * are forwarded to that client, and exceptions are logged rather than rethrown. Unload shuts down
 * the event handler and disposes the client; both stay null if Load threw before creating them.
 * Icons are resolved once per type key and shared by all instances.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

using CrmAddin.Realworks.Api;

using CrmAddin.Common.Events;

using IXRIRIX.AddinHost;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Networking;
using IXRIRIX.Common.Storage;
using IXRIRIX.Domain.Models;

namespace CrmAddin.Realworks
{
  [CrmAddinDescription(
    Author = "XYZ",
    Description = AddinDescription,
    WithEvents = true
  )]
  public sealed class RealworksAddin : CrmAddinBase
  {
    const string AddinDescription = "Realworks";

    /// <summary>
    /// Static, so every addin instance shares it; each type key is resolved on its first request
    /// and reused afterwards.
    /// </summary>
    static readonly ConcurrentDictionary<string, ImageSet> _cachedImages =
      new ConcurrentDictionary<string, ImageSet>();

    readonly IAddinHost _host;

    AddinHostEventHandler _eventHandler;

    internal static ImageSet GetImage(string type) =>
      _cachedImages.GetOrAdd(type, key =>
      {
        var imageSet = ImageSet.FromResourcesOfCallingAssembly($"{AddinDescription}{key}");

        // True only when a set was found but holds no images; in that case the set named after the
        // class is used instead.
        if(imageSet?.Images?.Any() == false)
          imageSet = ImageSet.FromResourcesOfCallingAssembly(nameof(RealworksAddin));

        return imageSet;
      });

    public override string Description =>
      AddinDescription;

    internal RealworksSettings Settings { get; private set; }

    internal RealworksClient Client { get; private set; }

    public RealworksAddin(string id, IAddinHost host)
      : base(id)
    {
      _host = host;
    }

    public override ICrmConfiguration CreateConfiguration() =>
      new RealworksConfig(this);

    public override async Task Load(IKeyValueStorage storage)
    {
      await InitializeSettingsAsync(storage)
        .ConfigureAwait(false);

      // All three values are part of the API base address, so the client is never created while
      // any of them is missing.
      if(string.IsNullOrEmpty(Settings.AuthKey) ||
         string.IsNullOrEmpty(Settings.Owner) ||
         string.IsNullOrEmpty(Settings.SystemId))
      {
        throw new UserFriendlyException("Configuration is not complete.");
      }

      InitializeClient();
    }

    async Task InitializeSettingsAsync(IKeyValueStorage storage)
    {
      // A null storage yields default settings with empty credentials, which then fail the
      // completeness check in Load.
      Settings = storage == null
        ? new RealworksSettings()
        : await RealworksSettings.LoadAsync<RealworksSettings>(storage)
          .ConfigureAwait(false);
    }

    private void InitializeClient()
    {
      var httpClient = HttpClientFactory.Default.CreateHttpClient(inner => CreateLoggingHttpHandler(inner));
      httpClient.BaseAddress = Settings.BaseApiAddress;
      Client = new RealworksClient(
        httpClient,
        Settings.EventSettings.CallDirections,
        _host);

      // Handlers are attached only after Client is assigned, so CallChanged and CallRemoved always
      // find a client.
      _eventHandler = new AddinHostEventHandler(Description, _host);
      _eventHandler.CallChanged += CallChanged;
      _eventHandler.CallRemoved += CallRemoved;
    }

    void CallRemoved(object sender, MergedCallModel call)
    {
      try
      {
        // Passing true marks the call as removed; CallChanged sends the same call with false.
        Client.ProcessUpdateSync(call, true);
      }
      catch(Exception ex)
      {
        // Logged and swallowed so a failed update never escapes into the host event handler.
        Logger.Exception(ex);
      }
    }

    void CallChanged(object sender, MergedCallModel call)
    {
      try
      {
        Client.ProcessUpdateSync(call, false);
      }
      catch(Exception ex)
      {
        Logger.Exception(ex);
      }
    }

    public override Task Unload()
    {
      _eventHandler?.Shutdown();

      Client?.Dispose();

      return Task.CompletedTask;
    }
  }
}
