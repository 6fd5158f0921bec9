using System;

namespace IXRIRIX.Common.CrmAddin
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CrmAddinDescriptionAttribute : Attribute
    {
        public string Description { get; set; }
        public string Author { get; set; }
        // Branding key whose text, when present, replaces Description.
        public string BrandingDescription { get; set; }
        // The add-in reacts to host events (IAddinHost.Event) itself.
        public bool WithEvents { get; set; }
    }
}
