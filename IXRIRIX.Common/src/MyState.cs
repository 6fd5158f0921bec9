/*
 * Flags where Read | Write gives 3 and NotAvailable (0) means neither is set.
 */
using System;

namespace IXRIRIX.Common;

[Flags]
public enum MyState
{
    NotAvailable = 0,
    Read = 1,
    Write = 2
}
