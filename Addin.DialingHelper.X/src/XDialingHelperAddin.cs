/*
 * Registers the dialing helper add-in and supplies ConfigControl as its settings page.
 */
using IXRIRIX.Common.Addin;

namespace Addin.DialingHelper.X;

[AddinDescription("DialingHelperAddin", Description = "Dialing Helper")]
public class XDialingHelperAddin : BaseDialingHelperAddin
{
    public override IAddinConfigControl CreateConfigControl() => new ConfigControl(this);
}
