/*
 * Answers UI commands in-process: login reports ready, window-list requests return a document
 * loaded from disk, anything else reports status 1.
 */
using System.Xml.Linq;

namespace CrmAddin.Goldmine.Api
{
	internal class GoldmineUITest : GoldmineUIClient
	{
		/// <summary>
		/// Field initializers run before the base constructor, so this loads before login.
		/// </summary>
		private readonly XDocument _testWindows = XDocument.Load(@"c:\work\venus.net\crmaddin.goldmine\resources\windows.xml");

		internal GoldmineUITest() : base("test", "test")
		{
		}

		protected override void CreateCom()
		{
		}

		protected override string ExecuteCommand(string command)
		{
			if (command.Contains("call=\"Login\""))
				return "<GMAPI><status code=\"-31703\"/>-31703</GMAPI>";

			if (command.Contains("call=\"GetActiveWindowsList\""))
				return _testWindows.ToString();

			return "<GMAPI><status code=\"1\"/>1</GMAPI>";
		}
	}
}
