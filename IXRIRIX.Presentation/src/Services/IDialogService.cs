/*
 * Shows input, warning, question, error and info dialogs and reports outcomes through callbacks
 * instead of return values. Only the exception dialog returns a task, which callers can await.
 */
using System.Threading.Tasks;
using IXRIRIX.Common;

namespace IXRIRIX.Presentation.Services
{
    public interface IDialogService
    {
        void InputDialog(string prompt, string title, string initialValue, System.Action<string> onOk, System.Action onCancel = null);
        void Warning(string text, string caption, System.Action onDismissed = null);
        void Question(string text, string caption, DialogStyle style = DialogStyle.YesNo, System.Action<DialogResult> onResult = null);
        void Error(string text, string caption, System.Action onDismissed = null);
        void Info(string text, string caption, System.Action onDismissed = null);
        /// <summary>
        /// The caption defaults to the literal text Exception, and the context is passed as an
        /// untyped object.
        /// </summary>
        Task Exception(object context, System.Exception e, string caption = "Exception");
    }
}
