/*
 * Counts of matched contact entries, from None (0) to All (3), each with display text.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum ContactEntriesFoundMatch
{
    [Description("None")] None = 0,
    [Description("One")] One = 1,
    [Description("Multiple")] Multiple = 2,
    [Description("All")] All = 3
}
