using System;

namespace IXRIRIX.Common.CrmAddin
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CrmAddinModifyFeatureParametersAttribute : Attribute
    {
        public bool CanAddContact { get; set; }
        public bool CanEditContact { get; set; }
    }
}
