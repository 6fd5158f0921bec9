/*
 * Converts HTML to plain text by walking every node in document order, appending decoded text and
 * starting a new line before block-level elements. A parse failure is logged, and the original
 * HTML is returned as the text with a false result.
 */
using System;
using HtmlAgilityPack;
using System.Text;
using System.Linq;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Common
{
	public static class HtmlHelper
	{
		private static readonly string[] BlockLevelHtmlTags = new[] { "br", "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "hr", "li", "dt", "dd", "blockquote", "pre" };

		public static bool TryGetTextFromHtml(string html, out string text)
		{
			try
			{
				var htmlDocument = new HtmlDocument();
				htmlDocument.LoadHtml(html);
				StringBuilder sb = new StringBuilder();

				foreach (var htmlNode in htmlDocument.DocumentNode.Descendants(HtmlDocument.MaxDepthLevel))
				{
					if (htmlNode.NodeType == HtmlNodeType.Text)
					{
						var htmlText = ((HtmlTextNode)htmlNode).Text;

						if (htmlNode.ParentNode?.NodeType == HtmlNodeType.Element)
						{
							// Text directly inside a pre element is appended raw, skipping both
							// entity decoding and newline normalisation.
							if ("pre".Equals(htmlNode.ParentNode?.Name, StringComparison.InvariantCultureIgnoreCase))
							{
								sb.Append(htmlText);
								continue;
							}
						}

						string s = HtmlEntity.DeEntitize(htmlText);
						if (s == "\r" || s == "\n") { s = Environment.NewLine; }

						sb.Append(s);
					}
					else if ((htmlNode.NodeType == HtmlNodeType.Element) && BlockLevelHtmlTags.Contains(htmlNode.Name.ToLowerInvariant()))
					{
						// A break is added only when the text does not already end in one, so
						// nested blocks such as a p inside a div give one break, not two.
						if ((sb.Length > 0) &&
							(sb[sb.Length - 1] != '\r') &&
							(sb[sb.Length - 1] != '\n'))
						{
							sb.AppendLine(" ");
						}
					}
				}

				text = sb.ToString();

				return true;
			}
			catch (Exception e)
			{
				Logger.Warning("Failed to get text from HTML: " + e.Message);
				text = html;
				return false;
			}
		}
	}
}
