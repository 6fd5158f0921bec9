/*
 * Drives a Busylight lamp so it shows the host's hook state and availability. Load connects the
 * driver, applies the current state and subscribes to host events and lamp attach events. Each
 * later change re-reads the host's current state and applies it again. Unload detaches from host
 * events and disconnects. Every step runs through UiContext.Execute.
 */
using System.Drawing;
using System.Threading.Tasks;
using IXRIRIX.AddinHost;
using IXRIRIX.AddinHost.Models;
using IXRIRIX.Common;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Utils;

// ReSharper disable StringLiteralTypo disable

namespace Addin.Busylight {
	[AddinDescription(
		nameof(BusylightAddin), 
		Description = AddinDescription
	)]
	public class BusylightAddin : AddinBase {
		// ------------------------------------------------------------
		// == fields ==
		private readonly IAddinHost _addinHost;
		// ------------------------------------------------------------
		// == properties ==
		internal AttachedState AttachedState => _busylightDriver.AtachedState;
		/// <summary>
		/// Goes from "Unknown" to "Loaded", then to the hook state's name, and finally to
		/// "Unloaded". It stays "Unknown" if loading is disabled.
		/// </summary>
		public string SimpleState { get; private set; } = "Unknown";
		/// <summary>
		/// One driver instance is shared by Load, Unload and both event handlers.
		/// </summary>
		private readonly BusylightDriver _busylightDriver = new BusylightDriver();
		const string AddinDescription = "BusyLight";

		// ------------------------------------------------------------
		// == construction / destruction ==
		public BusylightAddin(IAddinHost addinHost) : base(nameof(BusylightAddin), AddinDescription)
		{
			_addinHost = addinHost;
		}

		public override IAddinConfigControl CreateConfigControl()
		{
			return new ConfigControl(this);
		}

		public override Task Load(string cfg)
		{
			// When disabled, nothing connects or subscribes.
			if (UcEnvironment.DisableBusyLight)
				return Task.CompletedTask;

			UiContext.Execute(() =>
			{
				Logger.Trace($"cfg: {cfg}");
				SimpleState = "Loaded";

				_busylightDriver.Connect();
				_busylightDriver.AttachedChanged += BusylightDriverOnAttachedChanged;

				// Events only report later changes, so the current state is applied once right
				// away.
				HandleHookState(_addinHost.HookState, _addinHost.Availability);
				_addinHost.Event += AddinHostOnEvent;
			});

			return Task.CompletedTask;
		}

		private void AddinHostOnEvent(object sender, AddinHostEventEventArgs e)
		{
			// Other event kinds are ignored. The handler reads the host's current properties
			// rather than the event payload.
			if(e.Event is HookStateChangedEventModel || e.Event is AvailabilityChangedEventModel)
				UiContext.Execute(() =>	HandleHookState(_addinHost.HookState, _addinHost.Availability));

		}

		private void BusylightDriverOnAttachedChanged(object sender, System.EventArgs e)
		{
			// Only a newly attached lamp gets the current state. Detaching does nothing here.
			if (_busylightDriver.AtachedState == AttachedState.Attached)
			{
				Analyst.Current.TrackEvent("Addin.Busylight", null);

				UiContext.Execute(() => HandleHookState(_addinHost.HookState, _addinHost.Availability));
			}
		}

		public override Task Unload()
		{
			UiContext.Execute(() => {
				Logger.Trace();
				SimpleState = "Unloaded";
				_addinHost.Event -= AddinHostOnEvent;
				_busylightDriver.Disconnect();
			});

			return Task.CompletedTask;
		}

		private void HandleHookState(HookState hs, AvailabilityPair av)
		{
			SimpleState = hs.ToString();

			// The color comes from both the hook state and the availability. Any value not listed
			// turns the lamp off.
			switch (hs.PickConceptualColor(av.Availability))
			{
				case ConceptualColor.Green:
					_busylightDriver.SetColor(Color.Yellow);
					break;
				case ConceptualColor.Yellow:
					_busylightDriver.Blink(Color.Yellow, 2);
					break;
				case ConceptualColor.Red:
					_busylightDriver.SetColor(Color.Red);
					break;
				case ConceptualColor.Purple:
					_busylightDriver.Fade(Color.Purple);
					break;
				case ConceptualColor.OriginalGreen:
					_busylightDriver.SetColor(Color.Green);
					break;
				case ConceptualColor.RedBlink:
					_busylightDriver.Blink(Color.Red, 5);
					break;
				case ConceptualColor.PurpleFade:
					_busylightDriver.Fade(Color.Purple);
					break;
				default:
					_busylightDriver.LampOff();
					break;
			}
		}
	}
}
