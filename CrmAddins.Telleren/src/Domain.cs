namespace CrmAddins.Telleren
{
    // The bench's domain: the loader of the add-in under test.
    internal class Domain
    {
        public static Domain Instance { get; } = new Domain();

        public AddinLoader Loader { get; } = new AddinLoader();
    }
}
