namespace Device.Telepo
{
    // The side of a communication-log item: dialed by the owner or received.
    internal enum ItemType
    {
        Dialed,
        Received
    }
}
