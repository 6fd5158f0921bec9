using IXRIRIX.Common;
using IXRIRIX.Common.Localization;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Preferences;
using IXRIRIX.Common.Windows.Platform;

namespace CrmAddins.Telleren
{
    // The Windows platform with the bench's own preferences, translator and platform information.
    internal class TellerenPlatform : WindowsPlatform, IPlatform
    {
        internal TellerenPlatform()
        {
            Preferences.Initialize(new TellerenPrefs());
            Translator.Initialize(new TellerenTranslatorProvider());
        }

        public new ICapability GetCapability(PlatformCapabilityKind kind)
        {
            return kind == PlatformCapabilityKind.PlatformInfo ? new TellerenCapability() : base.GetCapability(kind);
        }
    }
}
