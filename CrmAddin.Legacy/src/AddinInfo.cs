/*
 * Serializable description of an addin: assembly and type names, display name, icon, and a
 * case-insensitive map of named capability flags copied from the constructor argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIX.Common.Graphics;

namespace CrmAddin.Legacy
{
    [Serializable]
    public class AddinInfo
    {
        public AddinInfo(Dictionary<string, bool> capabilities)
        {
            // A null dictionary yields no capabilities; keys that differ only in case make Add
            // throw, because the map ignores case.
            foreach (var cap in capabilities ?? Enumerable.Empty<KeyValuePair<string, bool>>())
            {
                Capabilities.Add(cap.Key, cap.Value);
            }
        }

        public string AssemblyName { get; set; }
        public string TypeName { get; set; }
        public string DisplayName { get; set; }
        public RawImage Icon { get; set; }
        public Dictionary<string, bool> Capabilities { get; } = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        public override string ToString() => DisplayName ?? $"{AssemblyName}:{TypeName}";
    }
}
