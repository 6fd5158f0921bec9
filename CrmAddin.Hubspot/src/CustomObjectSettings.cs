namespace CrmAddin.Hubspot
{
    /// <summary>
    /// Settings for one custom object type. LastCache and Enabled are independent, so a disabled
    /// type keeps its last fetch time; LastCache defaults to DateTimeOffset.MinValue until a fetch
    /// sets it.
    /// </summary>
    public class CustomObjectSettings
    {
        /// <summary>
        ///     Object Type ID.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        ///     Fully Qualified Name of object.
        /// </summary>
        public string FullyQualifiedName { get; set; }

        /// <summary>
        ///     Label of object (plural).
        /// </summary>
        public string PluralLabel { get; set; }

        /// <summary>
        ///     Date and Time of last fetch from server.
        /// </summary>
        public System.DateTimeOffset LastCache { get; set; }

        /// <summary>
        ///     Enable/Disable support for this object.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
