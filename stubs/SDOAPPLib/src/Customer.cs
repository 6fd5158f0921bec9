// Stand-in for the Sage 50 Accounts application objects (SDOAPPLib Customer, Supplier, Dialog): no Sage 50; each record
// window shown is kept in Dialog.Shown, and typing an account reference into its AccountNo box loads that account.
using System.Collections.Concurrent;

namespace SDOAPPLib
{
    public class Customer
    {
        public object Record { get; } = "SALES_LEDGER";

        public Dialog Show(object record) => Dialog.Open((string)record);
    }

    public class Supplier
    {
        public object Record { get; } = "PURCHASE_LEDGER";

        public Dialog Show(object record) => Dialog.Open((string)record);
    }

    public class Dialog
    {
        // Whether the Sage 50 program is running: without it no window opens (Show gives null).
        public static bool Running = true;
        public static readonly ConcurrentQueue<Dialog> Shown = new ConcurrentQueue<Dialog>();

        private Dialog(string ledger)
        {
            Ledger = ledger;
        }

        public string Ledger { get; }
        public DialogControls Controls { get; } = new DialogControls();

        internal static Dialog Open(string ledger)
        {
            if (!Running)
                return null;
            var dialog = new Dialog(ledger);
            Shown.Enqueue(dialog);
            return dialog;
        }
    }

    public class DialogControls
    {
        private readonly ConcurrentDictionary<object, DialogControl> _controls = new ConcurrentDictionary<object, DialogControl>();

        public object AccountNo => "AccountNo";

        public DialogControl Item(object index) => _controls.GetOrAdd(index, _ => new DialogControl());
    }

    public class DialogControl
    {
        public string Text { get; set; }
    }
}
