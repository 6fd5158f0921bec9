/*
 * Replaces the Mac platform's CreateWindow so it returns a CustomNativeWindow, which sets up the
 * shared UI context on construction unless another caller already initialized it.
 */
using Autofac;
using IXRIRIX.Presentation.X.Platform;
using IXRIRIX.Presentation;
using IXRIRIX.Common.X.Platform;
using IXRIRIX.Presentation.TalraDex.Spi.PageViews;
using IXRIRIX.Presentation.TalraDex.Services;
using IXRIRIX.Presentation.TalraDex.Forward;
using IXRIRIX.Presentation.X.Platform.Mac;
using IXRIRIX.Common.X.Platform.Mac.NetworkReachability;
using MyWebWindow.Native;
using Foundation;
using MyWebWindow.Mac;
using AppKit;
using IXRIRIX.Presentation.X;
using IXRIRIX.Common.Platform;

namespace TalraDexMac
{
	public class CustomMacPlatform : MacPlatform
	{
		public override INativeWebWindow CreateWindow (NativeWindowConfiguration cfg)
		{
			return new CustomNativeWindow (cfg); 
		}
	}

	public class CustomNativeWindow : MacNativeWindow
	{
		public CustomNativeWindow (NativeWindowConfiguration cfg) : base (cfg)
		{
			// The check skips Initialize once the context is ready; it runs after the base
			// constructor, so the base setup cannot rely on it.
			if(!UiContext.IsInitialized){
				UiContext.Initialize ();
			}	
		}
	}
}
