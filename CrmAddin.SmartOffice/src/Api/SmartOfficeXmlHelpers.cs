/*
 * Builds pieces of SmartOffice request XML: a versioned request root whose header carries office,
 * user and password from settings, and expressions appended to a condition node.
 */
using System.Xml.Linq;
using IXRIRIX.Common.Core;
using IXRIRIX.Common.CrmAddin;
using IXRIRIX.Common.Logging;

namespace CrmAddin.SmartOffice.Api
{
	class SmartOfficeXmlHelpers
	{
		public static XElement CreateXRequest(SmartOfficeSettings settings)
		{
			XElement request = new XElement("request");
			request.SetAttributeValue("version", "1.0");

			XElement headerNode = new XElement("header");
			request.Add(headerNode);
			headerNode.Add(
				new XElement("office", settings.OfficeName),
				new XElement("user", settings.Username),
				new XElement("password", settings.Password)
			);
			return request;
		}

		/// <summary>
		/// Appends an expr with prop and op attributes and a v child. If andOr is set, an empty
		/// element named by it follows, giving a flat expr, operator, expr sequence; an empty andOr
		/// adds no operator element.
		/// </summary>
		public static void AddCondition(XElement conditionsNode, string field, string op, string value, string andOr = "")
		{
			XElement exprNode = new XElement("expr");
			exprNode.SetAttributeValue("prop", field);
			exprNode.SetAttributeValue("op", op);
			exprNode.Add(new XElement("v", value));
			conditionsNode.Add(exprNode);

			if (!string.IsNullOrEmpty(andOr))
			{
				XElement andOrNode = new XElement(andOr);
				conditionsNode.Add(andOrNode);
			}
		}

	}
}
