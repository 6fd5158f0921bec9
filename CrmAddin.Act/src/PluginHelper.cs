using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using Daldevan.Act.Plugin;
using Microsoft.Win32;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;
using IXRIRIX.Common.Platform;
using IXRIRIX.Common.Extensions;

namespace CrmAddin.Act
{
  /// <summary>
  /// Installs, upgrades and repairs the companion plugin in the Act! Plugins folder and reaches it
  /// over IPC. The enum's summaries are the only per-value docs.
  /// </summary>
  internal static class PluginHelper
  {
    internal enum PluginStates
    {
      /// <summary>
      ///   The state could not be determined.
      /// </summary>
      Unknown,
      /// <summary>
      ///   Act was not found to be installed on the system so we cannot install our plugins.
      /// </summary>
      Unavailable,
      /// <summary>
      ///   The plugins are missing (first time install or plugin was not copied into the Act Plugins folder).
      /// </summary>
      Missing,
      /// <summary>
      ///   There are differences between the version of the plugins installed and the ones that are available.
      /// </summary>
      Outdated,
      /// <summary>
      ///   New plugins are available but the Act! client has to be restarted to load them.
      /// </summary>
      RestartRequired,
      /// <summary>
      ///   The plugins are installed, tested to be working and require no actions.
      /// </summary>
      Working,
      /// <summary>
      ///   The plugin previously was confirmed to be working but something has caused it to break.
      /// </summary>
      Broken
    }
    private const string PluginFilename = "Daldevan.Act.Plugin.dll";

    /// <summary>
    /// Ids of the Act! processes that were running at the last successful copy. While any of
    /// them is still alive, that process has not loaded the new file yet.
    /// </summary>
    private static nint[] _lastActProcessHandles;

    private static Remote _remote;

    /// <summary>
    /// Checks run in a fixed order: source file, plugins folder, presence, version, process, then a
    /// live IPC call. So Working is only reported after every file check has passed and the remote
    /// has answered. Any unexpected exception yields Unknown.
    /// </summary>
    internal static PluginStates State
    {
      get
      {
        try
        {
          var sourceFile = PluginPath;
          if (!File.Exists(sourceFile))
          {
            Logger.Error($"Plugin file does not exist at {sourceFile}");
            return PluginStates.Unavailable;
          }
          if (!TryGetActPluginsFolder(out var pluginsFolder, out _))
            return PluginStates.Unavailable;
          var destFile = Path.Combine(pluginsFolder, PluginFilename);
          if (!File.Exists(destFile))
            return PluginStates.Missing;
          var destVersion = FileVersionInfo.GetVersionInfo(destFile).ProductVersion;
          var sourceVersion = FileVersionInfo.GetVersionInfo(sourceFile).ProductVersion;
          // This compares ProductVersion strings for plain inequality, so a downgrade also counts
          // as Outdated.
          if (sourceVersion != destVersion)
            return PluginStates.Outdated;
          // RestartRequired is returned when Act! is not running at all, so nothing can be probed.
          // It is also returned when a process that was alive at copy time still is.
          if (!ActProcessHandles.Any() || _lastActProcessHandles?.Any(h => ActProcessHandles.Contains(h)) == true)
            return PluginStates.RestartRequired;
          // A failing remote call counts as Broken, not Unknown, because the file checks already
          // passed.
          try
          {
            var working = Remote.IsRunning;
            if (working)
              return PluginStates.Working;
            return PluginStates.Broken;
          }
          catch
          {
            return PluginStates.Broken;
          }
        }
        catch (Exception ex)
        {
          Logger.Exception(ex);
          return PluginStates.Unknown;
        }
      }
    }

    /// <summary>
    /// Yields the process id of each Act! process, which stays the same for the life of that
    /// process, so values from separate enumerations can be compared.
    /// </summary>
    private static System.Collections.Generic.IEnumerable<nint> ActProcessHandles =>
      Process.GetProcessesByName("Act!").Select(p => (nint)p.Id);

