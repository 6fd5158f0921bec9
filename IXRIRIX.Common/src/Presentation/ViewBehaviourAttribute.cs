/*
 * Class-level attribute that requires a ViewCreationMethod; ShowOnNavigate defaults to true and
 * Restorable to false.
 */
using System;

namespace IXRIRIX.Common.Presentation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ViewBehaviourAttribute : Attribute
    {
        public bool ShowOnNavigate { get; set; } = true;

        public ViewBehaviourAttribute(ViewCreationMethod vm)
        {
            ViewCreationMethod = vm;
        }

        public bool Restorable { get; set; }

        public ViewCreationMethod ViewCreationMethod { get; }
    }
}
