using System.Linq;

namespace IXRIRIX.Common.Windows.Misc
{
    // A system-wide shortcut: a function key, alone or with Ctrl and/or Shift (the only modifiers the hook tells apart).
    public class Hotkey
    {
        public static readonly Hotkey[] AvailableShortcuts =
            (from mods in new[] { 0, 1, 2, 3 } from n in Enumerable.Range(1, 12) select new Hotkey((mods & 1) != 0, (mods & 2) != 0, "F" + n)).ToArray();

        private Hotkey(bool control, bool shift, string keyId)
        {
            Control = control;
            Shift = shift;
            KeyId = keyId;
        }

        public bool Control { get; }

        public bool Shift { get; }

        public string KeyId { get; }

        public string Id => ToString();

        // The shortcut stored under this id, or null for none or an unknown one.
        public static Hotkey Find(string id) => AvailableShortcuts.FirstOrDefault(h => h.Id == id);

        public bool IsPressed(bool control, bool shift, string key) => control == Control && shift == Shift && key == KeyId;

        public override string ToString() => (Control ? "Ctrl+" : "") + (Shift ? "Shift+" : "") + KeyId;
    }
}
