using System;

namespace IXRIRIX.Common.CrmAddin
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class CrmAddinActionFeatureParametersAttribute : Attribute
    {
        public bool CanShowRecord { get; set; }
        public bool CanCreateActivity { get; set; }
        public bool CanShowActivity { get; set; }
    }
}
