/*
 * Declares an internal, sealed, empty attribute class in the compiler-services namespace.
 */
using System;

namespace System.Runtime.CompilerServices
{
	internal sealed class IsReadOnlyAttribute : Attribute { }
}
