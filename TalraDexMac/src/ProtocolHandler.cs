/*
 * Hooks the app into AppKit's Apple Event URL delivery and makes this bundle the default handler
 * for each URL scheme listed in its Info.plist. When a URL arrives, an IntegratorLaunch URL is
 * split into user, tel and access code and exposed through properties that the launching delegate
 * reads. Any other URL is marked as a call request, and when it begins with a known call scheme,
 * the number or session is passed to the platform.
 */
using System;
using System.Linq;
using Foundation;
using ObjCRuntime;
using CoreServices;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;

namespace TalraDexMac
{
    public class ProtocolHandler : NSObject
    {
        private const string SerialObject = "----";

        public static ProtocolHandler Create()
        {
            var handler = new ProtocolHandler();
            // The selector string must match the Export name on HandleProtocolEvent, or AppKit
            // cannot deliver URL events to it.
            NSAppleEventManager.SharedAppleEventManager.SetEventHandler(handler, new Selector("handleProtocolEvent:withReplyEvent:"), AEEventClass.Internet, AEEventID.GetUrl);
            NSArray urlMaps = (NSArray)NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleURLTypes");
            for (nuint i = 0; i < urlMaps.Count; i++)
            {
                NSArray schemes = (NSArray)((NSDictionary)urlMaps.GetItem<NSDictionary>(i))["CFBundleURLSchemes"];
                for (nuint j = 0; j < schemes.Count; j++)
                {
                    LaunchServices.SetDefaultHandlerForUrlScheme((string)schemes.GetItem<NSString>(j), NSBundle.MainBundle.BundleIdentifier);
                }
            }

            return handler;
        }

        public ProtocolHandler()
        {
        }

        [Export("handleProtocolEvent:withReplyEvent:")]
        private void HandleProtocolEvent(NSAppleEventDescriptor receiveEvent, NSAppleEventDescriptor replyEvent)
        {
            Logger.Trace("");

            // Packs the four characters into a 32-bit keyword, first character in the top byte,
            // which is the form the descriptor lookup takes.
            uint serial = (uint)SerialObject[0] << 24 | (uint)SerialObject[1] << 16 | (uint)SerialObject[2] << 8 | (uint)SerialObject[3];

            string urlScheme = receiveEvent.ParamDescriptorForKeyword(serial)?.StringValue;
            Logger.Info($"Started from a url: {urlScheme} (event: {receiveEvent})");

            if (string.IsNullOrEmpty(urlScheme) == false)
            {
                urlScheme = Uri.UnescapeDataString(urlScheme);

                //
                // integratorlaunch://User,Tel,Code
                //
                if (urlScheme.StartsWith("IntegratorLaunch:", StringComparison.OrdinalIgnoreCase))
                {
                    urlScheme = urlScheme.StripPrefix("IntegratorLaunch://", StringComparison.OrdinalIgnoreCase).StripPrefix("IntegratorLaunch:", StringComparison.OrdinalIgnoreCase);
                    var args = urlScheme.Split(',').Select(s => s.Trim()).ToArray();

                    IsParsed = true;
                    Raw = urlScheme;
                    User = args.Optional(0);
                    Tel = args.Optional(1);
                    AccessCode = args.Optional(2);

                    Logger.Info($"Parsed as startup parameters: {User}, {Tel}, {AccessCode}");
                }
                //
                // callto:<session>
                // skype:<session>
                // tel:<session>
                // sip:<session>
                // dial:<session>
                //
                else
                {
                    // Any URL that is not IntegratorLaunch counts as a call-to, even if no known
                    // scheme matches below.
                    IsParsed = true;
                    IsCallTo = true;

                    // The first prefix found in this order wins; the match has no colon, so the
                    // scheme only needs to start the URL.
                    var scheme = new[] { "dial", "callto", "tel", "skype", "sip" }.FirstOrDefault(f => urlScheme.StartsWith(f, StringComparison.OrdinalIgnoreCase));
                    Logger.Info("Parsed as callto parameters: " + scheme);

                    if (scheme == null) return;

                    // "tel:+100?x=1" loses "tel:" and then everything from "?", leaving "+100" for
                    // the call request.
                    var callTo = urlScheme.StripPrefix($"{scheme}://", StringComparison.OrdinalIgnoreCase).StripPrefix($"{scheme}:", StringComparison.OrdinalIgnoreCase);
                    var x = callTo.IndexOf("?");
                    if (x >= 0) callTo = callTo.Substring(0, x);

                    Logger.Debug("Creating a call request parameters: " + callTo);
                    Platform.Current.SetCallRequest(new CallRequest(callTo));
                }
            }
        }

        /// <summary>
        /// These are written by HandleProtocolEvent and read by the launching AppDelegate once
        /// launch has finished.
        /// </summary>
        public bool IsParsed { get; private set; }

        public string Raw { get; private set; }

        public string User { get; private set; }

        public string Tel { get; private set; }

        public string AccessCode { get; private set; }

        public bool IsCallTo { get; private set; }

        public string CallTo { get; private set; }
    }
}
