using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using IXRIRIX.Common.Exceptions;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Platform;

namespace IXRIRIX.Common.Windows.Utils
{
    public static class MessageBoxUtils
    {
        // A failed make-call is shown wrapped in a friendly message, the cause kept as inner exception.
        public static void MakeCallExceptionHandler(Exception e)
        {
            if (e != null)
                ShowExceptionAsync(new UserFriendlyException("The selected device was not able to make the call", e));
        }

        // A message box whose text is shown as given (translated by the caller where needed).
        public static System.Windows.Forms.DialogResult Show(string text, string caption = "", MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.None) =>
            MessageBox.Show(text, caption, buttons, icon);

        // Shows the exception on the UI thread without blocking the caller.
        public static Task ShowExceptionAsync(this Exception e, string caption = "Error") =>
            UiContext.ExecuteUiNonblockingAsync(() =>
            {
                ShowException(e, caption);
                return Task.CompletedTask;
            });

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
