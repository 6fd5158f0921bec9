/*
 * Reads manifest resources from one assembly, prefixing each requested name with the assembly's
 * simple name. Example: assembly App and name web.index.html look up App.web.index.html.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using MyWebWindow.Extensions;

namespace MyWebWindow.Misc
{
    public class EmbeddedResourceManager
    {
        public Assembly Assembly { get; }

        public EmbeddedResourceManager(Assembly assembly = null)
        {
            // GetCallingAssembly is taken here, so with no argument the assembly whose code called
            // this constructor is used.
            Assembly = assembly ?? Assembly.GetCallingAssembly();
            _assemblyName = Assembly.GetName().Name;
        }

        public bool Exists(string name)
        {
            return Assembly.GetManifestResourceInfo(_assemblyName + "." + name) != null;
        }

        public byte[] GetBytes(string name)
        {
            Stream resFilestream = null;
            try
            {
                resFilestream = Assembly.GetManifestResourceStream(_assemblyName + "." + name);
                // A missing resource throws instead of returning null; the finally block disposes
                // the stream whether reading succeeds or not.
                if (resFilestream == null) throw new Exception($"Resource not found: {name}");
                return resFilestream.ReadFully();
            }
            finally
            {
                resFilestream?.Dispose();
            }
        }

        public string GetString(string name)
        {
            return Encoding.UTF8.GetString(GetBytes(name));
        }

        private readonly string _assemblyName;
    }
}
