/*
 * Opens a URL in the default browser as a POST request that carries form fields.
 * CreateTempHtmlFile writes an HTML page with a hidden-field form that submits itself on load.
 * OpenBrowserWithFormData writes that page into the temp folder, hands it to the shell to open,
 * and schedules its deletion.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace IXRIRIX.Common.Utils
{
    public static class MiscUtils
    {
        public static void CreateTempHtmlFile(string path, string url, IDictionary<string, string> values)
        {
            // FileMode.Create overwrites any existing file at the path.
            using (var fs = new FileStream(path, FileMode.Create))
            {
                using (var writer = new StreamWriter(fs, Encoding.UTF8))
                {
                    writer.WriteLine("<html>");
                    writer.WriteLine("<body onload=\"goToLink()\">");
                    // The action, keys and values are HTML-encoded, so quotes or angle brackets in
                    // them cannot break out of the attribute markup.
                    writer.WriteLine($"<form id=\"form\" method=\"POST\" action=\"{WebUtility.HtmlEncode(url)}\">");
                    foreach (var parameter in values)
                    {
                        writer.WriteLine($"<input type=\"hidden\" name=\"{WebUtility.HtmlEncode(parameter.Key)}\" value=\"{WebUtility.HtmlEncode(parameter.Value)}\">");
                    }
                    writer.WriteLine("</form>");
                    writer.WriteLine("<script> function goToLink() { document.getElementById('form').submit(); } </script>");
                    writer.WriteLine("</body>");
                    writer.WriteLine("</html>");
                }
            }
        }
        
        public static void OpenBrowserWithFormData(string url, IDictionary<string, string> values, string tempHtmlFileName = "temp.html")
        {
            // With the default name, every call writes to the same temp path.
            var tempHTMLLocation = Path.Combine(Path.GetTempPath(), tempHtmlFileName);
            CreateTempHtmlFile(tempHTMLLocation, url, values);
            Process.Start(new ProcessStartInfo
            {
                FileName = tempHTMLLocation,
                UseShellExecute = true,
            });
            // The delete is neither awaited nor observed, so the method returns at once; the
            // browser must read the page within three seconds.
            Task.Delay(3000).ContinueWith(_ => File.Delete(tempHTMLLocation));
        }
    }
}
