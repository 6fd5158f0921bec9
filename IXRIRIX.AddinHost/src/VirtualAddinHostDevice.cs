/*
 * A device with no hardware behind it that exposes only a peer feature holding the user's own
 * availability in memory. Loading only marks it ready, unloading does nothing, and keep-alive is
 * rejected by throwing TerminateKeepAliveException. The peer feature refuses monitoring, lists no
 * peers and does not support lookup by id.
 */
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Exceptions;

namespace IXRIRIX.AddinHost
{
	internal class VirtualAddinHostDevice : DeviceBase
	{
		private readonly AddinPeerFeature _peerFeature;

		public VirtualAddinHostDevice() : base(DeviceType.VirtualAddinHost)
		{
			_peerFeature = new AddinPeerFeature(this);
		}

		protected override Task<object> InnerLoad(DeviceLoadInfo cfg)
		{
			IsReady = true;

			return Task.FromResult<object>(null);
		}

		protected override Task KeepAliveProc(KeepAliveState arg)
		{
			throw new TerminateKeepAliveException("Virtual Addin Device doesn't support keep alive");
		}

		protected override Task InnerUnload(bool reset)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Every type other than Peer yields null, so callers must check the result.
		/// </summary>
		public override IFeature GetFeature(FeatureType type)
		{
			if (type == FeatureType.Peer)
			{
				return _peerFeature;
			}

			return null;
		}

		public override bool IsVirtual => true;

		internal class AddinPeerFeature : PeerFeature<VirtualAddinHostDevice>
		{
			/// <summary>
			/// FetchMyAvailability returns whatever UpdateMyAvailability last stored here.
			/// </summary>
			private AvailabilityPair _availabilityPair;

			public AddinPeerFeature(VirtualAddinHostDevice virtualAddinHostDevice) : base(virtualAddinHostDevice)
			{
			}

			public override Task<AvailabilityPair> FetchMyAvailability()
			{
				return Task.FromResult(_availabilityPair);
			}

			/// <summary>
			/// Raises the change notification only when the new pair differs, so repeating the same
			/// value fires nothing.
			/// </summary>
			public override Task UpdateMyAvailability(AvailabilityPair availability)
			{
				if (_availabilityPair.Equals(availability) == false)
				{
					_availabilityPair = availability;
					OnMyAvailabilityChanged(availability);
				}

				return Task.CompletedTask;
			}

			/// <summary>
			/// Reports Invalid for every peer, and nothing is tracked.
			/// </summary>
			protected override Task<MonitorResult> InnerMonitorPeer(Peer peer)
			{
				return Task.FromResult(MonitorResult.Invalid);
			}

			protected override Task InnerUnmonitorPeer(Peer peer)
			{
				return Task.CompletedTask;
			}

			public override Task<Peer[]> FetchPeers()
			{
				return Task.FromResult(new Peer[0]);
			}

			public override Task<Peer> FetchPeerById(string id)
			{
				throw new System.NotSupportedException();
			}
		}
	}
}
