/*
 * Translation analysis states for an object. Every object starts at NotSet and ends in one of
 * three analyzed results. The numeric values are set explicitly, so reordering the members does
 * not change them.
 */
namespace IXRIRIX.Common.Windows
{
	public enum TranslatableState
	{
		/// <summary>
		/// The object has not been analyzed yet.
		/// </summary>
		NotSet = 0,

		/// <summary>
		/// The object has been analyzed, and it is not translatable.
		/// </summary>
		NotTranslatable = 1,

		/// <summary>
		/// The object has been analyzed, and it is translatable.
		/// </summary>
		TranslatableStatic = 2,

		/// <summary>
		/// The object has been analyzed, and it is translatable, and the analyzer has decorated the
		/// object with the control name instead of using the control's default value.
		/// </summary>
		TranslatableDynamic = 3
	}
}
