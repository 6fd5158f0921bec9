/*
 * Marks a method as a callback, optionally under an Id; several may stack on one method.
 */
using System;

namespace MyWebWindow
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CallbackAttribute : Attribute
    {
        public string Id { get; }

        public CallbackAttribute(string id = null)
        {
            Id = id;
        }
    }
}
