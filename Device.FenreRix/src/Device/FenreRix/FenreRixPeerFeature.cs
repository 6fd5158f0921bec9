/*
 * Lists the server's extensions as peers. FetchPeers hands a local routine to the main client,
 * which supplies an access token, and the supplementary client uses that token to request the
 * extension list. Each record becomes a Peer carrying its identifier, name and email.
 * FetchPeerById re-fetches the whole list on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IXRIRIX.Common;
using IXRIRIX.Common.Contacts;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;

namespace Device.FenreRix
{
	public partial class FenreRixDevice
	{
		private class FenreRixPeerFeature : PeerFeature<FenreRixDevice>
		{
			public FenreRixPeerFeature(FenreRixDevice parent) : base(parent)
			{
			}

			public override Task<Peer[]> FetchPeers()
			{
				async Task<Peer[]> Proc(string token)
				{
					var extensionsRes = await Device.SupplementaryClient.GetExtensions(token);
					var list = new List<Peer>();

					foreach (var record in extensionsRes.GetExtensionsResponse.extension)
					{
						var id = record.identifier;
						var email = record.email;
						// The peer's number is the second '*'-separated part of extendedNumber, so
						// "100*205*9" gives "205", whereas GetTel would return "205*9".
						var splitted = record.extendedNumber.Split('*');
						var number = splitted.Optional(1);

						list.Add(new Peer(this, id,
							Device.CreateContact(new ContactInfo(number, record.name, id)
							{
								FirstName = record.firstName,
								LastName  = record.lastName,
								InternalInfo = new ContactInfo.InternalContactInfo()
								{
									Department = "",
									Email      = email
								}
							}), null, email, false, null));
					}

					return list.ToArray();
				}

				return Device.Client.ExecuteWithAccessToken(Proc);
			}

			/// <summary>
			/// Each lookup downloads the full list, and an unknown id yields FirstOrDefault's
			/// default.
			/// </summary>
			public override async Task<Peer> FetchPeerById(string id) => (await FetchPeers()).FirstOrDefault(p => p.Id == id);

			// The extensions list carries no presence to follow.
			protected override Task<MonitorResult> InnerMonitorPeer(Peer peer) => Task.FromResult(MonitorResult.Invalid);
			protected override Task InnerUnmonitorPeer(Peer peer) => Task.CompletedTask;
		}
	}
}
