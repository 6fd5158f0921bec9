/*
 * Exposes a native Objective-C class named "MacAudioHelper" to .NET by sending messages through
 * the Objective-C runtime's objc_msgSend and objc_msgSendSuper entry points. Each managed method
 * passes a cached selector handle and its arguments to a P/Invoke overload whose signature matches
 * that selector. It then wraps the returned native handle as an NSNumber, an NSNumber array or a
 * string. Errors come back through a native out-pointer that starts at zero and is turned into an
 * NSError after the call. Each method picks a direct send or a send to the superclass according to
 * IsDirectBinding, which every constructor sets.
 */
using ApiDefinitions;
using CoreFoundation;
using Foundation;
using ObjCRuntime;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ApiDefinitions {
	/// <summary>
	/// objc_msgSend has no fixed prototype, so each extern declares one exact argument layout for
	/// the same native entry point, and the layout must match what the target selector expects. The
	/// Super variants receive SuperHandle as their receiver rather than the object handle.
	/// </summary>
	internal static class Messaging {
		internal const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";

		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public static extern IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint="objc_msgSendSuper")]
		public static extern IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSend_ref_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle* arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSendSuper_ref_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle* arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSend_UInt32_ref_NativeHandle (IntPtr receiver, IntPtr selector, uint arg1, NativeHandle* arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSendSuper_UInt32_ref_NativeHandle (IntPtr receiver, IntPtr selector, uint arg1, NativeHandle* arg2);
		/// <summary>
		/// The flag goes out as a byte because Objective-C BOOL is passed as a single byte, so
		/// callers convert the managed bool to 1 or 0 before calling.
		/// </summary>
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSend_bool_ref_NativeHandle (IntPtr receiver, IntPtr selector, byte arg1, NativeHandle* arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public unsafe static extern NativeHandle NativeHandle_objc_msgSendSuper_bool_ref_NativeHandle (IntPtr receiver, IntPtr selector, byte arg1, NativeHandle* arg2);

		/// <summary>
		/// Constructors compare an instance's runtime type assembly against this one. Only types
		/// declared here message the native object directly; subclasses from other assemblies send
		/// to the superclass, so a call reaches the native implementation instead of dispatching
		/// back into the subclass's own exported override.
		/// </summary>
		internal static System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;
	}
}

namespace MacAudioHelper.Bindings{
	/// <summary>
	/// The true argument marks this as a wrapper around an existing native class rather than a new
	/// class registered from managed code.
	/// </summary>
	[Register ("MacAudioHelper", true)]
	public unsafe class MacAudioHelper : Foundation.NSObject {
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selEnumDevicesAndReturnError_X = "enumDevicesAndReturnError:";
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selGetDefaultDeviceWithInput_Error_X = "getDefaultDeviceWithInput:error:";
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selGetNameWithId_Error_X = "getNameWithId:error:";
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selGetUidWithId_Error_X = "getUidWithId:error:";
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selHasInputWithId_Error_X = "hasInputWithId:error:";
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		const string selHasOutputWithId_Error_X = "hasOutputWithId:error:";

