/*
 * Kinds NotAnOsab (0), Osab (1) and OsabReadonly (2).
 */
namespace IXRIRIX.Common;

public enum OsabKind
{
    NotAnOsab = 0,
    Osab = 1,
    OsabReadonly = 2
}
