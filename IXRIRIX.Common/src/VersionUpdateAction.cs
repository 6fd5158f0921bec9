/*
 * Values grow by magnitude, so they order as Optional 10 < Recommended 100 < CrmDownload 1000 <
 * Mandatory 10000.
 */
namespace IXRIRIX.Common;

public enum VersionUpdateAction
{
    None = 0,
    Optional = 10,
    Recommended = 100,
    CrmDownload = 1000,
    Mandatory = 10000
}
