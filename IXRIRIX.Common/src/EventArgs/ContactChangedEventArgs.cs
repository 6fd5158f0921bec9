/*
 * Event data carrying one Contact, fixed at construction.
 */
using System;
using IXRIRIX.Common.Contacts;

namespace IXRIRIX.Common.EventArgs
{
	public class ContactChangedEventArgs : System.EventArgs
	{
		public ContactChangedEventArgs(Contact c)
			=> Contact = c;

		public Contact Contact { get; }
	}
}
