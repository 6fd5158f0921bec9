/*
 * Runs an action through UiContext.Execute on a thread-pool task, so the caller returns without
 * waiting for it. The service instance itself is not used.
 */
using IXRIRIX.Common.Platform;
using IXRIRIX.Presentation.Services;
using System;
using System.Threading.Tasks;
using IXRIRIX.Common.Presentation;

namespace IXRIRIX.Presentation.Extensions
{
    public static class DialogExtensions
    {
        public static void ExecuteUiNonblocking(this IDialogService service, Action a)
        {
            Task.Run(() => { UiContext.Execute(a); });
        }
    }
}
