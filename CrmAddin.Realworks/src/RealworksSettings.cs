/*
 * Holds the persisted Realworks credentials and event filters; by default every listed call type
 * and direction is enabled.
 */
using System;

using CrmAddin.Common.Events;
using CrmAddin.Common.Settings;

namespace CrmAddin.Realworks
{
  internal class RealworksSettings : SettingsBase
  {
    /// <summary>
    /// Rebuilt on each access from the three credentials; the trailing slash lets relative request
    /// paths resolve beneath it.
    /// </summary>
    internal Uri BaseApiAddress => new Uri($"https://crm.realworks.nl/webservices/rest/ippbx/signaleergesprek/{Owner}/{SystemId}/{AuthKey}/");

    public string Owner { get; set; }

    public string SystemId { get; set; }

    public string AuthKey { get; set; }

    public EventSettings EventSettings { get; set; } = new EventSettings()
    {
      CallTypes = new[] { "Ringing", "Missed", "Connected", "Completed" },
      CallDirections = new[] { "Internal (any direction)", "External inbound", "External outbound", "Meeting", "Unknown", "No direction" }
    };

    protected override int CurrentVersion => 1;
  }
}
