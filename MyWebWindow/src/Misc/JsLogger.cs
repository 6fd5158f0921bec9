/*
 * Writes per-instance log files named by a process-wide counter: N.log gets every IN and OUT line,
 * N.js gets only OUT scripts under a timestamp comment, N.err gets errors, and N.html is
 * overwritten with each HTML snapshot. All writes of one instance are serialized by its own lock.
 */
using System;
using System.IO;
using System.Text;
using MyWebWindow.Native;
using MyWebWindow.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace MyWebWindow.Misc
{
    public class JsLogger
    {
        public JsLogger(string dir)
        {
            Directory.CreateDirectory(dir);
            // The static counter starts at 0, so the first logger in a process writes 0.log; the
            // directory is created first so later writes have a place to go.
            FileName = Path.Combine(dir, $"{_logIndex++}.log");
        }

        public string FileName { get; }

        public void LogHtml(string html)
        {
            lock (_syncLock)
            {
                File.WriteAllText(Path.ChangeExtension(FileName, "html"), html);
            }
        }

        public void LogIn(string s)
        {
            LogJavaScript(s, true);
        }

        public void LogOut(string s)
        {
            LogJavaScript(s, false);
        }

        void LogJavaScript(string s, bool isIn)
        {
            lock (_syncLock)
            {
                var prefix = isIn ? "IN" : "OUT";
                File.AppendAllText(FileName, $"[{DateTime.Now}][{prefix}] {s}{Environment.NewLine}");
                if (isIn) return;

                var sb = new StringBuilder();
                sb.AppendLine("// " + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss.FFF"));
                sb.AppendLine(s);
                File.AppendAllText(Path.ChangeExtension(FileName, "js"), sb.ToString());
            }
        }

        public void LogError(string func, string err)
        {
            lock (_syncLock)
            {
                File.AppendAllText(Path.ChangeExtension(FileName, "err"), func + Environment.NewLine + err + Environment.NewLine);
            }
        }

        private readonly object _syncLock = new object();
        private static int _logIndex = 0;
    }
}
