/*
 * Answers data commands in-process by matching substrings of the command XML, without the COM
 * object.
 */
using System.Xml.Linq;

namespace CrmAddin.Goldmine.Api
{
	internal class GoldmineDataTest : GoldmineDataClient
	{
		private XDocument _testQueryResults;

		internal GoldmineDataTest() : base("test", "test")
		{
		}

		/// <inheritdoc />
		protected override void CreateCom()
		{
		}

		/// <inheritdoc />
		protected override string ExecuteCommand(string command)
		{
			// Status -31703 lets LoginAndWait in the base constructor return on its first try.
			if (command.Contains("call=\"Login\""))
				return "<GMAPI><status code=\"-31703\"/>-31703</GMAPI>";

			if (command.Contains("call=\"DS_Fetch\""))
				return _testQueryResults.ToString();

			// Loaded rows are what later DS_Fetch calls return.
			if (command.Contains(Constants.SelectContact1))
				_testQueryResults = XDocument.Load(@"c:\work\venus.net\crmaddin.goldmine\resources\fetchresult.xml");

			return "<GMAPI><status code=\"1\"/>1</GMAPI>";
		}
	}
}
