namespace CrmAddins.Telleren
{
    // One configured instance of an add-in class; listed by its id.
    internal class InstanceInfo
    {
        public string Id { get; set; }

        public bool HasCached { get; set; }

        public override string ToString() => Id;
    }
}
