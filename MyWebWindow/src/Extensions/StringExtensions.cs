/*
 * Thin string wrappers over HtmlUtils id making, JavaScript string escaping and line-break
 * removal.
 */
using System.Text.RegularExpressions;
using System.Web;
using MyWebWindow.Utils;

namespace MyWebWindow.Extensions
{
    public static class StringExtensions
    {
        public static string ToHtmlId(this string str)
        {
            return HtmlUtils.MakeValidHtmlId(str);
        }

        public static string JavaScriptEncode(this string str)
        {
            // The result has no surrounding quotes; callers add them around it.
            return HttpUtility.JavaScriptStringEncode(str);
        }

        /// <summary>
        /// Removes \n or \r\n
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string RemoveLineBreaks(this string str)
        {
            // The pattern also drops a lone \r, so "a\rb" becomes "ab".
            return Regex.Replace(str, @"\r\n?|\n", string.Empty);
        }
    }
}
