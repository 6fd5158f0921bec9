/*
 * Holds a hub peer that can be picked when setting up a chat. It is keyed by the peer's IM address
 * and carries an Add flag.
 */
using IXRIRIX.Common.Presentation;
using IXRIRIX.Domain.Models;
using IXRIRIX.Presentation.ViewModels.Messaging;

namespace IXRIRIX.Presentation.ViewModels
{
	public class SetupChatPeerHubViewModel : ViewModel
	{
		public SetupChatPeerHubViewModel(PeerHubPeerModel peer)
		{
			Peer = peer;
			// The display name falls back to the peer Id when the contact is missing or its name
			// is empty.
			Id = peer.ImAddressOrThrow;
			string displayName = peer.Contact?.DisplayName;
			DisplayName = string.IsNullOrEmpty(displayName) ? peer.Id : displayName;
		}

		/// <summary>
		/// The parameterless form leaves every property for the caller to set.
		/// </summary>
		public SetupChatPeerHubViewModel()
		{
		}

		public PeerHubPeerModel Peer { get; set; }
		public bool Add { get; set; }
		public string DisplayName { get; set; }
	}
}
