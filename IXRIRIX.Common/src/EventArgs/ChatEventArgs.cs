/*
 * Event data carrying one Chat, assigned once in the constructor.
 */
using System;
using IXRIRIX.Common.Device;

namespace IXRIRIX.Common.EventArgs
{
	public class ChatEventArgs : System.EventArgs
	{
		public Chat Chat { get; }

		public ChatEventArgs(Chat chat)
			=> Chat = chat;
	}
}
