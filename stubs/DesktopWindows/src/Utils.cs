// Stand-in for IXRIRIX.Common.Windows.Native.Utils.GetTextViaClipboard: the program's clipboard text (copying the other
// program's selection first, which the real one does on request, is left out: the test copies the text itself).
using System.Windows.Forms;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Native
{
    public static class Utils
    {
        public static string GetTextViaClipboard(bool copySelection = false)
        {
            string text = null;
            UiContext.Execute(() => text = Clipboard.GetText());
            return text;
        }
    }
}
