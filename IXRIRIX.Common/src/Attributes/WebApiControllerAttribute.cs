/*
 * Class-only attribute that records a base route string, set once in the constructor and exposed
 * read-only.
 */
using System;

namespace IXRIRIX.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WebApiControllerAttribute : Attribute
    {
        public WebApiControllerAttribute(string baseRoute)
        {
            BaseRoute = baseRoute;
        }

        public string BaseRoute { get; }
    }
}
