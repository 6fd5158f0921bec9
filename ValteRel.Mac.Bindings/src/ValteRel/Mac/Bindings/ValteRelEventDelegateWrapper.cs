/*
 * Wraps a native object that conforms to the delegate protocol, so managed code can reach it as
 * IValteRelEventDelegate.
 */
namespace ValteRel.Mac.Bindings {
	using ObjCRuntime;
	using Foundation;

	internal sealed class ValteRelEventDelegateWrapper : BaseWrapper, IValteRelEventDelegate
	{
		[Preserve (Conditional = true)]
		public ValteRelEventDelegateWrapper (NativeHandle handle, bool owns) : base (handle, owns) {}
	}
}
