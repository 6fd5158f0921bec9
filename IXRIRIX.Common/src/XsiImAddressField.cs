/*
 * Field choices EmailAddress, YahooId, ImpId or UserId, where EmailAddress is zero.
 */
namespace IXRIRIX.Common;

public enum XsiImAddressField
{
	EmailAddress = 0,
	YahooId = 1,
	ImpId = 2,
	UserId = 3
}
