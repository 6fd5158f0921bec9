/*
 * Options for a cursor-based listing: whether to restart from the beginning, and an optional
 * maximum page size.
 */
namespace IXRIRIX.Common.CrmAddin
{
    using System;
    public class CursorParameters
    {
        [Obsolete("Use StartFromTheBeginning instead")]
        public DateTime From { get; set; }

        public bool StartFromTheBeginning { get; set; }

        public int MaxPageSize { get; set; } = -1;
    }
}
