/*
 * Carries one host event to add-in clients, with an optional recipient id that is left null unless
 * one is supplied.
 */
using System;
using IXRIRIX.AddinHost.Models;

namespace IXRIRIX.AddinHost
{
    public class AddinHostEventEventArgs : EventArgs
    {
        public EventModel Event { get; }
        public string RecipientId { get; }

        public AddinHostEventEventArgs(EventModel apiEvent, string recipientId = null)
        {
            RecipientId = recipientId;
            Event = apiEvent;
        }
    }
}
