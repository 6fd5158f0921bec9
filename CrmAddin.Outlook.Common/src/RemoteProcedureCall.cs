using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CrmAddin.Outlook.Common
{
    /// <summary>
    /// How the session's process asks the server's session to do one thing: the member, how it is invoked, and its
    /// arguments (sent as JSON with their types; whole numbers arrive as long).
    /// </summary>
    public class RemoteProcedureCall
    {
        public string MemberName { get; set; }
        public BindingFlags Flags { get; set; }
        public List<object> Arguments { get; set; } = new List<object>();

        public static RemoteProcedureCall ForMethod(string method, params object[] args) =>
            new RemoteProcedureCall { MemberName = method, Flags = BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, Arguments = args.ToList() };
    }
}
