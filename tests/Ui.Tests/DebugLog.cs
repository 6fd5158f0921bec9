using System.Linq;
namespace Ui.Tests
{
    // TEMP (w3ui debugging, to be removed)
    public class DebugLog : IXRIRIX.Common.Logging.ILoggerTarget
    {
        public void ProcessLogEntry(IXRIRIX.Common.Logging.LogEntry e)
        {
            
                lock (this) System.IO.File.AppendAllText("/tmp/w3ui/ui.log", $"{e.Level} {System.IO.Path.GetFileNameWithoutExtension(e.FilePath)}::{e.MemberName} {e.Message}\n");
        }

        public void Flush() { }

        public static void Diagnose(UiApp app, MyWebWindow.WebWindow[] opened)
        {
            MyWebWindow.WebWindow[] views;
            lock (app.Engine.Views) views = app.Engine.Views.Concat(opened).Distinct().ToArray();
            foreach (var v in views)
            {
                if (v.IsLoaded) continue;
                IXRIRIX.Common.Platform.UiContext.Execute(() =>
                {
                    Log("DIAG " + v.GetType().Name);
                    try { Log("PAGE " + ((MyWebWindow.WinformsCef.CefBrowserControl)v.NativeWebWindow.Browser).EvaluateJavaScript("document.readyState + ' ' + document.body.innerHTML.length + ' ' + typeof ws")); } catch (System.Exception ex) { Log("PAGEX " + ex.Message); }
                    try { v.GetType().GetMethod("OnLoaded", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(v, new object[] { null }); } catch (System.Exception ex) { Log("ONLOADED " + ex); }
                    try { IXRIRIX.Common.X.Extensions.BrandingExtensions.ApplyBranding(v, null); } catch (System.Exception ex) { Log("BRANDING " + ex.GetType().Name);
                        foreach (var m in v.GetType().GetMethods(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                            foreach (var prm in m.GetParameters())
                                foreach (var a in prm.GetCustomAttributes(typeof(IXRIRIX.Common.Branding.BrandableAttribute), true).Cast<IXRIRIX.Common.Branding.BrandableAttribute>())
                                    try { IXRIRIX.Common.Branding.BrandingValueConverter.Current.ConvertValue(IXRIRIX.Common.Branding.Branding.Current, a.BrandingKey, prm.ParameterType); } catch (System.Exception e2) { Log("KEY " + a.BrandingKey + " " + prm.ParameterType.Name + " " + e2.Message); }
                    }
                    foreach (var f in ((IXRIRIX.Presentation.X.Views.BaseView)v).Fragments ?? new IXRIRIX.Common.Presentation.IFragment[0])
                        try { IXRIRIX.Common.X.Extensions.BrandingExtensions.ApplyBranding(f, null); } catch (System.Exception ex) { Log("FBRANDING " + f.GetType().Name + " " + ex.Message); }
                    var pf = v.GetType().GetField("_presenter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) ?? v.GetType().BaseType.GetField("_presenter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    try { if (pf != null) ((IXRIRIX.Common.Presentation.IViewPresenter)pf.GetValue(v)).View = (IXRIRIX.Common.Presentation.IView)v; } catch (System.Exception ex) { Log("PRESENTER " + ex); }
                });
            }
        }

        private static void Log(string s) => System.IO.File.AppendAllText("/tmp/w3ui/ui.log", s + "\n");
    }
}
namespace Ui.Tests
{
    public static class DebugLogX
    {
    }
}
