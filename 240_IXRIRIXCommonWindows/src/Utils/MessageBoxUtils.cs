using System;
using System.Linq;
using System.Windows.Forms;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;

namespace IXRIRIX.Common.Windows.Utils
{
    public static class MessageBoxUtils
    {
        // Shows the first user-friendly message in the chain, else the innermost exception's message.
        public static void ShowException(Exception e, string caption = "Error", IWin32Window owner = null)
        {
            var message = e.Message;
            var ufe = e as UserFriendlyException ?? e.EnumerateInnerExceptions().OfType<UserFriendlyException>().FirstOrDefault();
            if (ufe != null)
            {
                message = ufe.TranslatedMessage;
                if (!ufe.TranslatedTitle.IsNullOrEmpty())
                {
                    caption = ufe.TranslatedTitle;
                }
            }
            else
            {
                var last = e.EnumerateInnerExceptions().LastOrDefault(f => f.InnerException == null);
                if (last != null)
                {
                    message = last.Message;
                }
            }

            MessageBox.Show(owner, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
