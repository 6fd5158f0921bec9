// Stand-in for the PC's Bluetooth radio (the Windows Bluetooth stack): the phones in range, found by name; a phone's
// RFCOMM hands-free channel and its phone book (OBEX/PBAP) are reached through it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BluetoothPhone
{
    public static class Radio
    {
        public static readonly List<Phone> InRange = new List<Phone>();

        public static string[] Discover(int max)
        {
            lock (InRange)
                return InRange.Select(p => p.Name).Take(max).ToArray();
        }

        // The phone with this name; none in range is the stack's "not found" error.
        public static Phone Find(string name)
        {
            lock (InRange)
                return InRange.FirstOrDefault(p => p.Name == name) ?? throw new PlatformNotSupportedException($"Bluetooth device {name} not found");
        }
    }
}
