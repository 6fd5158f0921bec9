namespace IXRIRIX.Common.Device
{
    /// <summary>
    /// Model für die Verpausung
    /// </summary>
    public class BreakReasonInfo
    {
        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="BreakReasonInfo"/> Klasse.
        /// </summary>
        /// <param name="id">Auftra­ggeber-ID der Verpausung.</param>
        /// <param name="description">Bezeichnung der Verpausung.</param>
        public BreakReasonInfo(string id, string description)
        {
            // Id and description are stored as given; an empty or null value is not rejected.
            Id = id;
            // The description is shown text only; Id is the value that identifies the break
            // reason.
            Description = description;
        }

        /// <summary>
        /// Auftra­ggeber-ID
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Bezeichnung
        /// </summary>
        public string Description { get; }
    }
}
