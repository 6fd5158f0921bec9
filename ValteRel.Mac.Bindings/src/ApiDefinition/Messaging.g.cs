using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

using CoreGraphics;
using Foundation;
using ObjCRuntime;

using NativeHandle=ObjCRuntime.NativeHandle;
namespace ApiDefinition
{
	internal static class Messaging {

		internal const string LIBOBJC_DYLIB = "/usr/lib/libobjc.dylib";
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper (IntPtr receiever, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr receiever, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, int arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, int arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, NativeHandle arg7, byte arg8, byte arg9, NativeHandle arg10);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, NativeHandle arg7, byte arg8, byte arg9, NativeHandle arg10);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_bool_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, byte arg5, byte arg6, NativeHandle arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_bool_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, byte arg5, byte arg6, NativeHandle arg7);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, int arg7, NativeHandle arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, int arg7, NativeHandle arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle_bool_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, byte arg5, byte arg6, byte arg7, NativeHandle arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle_bool_bool_bool_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, byte arg5, byte arg6, byte arg7, NativeHandle arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_int_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_int_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_int_int_int_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, int arg2, int arg3, int arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_int_int_int_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, int arg2, int arg3, int arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, IntPtr arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, IntPtr arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, IntPtr arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, IntPtr arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_IntPtr_int_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, IntPtr arg7, int arg8, NativeHandle arg9);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_IntPtr_int_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, IntPtr arg7, int arg8, NativeHandle arg9);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_IntPtr_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3, int arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_IntPtr_NativeHandle_int_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3, int arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_int_int_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, IntPtr arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_int_int_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, IntPtr arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_IntPtr_int_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, int arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_IntPtr_int_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, IntPtr arg3, int arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_int_int_int_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4, IntPtr arg5, int arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_int_int_int_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4, IntPtr arg5, int arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static NativeHandle NativeHandle_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static NativeHandle NativeHandle_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_int_NativeHandle_int_int_NativeHandle_int_NativeHandle_int_int_NativeHandle_NativeHandle_bool_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2, int arg3, int arg4, NativeHandle arg5, int arg6, NativeHandle arg7, int arg8, int arg9, NativeHandle arg10, NativeHandle arg11, byte arg12, NativeHandle arg13);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_int_NativeHandle_int_int_NativeHandle_int_NativeHandle_int_int_NativeHandle_NativeHandle_bool_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2, int arg3, int arg4, NativeHandle arg5, int arg6, NativeHandle arg7, int arg8, int arg9, NativeHandle arg10, NativeHandle arg11, byte arg12, NativeHandle arg13);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_int_NativeHandle_int_NativeHandle_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, int arg7, NativeHandle arg8, int arg9, NativeHandle arg10, int arg11);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_NativeHandle_int_NativeHandle_int_NativeHandle_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5, NativeHandle arg6, int arg7, NativeHandle arg8, int arg9, NativeHandle arg10, int arg11);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static NativeHandle NativeHandle_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static NativeHandle NativeHandle_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static byte bool_objc_msgSend (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static byte bool_objc_msgSendSuper (IntPtr receiver, IntPtr selector);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_int_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_int_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_bool (IntPtr receiver, IntPtr selector, byte arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, byte arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_bool_bool (IntPtr receiver, IntPtr selector, byte arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_bool_bool (IntPtr receiver, IntPtr selector, byte arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_bool_NativeHandle (IntPtr receiver, IntPtr selector, byte arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_bool_NativeHandle (IntPtr receiver, IntPtr selector, byte arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, byte arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static void void_objc_msgSendSuper_bool (IntPtr receiver, IntPtr selector, byte arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_bool_int_int (IntPtr receiver, IntPtr selector, byte arg1, int arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_bool_int_int (IntPtr receiver, IntPtr selector, byte arg1, int arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static NativeHandle NativeHandle_objc_msgSend_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static NativeHandle NativeHandle_objc_msgSendSuper_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr_NativeHandle_int_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr_NativeHandle_int_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_NativeHandle_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, byte arg2, byte arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_NativeHandle_bool_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, byte arg2, byte arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, byte arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, byte arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_bool_bool_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, byte arg3, byte arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_bool_bool_bool_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, byte arg3, byte arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_int_int_int_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_int_int_int_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4, byte arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_IntPtr_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, NativeHandle arg3, NativeHandle arg4, NativeHandle arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_int_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_int_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_bool_int (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_bool_int (IntPtr receiver, IntPtr selector, IntPtr arg1, byte arg2, int arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_NativeHandle_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_NativeHandle_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, int arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_NativeHandle_NativeHandle_bool_int_int_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, int arg5, int arg6, int arg7, int arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_bool_int_int_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, int arg5, int arg6, int arg7, int arg8);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_NativeHandle_bool_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, byte arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_NativeHandle_bool_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, byte arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_IntPtr_int_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_IntPtr_int_int_int (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3, int arg4);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static int int_objc_msgSend_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static int int_objc_msgSendSuper_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_IntPtr_NativeHandle_NativeHandle_NativeHandle_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_IntPtr_NativeHandle_NativeHandle_NativeHandle_int (IntPtr receiver, IntPtr selector, IntPtr arg1, NativeHandle arg2, NativeHandle arg3, NativeHandle arg4, int arg5);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle_NativeHandle_bool_NativeHandle_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, NativeHandle arg5, int arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle_NativeHandle_bool_NativeHandle_int (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2, NativeHandle arg3, byte arg4, NativeHandle arg5, int arg6);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_NativeHandle_NativeHandle (IntPtr receiver, IntPtr selector, NativeHandle arg1, NativeHandle arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr receiver, IntPtr selector, int arg1);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public extern static IntPtr IntPtr_objc_msgSend_NativeHandle_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public extern static IntPtr IntPtr_objc_msgSendSuper_NativeHandle_bool (IntPtr receiver, IntPtr selector, NativeHandle arg1, byte arg2);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSend")]
		public unsafe extern static int int_objc_msgSend_int_ref_NativeHandle_ref_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle* arg2, NativeHandle* arg3);
		[DllImport (LIBOBJC_DYLIB, EntryPoint = "objc_msgSendSuper")]
		public unsafe extern static int int_objc_msgSendSuper_int_ref_NativeHandle_ref_NativeHandle (IntPtr receiver, IntPtr selector, int arg1, NativeHandle* arg2, NativeHandle* arg3);
		internal static System.Reflection.Assembly this_assembly = typeof (Messaging).Assembly;
	}
}
