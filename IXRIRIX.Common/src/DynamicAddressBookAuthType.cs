/*
 * Authentication kinds None or LoginCreds, where None is zero and the default.
 */
namespace IXRIRIX.Common;

public enum DynamicAddressBookAuthType
{
    None = 0,
    LoginCreds = 1
}
