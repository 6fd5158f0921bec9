/*
 * Attribute that attaches a route string and an optional list of method names to a method; the
 * single-method constructor wraps its argument in a one-element array.
 */
using System;

namespace IXRIRIX.Common.Attributes
{
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class WebApiRouteAttribute : System.Attribute
    {
        public string Route { get; }

        public string[] Methods { get; }

        public WebApiRouteAttribute(string route, string[] methods = null)
        {
            Route = route;
            Methods = methods;
        }

        public WebApiRouteAttribute(string route, string method = null) : this(route, new[] { method })
        {
        }
    }
}
