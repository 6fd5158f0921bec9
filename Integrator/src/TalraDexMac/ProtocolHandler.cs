/*
 * Receives URLs that macOS hands to the app and turns them into startup parameters or a call
 * request. Create builds one handler instance and registers it for Internet/GetUrl Apple Events.
 * It also makes the app's bundle the default handler for every scheme listed under
 * CFBundleURLTypes. When an event arrives, HandleProtocolEvent reads the URL and parses it in one
 * of two ways. Launch URLs fill the public properties, while any other URL is matched against a
 * fixed list of call schemes and passed on as a call request. The properties stay unset until such
 * an event has been handled.
 */
using System;
using System.Linq;
using Foundation;
using IXRIRIX.Common.Extensions;

namespace TalraDexMac
{
    public class ProtocolHandler : NSObject
    {
        #region public methods

        public static ProtocolHandler Create()
        {
            var protocolHandler = new ProtocolHandler();
            // The selector string must match the Export attribute on HandleProtocolEvent exactly,
            // or the event manager cannot dispatch to the method.
            NSAppleEventManager.SharedAppleEventManager.SetEventHandler(
                protocolHandler,
                new ObjCRuntime.Selector("handleProtocolEvent:withReplyEvent:"),
                AEEventClass.Internet,
                AEEventID.GetUrl);

            // Register as default URL protocol handler
            var bundleUrlTypes = (NSArray) NSBundle.MainBundle.ObjectForInfoDictionary("CFBundleURLTypes");
            // Walks each CFBundleURLTypes entry, and each scheme inside it, so that Launch
            // Services routes all of those schemes to this bundle.
            for (nuint i1 = 0; i1 <= bundleUrlTypes.Count - 1; i1++)
            {
                var schemes = (NSArray) bundleUrlTypes.GetItem<NSDictionary>(i1)["CFBundleURLSchemes"];
                for (nuint i2 = 0; i2 <= schemes.Count - 1; i2++)
                    CoreServices.LaunchServices.SetDefaultHandlerForUrlScheme(
                        (string) schemes.GetItem<NSString>(i2),
                        NSBundle.MainBundle.BundleIdentifier);
            }

            return protocolHandler;
        }

        #endregion

        #region public properties

        public bool IsParsed { get; private set; }

        public string Raw { get; private set; }

        public string User { get; private set; }

        public string Tel { get; private set; }

        public string AccessCode { get; private set; }

        public bool IsCallTo { get; private set; }

        public string CallTo { get; private set; }

        #endregion

        #region private methods

        /// <summary>
        /// The event manager calls this method through the selector registered in Create. Its
        /// result is the property values it sets, or a call request handed to the platform.
        /// </summary>
        [Export("handleProtocolEvent:withReplyEvent:")]
        void HandleProtocolEvent(
            NSAppleEventDescriptor receiveEvent,
            NSAppleEventDescriptor replyEvent)
        {
            IXRIRIX.Common.Logging.Logger.Trace(
                "");

            // Extract url from event params
            const string urlKeywordCode = "----";
            // Packs the four characters into a big-endian uint, with the first character in the
            // high byte, to form the parameter keyword the descriptor lookup expects.
            var urlKeyword = (uint) urlKeywordCode[0] << 24 | (uint) urlKeywordCode[1] << 16 |
                             (uint) urlKeywordCode[2] << 8 | urlKeywordCode[3];
            var urlScheme = receiveEvent.ParamDescriptorForKeyword(urlKeyword)?.StringValue;
            IXRIRIX.Common.Logging.Logger.Info(
                $"Started from a url: {urlScheme} (event: {receiveEvent})");

            // Parse protocol
            if (string.IsNullOrEmpty(urlScheme))
            {
                return;
            }

            // The URL is unescaped before parsing, so percent-encoded commas and spaces become
            // separators that the split step acts on.
            urlScheme = Uri.UnescapeDataString(urlScheme);

            if (urlScheme.StartsWith("IntegratorLaunch:", StringComparison.OrdinalIgnoreCase))
            {
                // The "://" form is stripped before the bare ":" form; in the opposite order, a
                // leading "//" would remain in the first parameter.
                urlScheme = urlScheme.StripPrefix(
                    "IntegratorLaunch://",
                    StringComparison.OrdinalIgnoreCase);
                urlScheme = urlScheme.StripPrefix(
                    "IntegratorLaunch:",
                    StringComparison.OrdinalIgnoreCase);

                // Parse parameters
                var parameters = urlScheme
                    .Split(',')
                    .Select(s => s.Trim())
                    .ToArray();
                IsParsed = true;
                Raw = urlScheme;
                User = parameters.Optional(0);
                Tel = parameters.Optional(1);
                AccessCode = parameters.Optional(2);
                IXRIRIX.Common.Logging.Logger.Info(
                    $"Parsed as startup parameters: " + $"{User}, {Tel}, {AccessCode}");
            }
            else
            {
                // Parse protocol
                IsParsed = true;
                IsCallTo = true;
                // The first listed scheme that prefixes the URL, ignoring case, is chosen; when
                // none matches, scheme is null.
                var scheme = (new[] {"dial", "callto", "tel", "skype", "sip"}).FirstOrDefault(f =>
                urlScheme.StartsWith(f, StringComparison.OrdinalIgnoreCase));
                IXRIRIX.Common.Logging.Logger.Info(
                    $"Parsed as callto parameters: " + $"{scheme}");

                if (scheme == null)
                {
                    return;
                }

                // Extract call target
                var target = urlScheme.StripPrefix(
                    $"{scheme}://",
                    StringComparison.OrdinalIgnoreCase);
                target = target.StripPrefix($"{scheme}:", StringComparison.OrdinalIgnoreCase);

                // Strip URL parameters
                var paramsIndex = target.IndexOf("?");
                if (paramsIndex >= 0)
                {
                    target = target.Substring(0, paramsIndex);
                }

                IXRIRIX.Common.Logging.Logger.Debug(
                    $"Creating a call request parameters: {target}");
                IXRIRIX.Common.Platform.Platform.Current.SetCallRequest(
                    new IXRIRIX.Common.Platform.CallRequest(target));
            }
        }

        #endregion
    }
}
