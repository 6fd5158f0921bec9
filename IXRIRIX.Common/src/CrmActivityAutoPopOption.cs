/*
 * Auto-pop timing choices Never, Ringing or Connected, each with display text.
 */
using System.ComponentModel;

namespace IXRIRIX.Common;

public enum CrmActivityAutoPopOption
{
    [Description("Never")] Never = 0,
    [Description("Ringing")] Ringing = 1,
    [Description("Connected")] Connected = 2
}
