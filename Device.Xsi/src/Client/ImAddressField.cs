/*
 * Lists the four address field kinds: email address, Yahoo id, IMP id and user id.
 */
namespace Device.Xsi.Client;

using System.Dynamic;
using System.Xml.Serialization;

using Device.Xsi.Client.XsiActions_v2_0;

using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using static Device.Xsi.Client.XsiActions_v2_0.XsiActions;

public enum ImAddressField
{
	EmailAddress,
	YahooId,
	ImpId,
	UserId
}
