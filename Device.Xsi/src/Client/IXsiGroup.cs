using System.Collections.Generic;

namespace Device.Xsi.Client
{
    // One page of a directory (group or enterprise).
    public interface IXsiGroup
    {
        int TotalAvailableRecords { get; }
        IEnumerable<IXsiUserDetails> Users { get; }
    }
}
