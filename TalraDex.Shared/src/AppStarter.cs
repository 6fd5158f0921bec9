using IXRIRIX.Common;

namespace TalraDex.Shared;

public static class AppStarter
{
    /// <summary>
    /// Prefer a view based on current uninit state.
    /// </summary>
    public static string PickStartupViewRole()
    {
        // Login is the default, used when the product code is known and this is a restart.
        var targetView = "ViewRole.Login";

        if (!UcEnvironment.IsProductCodeKnown)
        {
            // Product code not known yet - show product code view
            targetView = "ViewRole.ProductCode";
        }
        else
        {
            // A known product code with a restart count of zero opens the splash screen, and any
            // other count falls back to login.
            if (UcEnvironment.RestartNumber == 0)
            {
                targetView = "ViewRole.Splash";
            }
        }

        return targetView;
    }
}
