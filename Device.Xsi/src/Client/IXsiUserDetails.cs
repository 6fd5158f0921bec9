namespace Device.Xsi.Client
{
    // A directory entry's user fields, shared by the directory types (enterprise, group, supervisors).
    public interface IXsiUserDetails
    {
        string userId { get; }
        string firstName { get; }
        string lastName { get; }
        string groupId { get; }
        string number { get; }
        string extension { get; }
        AdditionalDetails additionalDetails { get; }
    }
}