    private static string PluginPath =>
      Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), PluginFilename);

    /// <summary>
    /// Tries the 64-bit registry view first, then the 32-bit one, and takes the first non-empty
    /// InstallPath. On failure, folder is null and bits is Default.
    /// </summary>
    private static bool TryGetActPluginsFolder(out string folder, out RegistryView bits)
    {
      try
      {
        var views = new[] {RegistryView.Registry64, RegistryView.Registry32};
        foreach (var v in views)
        {
          bits = v;
          using (var hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, bits))
          {
            if (hklm != null)
            {
              using (var actInstall = hklm.OpenSubKey(@"software\ACT\Install"))
              {
                if (actInstall != null)
                {
                  var path = Convert.ToString(actInstall.GetValue("InstallPath", ""));
                  if (!string.IsNullOrEmpty(path))
                  {
                    folder = Path.Combine(path, "Plugins");
                    return true;
                  }
                }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
      }
      bits = RegistryView.Default;
      folder = null;
      return false;
    }

    /// <summary>
    /// The client type is registered once per AppDomain. The session id in the URL makes each
    /// Windows session reach only the plugin in that session. The proxy is cached, so a
    /// registration failure rethrows and leaves _remote null, and the next access tries again.
    /// </summary>
    internal static Remote Remote
    {
      get
      {
        if (_remote == null)
        {
          var url = $"ipc://Daldevan.Act.Plugin.{Process.GetCurrentProcess().SessionId}/Plugin.rem";
          try
          {
            var wellKnownType = RemotingConfiguration.IsWellKnownClientType(typeof(Remote));
            if (!url.Equals(wellKnownType?.ObjectUrl))
            {
              RemotingConfiguration.RegisterWellKnownClientType(
                typeof(Remote),
                url
              );
              Logger.Debug($"Registered plugin client @ {url}.");
            }
            else
            {
              Logger.Debug("Plugin client is already registered.");
            }
          }
          catch (Exception ex)
          {
            Logger.Error($"Failed to register plugin client @ {url}: {ex}.");
            throw;
          }
          _remote = new Remote();
        }
        return _remote;
      }
    }

    /// <summary>
    /// Deleting DependentDlls.xml makes Act! rebuild its dependent-DLL list. File.Delete does not
    /// throw when the file is absent, so that case returns true.
    /// </summary>
    internal static bool TryRepair()
    {
      try
      {
        var datFile = Path.Combine(
          Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
          @"ACT\ACT Data\DependentDlls.xml");
        File.Delete(datFile);
        return true;
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
        return false;
      }
    }

    /// <summary>
    /// When quiet, no dialogs are shown, and an upgrade is refused while Act! runs. Otherwise the
    /// user is asked again and again until every Act! process has exited or they answer No. A fresh
    /// install does not wait for Act! to exit.
    /// </summary>
    internal static async Task<bool> TryInstallAsync(bool quiet)
    {
      try
      {
        if (!TryGetActPluginsFolder(out var pluginsFolder, out _))
          return false;
        var dest = Path.Combine(pluginsFolder, PluginFilename);
        if (File.Exists(dest))
        {
          if (ActProcessHandles.Any() && quiet)
          {
            Logger.Info("Cannot upgrade existing plugin when Act! is running.");
            return false;
          }
          while (ActProcessHandles.Any())
          {
            var dr = await Platform.Current.ShowQuestionDialog(
              "Act! Plugin Upgrade",
              "Please exit Act! before trying to upgrade the plugin. Ready to continue install?",
              DialogStyle.YesNo
            ).ConfigureAwait(false);
            if (dr == DialogResult.No)
              return false;
          }

          try
          {
            // The old file must be deleted first because File.Copy without overwrite throws if the
            // destination exists.
            File.Delete(dest);
          }
          catch (Exception ex)
          {
            Logger.Error($"Failed to delete existing plugin at {dest}. Error: {ex}");
            if (!quiet)
              await Platform.Current.ShowError(
                "Act! Plugin Upgrade",
                "Failed to delete existing plugin file."
              ).ConfigureAwait(false);
            return false;
          }
        }

        try
        {
          File.Copy(PluginPath, dest);
        }
        catch (Exception ex)
        {
          Logger.Error($"Failed to copy new plugin from {PluginPath} to {dest}. Error: {ex}");
          if (!quiet)
            await Platform.Current.ShowError(
              "Act! Plugin Install",
              "Failed to copy plugin to Act! Plugins directory."
            ).ConfigureAwait(false);
          return false;
        }

        // This records the processes that are running now so that State can report RestartRequired
        // until they exit.
        _lastActProcessHandles = ActProcessHandles.ToArray();

        return true;
      }
      catch (Exception ex)
      {
        Logger.Exception(ex);
        return false;
      }
    }

  }
}
