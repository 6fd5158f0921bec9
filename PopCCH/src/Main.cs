/*
 * Opens a contact or employee in a running host application and brings its main form to the front
 * when given exactly one argument; otherwise it shows a window. Assembly-resolve hooks load
 * CSSInterface.dll and CSS.dll from the startup folder. Each stage of the work records a step
 * name, so a caught exception can be logged with where it happened, but only when a registry flag
 * enables logging.
 */
using Microsoft.Win32;
using MYOB.CSS;
using MYOB.CSSInterface;
using System;
using System.IO;
using System.Windows.Forms;

namespace PopCCH
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      // Registered before Pop.CCH or Form1 runs, so the first use of the CSS types already finds
      // these handlers.
      AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
      AppDomain.CurrentDomain.ReflectionOnlyAssemblyResolve += CurrentDomain_AssemblyResolve;

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      
      var args = Environment.GetCommandLineArgs();
      // Index 0 holds the executable path, so a length of 2 means exactly one user argument.
      if (args == null || args.Length != 2)
      {
        Application.Run(new Form1());
      }
      else
      {
        Pop.CCH(args[1]);
      }
    }

    private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      // Checked before the "CSS" prefix, because "CSSInterface" also starts with "CSS" and would
      // otherwise be resolved to CSS.dll.
      if (args.Name.StartsWith("CSSInterface", StringComparison.InvariantCultureIgnoreCase))
      {
        return System.Reflection.Assembly.LoadFile(Path.Combine(Application.StartupPath, "CSSInterface.dll"));
      }
      if (args.Name.StartsWith("CSS", StringComparison.InvariantCultureIgnoreCase))
      {
        return System.Reflection.Assembly.LoadFile(Path.Combine(Application.StartupPath, "CSS.dll"));
      }
      return null;
    }
  }

  static class Pop
  {
    internal static void CCH(string id)
    {
      var step = "start of method";
      try
      {
        var ct = 0;
        step = "contact type parse";
        // For "1-4521" the type is 1 and the id is 4521. An empty argument makes Substring throw,
        // which is caught and logged.
        if (!int.TryParse(id.Substring(0, 1), out ct))
        {
          step = "invalid contact type error";
          MessageBox.Show("Invalid contact type", "CCH", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        step = "id parse";
        var cid = 0;
        // The character at index 1 is skipped unchecked. A one-character argument makes
        // Substring(2) throw, which is logged under "id parse".
        if (!int.TryParse(id.Substring(2), out cid))
        {
          step = "invalid contact id error";
          MessageBox.Show("Invalid contact id", "CCH", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        step = "get CssContext Instance";
        ICSSContext context = CssContext.Instance;

        step = "check CssContext Instance";
        if (context == null)
        {
          step = "CCH instance error";
          MessageBox.Show("Could not connect to CCH instance", "CCH", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        step = "get Instance.Host";
        var cchHost = context.Host;

        step = "check Instance.Host";
        if (cchHost == null)
        {
          step = "CCH not running error";
          MessageBox.Show("CCH does not appear to be running", "CCH", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return;
        }

        step = "contact type switch";
        switch (ct)
        {
          // Types 0 and 1 both open a contact and 2 opens an employee. Any other type warns and
          // returns before the bring-to-front steps.
          case 0:
          case 1:
            step = "Host.OpenContact";
            cchHost.OpenContact(cid);
            break;
          case 2:
            step = "Host.OpenEmployee";
            cchHost.OpenEmployee(cid);
            break;
          default:
            step = "unknown contact type error";
            MessageBox.Show("Don't know how to show that contact type", "CCH", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return;
        }

        step = "get central form handle";
        // Reading Handle creates the form's window handle if it does not exist yet.
        _ = cchHost.CentralForm.Handle;

        step = "bring to front";
        Helper.BringToFront(cchHost.CentralForm.Handle);

        step = "end";
      }
      catch (Exception ex)
      {
        AddLogRowStatic("Failed to show cch contact. Exception at " + step + ": " + ex.ToString());
      }
    }
    internal static void AddLogRowStatic(string msg)
    {
      try
      {
        using (var regKey = Registry.LocalMachine.OpenSubKey(@"software\Galnotec\UC", false))
        {
          // A value that is not an int makes the cast throw, and the outer catch silently skips
          // logging.
          if (regKey != null && (int)regKey.GetValue("EnableVerboseAddinLogging", 0) == 1)
          {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"ucaddin.log");
            try
            {
              // Over 10,000,000 bytes the log is deleted and restarted. A failed delete is ignored
              // and the append still happens.
              if (File.Exists(path) && new FileInfo(path).Length > 10000000)
              {
                File.Delete(path);
              }
            }
            catch (Exception)
            {
            }
            string text = string.Format("{0}:\t{1}\r\n", DateTime.UtcNow, msg);
            File.AppendAllText(path, text);
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
