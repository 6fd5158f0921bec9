using System;

namespace IXRIRIX.Common.Windows.Attributes
{
	/// <summary>
	/// Can be used to decorate custom von Control objects which do not have specific translate strings.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class NonTranslatableControlAttribute : Attribute
	{
	}
}
