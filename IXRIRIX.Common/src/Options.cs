/*
 * Holds the command-line settings that the CommandLineParser library fills in, one property per
 * long option name such as --user or --timeout. Boolean properties act as switches that become
 * true when their option appears, and the others take the value that follows the option.
 */
using CommandLine;

namespace IXRIRIX.Common;

public class Options
{
    [Option("nocloudconfig", Required = false, Default = false)]
    public bool NoCloudConfig { get; set; }

    /// <summary>
    /// String options have no default, so each stays null when its option is absent, and code
    /// reading them must handle null.
    /// </summary>
    [Option("user", Required = false)]
    public string PartnerUser { get; set; }

    [Option("previoususer", Required = false)]
    public string PartnerPreviousUser { get; set; }

    [Option("apiaddress", Required = false)]
    public string PartnerApiAddress { get; set; }

    [Option("tel", Required = false)]
    public string PartnerTel { get; set; }

    [Option("accesscode", Required = false)]
    public string AccessCode { get; set; }

    [Option("verbose", Required = false, Default = false)]
    public bool Verbose { get; set; }

    [Option("newaccesscode", Required = false, Default = false)]
    public bool NewAccessCode { get; set; }

    [Option("disablebusylight", Required = false, Default = false)]
    public bool DisableBusyLight { get; set; }

    [Option("tapiconfiguration", Required = false, Default = false)]
    public bool TapiConfiguration { get; set; }

    [Option("noui", Required = false, Default = false)]
    public bool NoUi { get; set; }

    [Option("settingsfile", Required = false)]
    public string SettingsFile { get; set; }

    [Option("pipename", Required = false)]
    public string PipeName { get; set; }

    [Option("memorycache", Required = false, Default = false)]
    public bool MemoryCache { get; set; }

    [Option("preflight", Required = false, Default = false)]
    public bool Preflight { get; set; }

    [Option("demodevice", Required = false, Default = false)]
    public bool WithDemoDevice { get; set; }

    /// <summary>
    /// Even without a Default, this switch reads false when omitted, like the others.
    /// </summary>
    [Option("stdstream", Required = false)]
    public bool ArgStandardStream { get; set; }

    /// <summary>
    /// When --timeout is not passed, the value is 60, while --timeout 30 sets 30.
    /// </summary>
    [Option("timeout", Required = false, Default = 60)]
    public int ChannelTimeout { get; set; }

    /// <summary>
    /// Nullable, so an omitted port stays null rather than 0 and can be told apart from an explicit
    /// value.
    /// </summary>
    [Option("httpport", Required = false)]
    public int? HttpPort { get; set; }

    [Option("httpsport", Required = false)]
    public int? HttpsPort { get; set; }

    [Option("version", Required = false)]
    public string Version { get; set; }

    [Option("devtools", Required = false, Default = false)]
    public bool DevTools { get; set; }

    [Option("postinstall", Required = false, Default = false)]
    public bool PostInstall { get; set; }
}
