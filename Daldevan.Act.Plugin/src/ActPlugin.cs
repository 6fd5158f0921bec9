/*
 * Hosts the inter-process endpoint inside Act!. When Act! loads the plugin, OnLoad stores the
 * application in ActShared and publishes a singleton Remote object over an IPC named pipe that is
 * keyed to the Windows session, so callers in the same session can ask Act! to display records.
 * OnUnLoad reverses this by clearing the shared application and unregistering the channel. Any
 * failure during load, such as a null application or an unparsable version string, is shown to the
 * user in a message box and is not passed back to Act!.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;
using System.Windows.Forms;
using Act.UI;

namespace Daldevan.Act.Plugin
{
	/// <summary>
	/// Plugin to run in Act! process.
    /// </summary>
    /// <remarks> Act! loads the plugin (when configured as an Addin) and will instantiate the plugin class. Plugins are normally loaded at start-up but can also have page manifests which cause them to be lazy-loaded. They are always loaded inside the Act! process. When Act! instantiates the plugin class it calls the OnLoad method providing an instance of the Act! Application in the argument, this is a convienne method for providing a reference to allow the plugin to manipulate the Act! Application object and interact with the user. When Act! is terminates it should call the OnUnLoad method on the plugin object as part of the clean-up process but there is a bug in certain versions of Act! that means this does not always happen, so it cannot be relied upon to call cleanup methods.</remarks>
	public class ActPlugin : IPlugin
	{
		// this member will be initialised when the Plugin is loaded by Act!.
		// it will be an instance of IpcServerChannel which will register a named pipe using our specific session name and allow communication between our server process here and our caller.
		private IpcServerChannel ch; 

		/// <summary>
		/// Performs clean-up prior to plugin being unloaded or as the host Act! process ends.
        /// </summary>
        /// <remarks> Act! should call the OnUnLoad method when the host process is terminated but there is a bug in some Act! versions that mean it is not called. For this reason this method cannot be relied upon to call clean-up methods, but it is implemented here to be as good a citizen as it can and to provide support for instances where it is possible for OnUnLoad to occur as expected.</remarks>
		public void OnUnLoad()
		{
			// Clearing the shared reference makes any later ShowContact call on a still-connected
			// Remote return "Act! is not loaded." rather than touching a closing application.
			ActShared.App = null;

			// Releases the named pipe so the port name for this session can be registered again by
			// a later load.
			ChannelServices.UnregisterChannel(this.ch);
		}

		/// <summary>
		/// Called by Act! to initialise plugin.
        /// </summary>
        /// <remarks> This method is called when the plugin is instantiated. Instantiation will occur either at start of Act! or when a page-manifest in the plugin is called (provided the plugin is not already loaded). The plugin may be loaded during shutdown of Act!.</remarks>
		/// <param name="actApp">A reference to the Act! Application that invoked the Plugin.</param>
		public void OnLoad(ActApplication actApp)
		{
			// Every failure below, including the explicit null check, ends in the catch block's
			// message box, so Act! never sees an exception from OnLoad.
			try
			{
				// OnLoad is called when the plugin instance is created, either at startup or later as a result of a layout being triggered for a .Plugin Page.
				if (actApp == null)
			{
				throw new ArgumentNullException("actApp");
			}

				// only run if v24 or later - we do not want to run against v23 or earlier.
				var version = new Version(actApp.ProductVersion);
				// The Version constructor throws on a malformed ProductVersion, which lands in the
				// catch below. Older versions pass through silently, with no channel and App left
				// null.
				if (version.Major >= 24)
				{
					// Set before the channel is opened, so the first remote call that arrives
					// already finds the application.
					ActShared.App = actApp;

					// The port name ends with the session id, for example "Daldevan.Act.Plugin.1"
					// in session 1. Each Windows session running Act! gets its own pipe, and a
					// client must build the same name to connect. authorizedGroup limits
					// connections to the account that is running Act!.
					var channelProperties = new Hashtable
					{
						{ "portName", "Daldevan.Act.Plugin." + Process.GetCurrentProcess().SessionId },
						{ "authorizedGroup", WindowsIdentity.GetCurrent().Name }
					};
					// Low type filtering restricts the binary formatter to deserializing basic
					// types in incoming calls. Remote's public members only take strings.
					var formatterProvider = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Low };
					this.ch = new IpcServerChannel(channelProperties, formatterProvider);
					// The second argument turns off the channel's own security enforcement. Access
					// is governed by authorizedGroup above.
					ChannelServices.RegisterChannel(this.ch, false);
					// Singleton mode means a single Remote instance at the URI "Plugin.rem" serves
					// every client call. That is why shared state lives in the static ActShared
					// and not in Remote fields.
					RemotingConfiguration.RegisterWellKnownServiceType(typeof(Remote), "Plugin.rem", WellKnownObjectMode.Singleton);
				}
			}
            catch (Exception ex)
            {
                // The session id is included so the user can tell which session's registration
                // failed, for example when the port name is already taken.
                MessageBox.Show(string.Format("There was a problem registering the Act! Plugin in session {0}. Exception: {1}", Process.GetCurrentProcess().SessionId, ex.Message), "Act!", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
		}
	}
}
