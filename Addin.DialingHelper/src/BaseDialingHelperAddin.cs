/*
 * Abstract add-in base that switches three kinds of dialing integration on or off and reports
 * their state, handing each request to the current platform object. Enable and CheckEnabled map a
 * DialingHelperKind to the matching platform call and return that task without awaiting it, and
 * kinds outside the three throw NotSupportedException. Load and Unload do no work, and
 * DowloadExtension only opens a URL in the browser.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using IXRIRIX.Common.Addin;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Analytics;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;


namespace Addin.DialingHelper
{
    public abstract class BaseDialingHelperAddin : AddinBase
    {
        public const string AddinId = "DialingHelperAddin";
        public const string AddinDescription = "Dialing Helper";



        /// <summary>
        /// Every instance registers under the same fixed id and description.
        /// </summary>
        protected BaseDialingHelperAddin() : base(AddinId, AddinDescription)
        {

        }



        #region Enable/disable API


        public Task Enable(bool enable, DialingHelperKind name)
        {
            // The analytics event fires only when CallTo is being enabled, and it fires before the
            // platform call, so it is recorded even if that call fails.
            if (name == DialingHelperKind.CallTo && enable)
                Analyst.Current.TrackEvent("Dialing.Protocol.Enabled", null);

            switch (name)
            {
                case DialingHelperKind.CallTo:
                    return Platform.Current.EnableCallTo(enable);

                case DialingHelperKind.TapiHandler:
                    return Platform.Current.EnableTapiHandler(enable);

                case DialingHelperKind.TapiDriver:
                    return Platform.Current.EnableTapiDriver(enable);

                default:
                    throw new NotSupportedException(name.ToString());
            }
        }





        public Task<bool> CheckEnabled(DialingHelperKind name)
        {
            switch (name)
            {
                case DialingHelperKind.CallTo:
                    return Platform.Current.IsCallToEnabled();

                case DialingHelperKind.TapiDriver:
                    return Platform.Current.IsTapiDriverEnabled();

                case DialingHelperKind.TapiHandler:
                    return Platform.Current.IsTapiHandlerEnabled();

                default:
                    throw new NotSupportedException(name.ToString());
            }
        }

        #endregion


        /// <summary>
        /// The configuration string is ignored, and loading completes at once.
        /// </summary>
        public override Task Load(String cfg)
        {
            return Task.CompletedTask;
        }


        public override Task Unload()
        {
            return Task.CompletedTask;
        }




        public void DowloadExtension(String url)
        {
            Platform.Current.OpenUrlInBrowser(url);
        }
    }
}