		/// <summary>
		/// The runtime uses this class handle for allocation and for building SuperHandle, so it
		/// must be the handle looked up by name in class_ptr.
		/// </summary>
		public override NativeHandle ClassHandle {
			get {
				return class_ptr;
			}
		}

		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public MacAudioHelper () : base (NSObjectFlag.Empty)
		{
			// The base constructor with NSObjectFlag.Empty allocates without initializing. The
			// init message is sent next, and InitializeHandle adopts whatever handle init returns,
			// which may differ from the allocated one.
			IsDirectBinding = GetType ().Assembly == global::ApiDefinitions.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::ApiDefinitions.Messaging.IntPtr_objc_msgSend (Handle, Selector.GetHandle ("init")), "init");
			} else {
				InitializeHandle (global::ApiDefinitions.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, Selector.GetHandle ("init")), "init");
			}
		}

		/// <summary>
		/// Lets subclasses skip the default init and run their own initializer, while still
		/// recording whether sends are direct.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected MacAudioHelper (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinitions.Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native instance that already exists, for example when the runtime surfaces an
		/// object created on the native side. No init is sent.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal MacAudioHelper (NativeHandle handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::ApiDefinitions.Messaging.this_assembly;
		}
		[Export ("enumDevicesAndReturnError:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual NSNumber[] EnumDevicesAndReturnError (out NSError error)
		{
			// The pointer starts at zero so that, if the native method never writes an error, the
			// conversion below yields a null NSError.
			NativeHandle error_ptr = IntPtr.Zero;
			NSNumber[] ret0;
			if (IsDirectBinding) {
				// The returned native array is converted element by element into managed NSNumber
				// wrappers.
				ret0 = CFArray.ArrayFromHandle<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_ref_NativeHandle (this.Handle, selEnumDevicesAndReturnError_XHandle, &error_ptr));
			} else {
				ret0 = CFArray.ArrayFromHandle<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_ref_NativeHandle (this.SuperHandle, selEnumDevicesAndReturnError_XHandle, &error_ptr));
			}
			// The error is read after every call, whatever the result, so callers must inspect
			// both the return value and error to tell success from failure.
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret0;
		}
		[Export ("getDefaultDeviceWithInput:error:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual NSNumber GetDefaultDeviceWithInput (bool input, out NSError error)
		{
			NativeHandle error_ptr = IntPtr.Zero;
			NSNumber ret;
			if (IsDirectBinding) {
				// The managed bool is narrowed to a byte to fit the BOOL layout, e.g. true becomes
				// 1 and false becomes 0.
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_bool_ref_NativeHandle (this.Handle, selGetDefaultDeviceWithInput_Error_XHandle, input ? (byte) 1 : (byte) 0, &error_ptr));
			} else {
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_bool_ref_NativeHandle (this.SuperHandle, selGetDefaultDeviceWithInput_Error_XHandle, input ? (byte) 1 : (byte) 0, &error_ptr));
			}
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret;
		}
		[Export ("getNameWithId:error:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string GetNameWithId (uint id, out NSError error)
		{
			NativeHandle error_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				// CFString.FromHandle copies the native string into a managed string, so the
				// result does not depend on the lifetime of the native object.
				ret = CFString.FromHandle (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_UInt32_ref_NativeHandle (this.Handle, selGetNameWithId_Error_XHandle, id, &error_ptr));
			} else {
				ret = CFString.FromHandle (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_UInt32_ref_NativeHandle (this.SuperHandle, selGetNameWithId_Error_XHandle, id, &error_ptr));
			}
			// As in the other methods, the error handle is converted only after the send returns,
			// because the native side fills it during the call.
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret;
		}
		[Export ("getUidWithId:error:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual string GetUidWithId (uint id, out NSError error)
		{
			NativeHandle error_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				// Same call shape as GetNameWithId: a uint id, an error out-pointer and a native
				// string converted to managed.
				ret = CFString.FromHandle (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_UInt32_ref_NativeHandle (this.Handle, selGetUidWithId_Error_XHandle, id, &error_ptr));
			} else {
				ret = CFString.FromHandle (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_UInt32_ref_NativeHandle (this.SuperHandle, selGetUidWithId_Error_XHandle, id, &error_ptr));
			}
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret;
		}
		[Export ("hasInputWithId:error:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual NSNumber HasInputWithId (uint id, out NSError error)
		{
			NativeHandle error_ptr = IntPtr.Zero;
			NSNumber ret;
			if (IsDirectBinding) {
				// The answer is wrapped as an NSNumber object rather than read as a primitive, so
				// a zero handle surfaces as null instead of a default value.
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_UInt32_ref_NativeHandle (this.Handle, selHasInputWithId_Error_XHandle, id, &error_ptr));
			} else {
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_UInt32_ref_NativeHandle (this.SuperHandle, selHasInputWithId_Error_XHandle, id, &error_ptr));
			}
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret;
		}
		[Export ("hasOutputWithId:error:")]
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		public virtual NSNumber HasOutputWithId (uint id, out NSError error)
		{
			NativeHandle error_ptr = IntPtr.Zero;
			NSNumber ret;
			if (IsDirectBinding) {
				// Mirrors HasInputWithId with its own selector; the two differ only in the
				// selector handle they pass.
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSend_UInt32_ref_NativeHandle (this.Handle, selHasOutputWithId_Error_XHandle, id, &error_ptr));
			} else {
				ret = Runtime.GetNSObject<NSNumber> (global::ApiDefinitions.Messaging.NativeHandle_objc_msgSendSuper_UInt32_ref_NativeHandle (this.SuperHandle, selHasOutputWithId_Error_XHandle, id, &error_ptr));
			}
			error = Runtime.GetNSObject<NSError> (error_ptr);
			return ret;
		}
		/// <summary>
		/// Selector handles are resolved once, when the type initializes, and reused on every call.
		/// The strings must match the native method names exactly, or the sends target selectors
		/// the class does not implement.
		/// </summary>
		static readonly NativeHandle selEnumDevicesAndReturnError_XHandle = Selector.GetHandle ("enumDevicesAndReturnError:");
		static readonly NativeHandle selGetDefaultDeviceWithInput_Error_XHandle = Selector.GetHandle ("getDefaultDeviceWithInput:error:");
		static readonly NativeHandle selGetNameWithId_Error_XHandle = Selector.GetHandle ("getNameWithId:error:");
		static readonly NativeHandle selGetUidWithId_Error_XHandle = Selector.GetHandle ("getUidWithId:error:");
		static readonly NativeHandle selHasInputWithId_Error_XHandle = Selector.GetHandle ("hasInputWithId:error:");
		static readonly NativeHandle selHasOutputWithId_Error_XHandle = Selector.GetHandle ("hasOutputWithId:error:");
		/// <summary>
		/// Looked up by name in the Objective-C runtime, so a native class registered as
		/// "MacAudioHelper" must be loaded before this type initializes.
		/// </summary>
		[BindingImpl (BindingImplOptions.GeneratedCode | BindingImplOptions.Optimizable)]
		static readonly NativeHandle class_ptr = Class.GetHandle ("MacAudioHelper");
	}
}
