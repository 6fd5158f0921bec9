/*
 * Acts as an add-in whose Load and Unload do nothing and complete at once, apart from supplying a
 * configuration control built around this instance. DownloadExtension opens a browser extension's
 * link after logging the call and recording an analytics event that names the browser.
 * Configuration holds browser name and link pairs under string keys.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Utils;

namespace Addin.Dialing
{
   [AddinDescription(AddinId, Description = AddinDescription)]
   public class DialingHelperAddin : AddinBase
   {

      private const string AddinId = "DialingHelperAddin";
      private const string AddinDescription = "Dialing Helper";

      public DialingHelperAddin() : base(AddinId, AddinDescription)
      {
      }

      public class Configuration
      {
         /// <summary>
         /// Starts as an empty dictionary, so a new Configuration never has a null Browsers.
         /// </summary>
         public Dictionary<string, BrowserInfo> Browsers { get; set; } = new Dictionary<string, BrowserInfo>();

         public class BrowserInfo
         {
            public string Name { get; set; }
            public string Link { get; set; }
         }
      }

      /// <summary>
      /// The cfg text is ignored.
      /// </summary>
      public override Task Load(string cfg)
      {
         return Task.CompletedTask;
      }

      public override Task Unload()
      {
         return Task.CompletedTask;
      }

      public override IAddinConfigControl CreateConfigControl()
      {
         return new DialingHelperAddinConfigControl(this);
      }

      /// <summary>
      /// Name is read for the analytics event before the link is opened, so a null browserInfo
      /// throws there. Link goes to Process.Start, which opens it with the system's handler for
      /// that link.
      /// </summary>
      public void DownloadExtension(Configuration.BrowserInfo browserInfo)
      {
         Logger.Trace($"{nameof(browserInfo)}: {browserInfo}");
         Analyst.Current.TrackEvent("Dialing.Extension.Download", DictionaryUtils.CreateStringDictionaryAndAdd("Browser", browserInfo.Name));
         Process.Start(browserInfo.Link);
      }

   }

}
