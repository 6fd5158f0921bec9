/*
 * Registers a fresh IPC client remoting channel for the lifetime of a scope object and unregisters
 * it again on disposal. The constructor ensures the business context, then builds a uniquely named
 * channel with binary formatting and registers it. Dispose removes the business context and
 * unregisters the channel. Failures in registering or unregistering are traced as warnings rather
 * than thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using Torderel.Sdd.Data.ClientInterfaces;

namespace Torderel.Sdd.Data.ClientPlugIn
{
	/// <summary>
	/// Diese Klasse registriert beim Erzeugen einen neuen IpcClientChannel und meldet ihn beim Dispose wieder ab.
	/// </summary>
	sealed internal class IpcClientChannelScope : IDisposable
	{
		/// <summary>
		/// Holds the registered channel, or null once the scope has been disposed.
		/// </summary>
		private IpcClientChannel channel;

		internal IpcClientChannelScope()
		{
			this.channel = CreateAndRegisterClientChannel();
		}

		private static IpcClientChannel CreateAndRegisterClientChannel()
		{
			// BusinessContext sicherstellen
			ContextInformation.EnsureBusinessContext();

			var sw = Stopwatch.StartNew();
			// The Guid suffix gives every scope its own channel name, so several scopes in one
			// process can register side by side. A priority of int.MaxValue ranks this channel
			// ahead of other registered channels.
			var properties = new Dictionary<string, string>
			{
				// IpcClientChannel muss einen eindeutigen Namen im Prozess bekommen, wenn er erzeugt wird
				{ "name", "Torderel.Sdd.Data.IpcClientChannel." + Guid.NewGuid().ToString() },
				{ "priority", int.MaxValue.ToString(CultureInfo.InvariantCulture) },
			};

			var newClientChannel = new IpcClientChannel(properties, new BinaryClientFormatterSinkProvider());

			try
			{
				// A RemotingException here is only traced. The channel is still returned and kept
				// by the scope, so Dispose later tries to unregister it anyway.
				ChannelServices.RegisterChannel(newClientChannel, ensureSecurity: false);
				sw.Stop();
			}
			catch (RemotingException ex)
			{
				Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "TransferService.IpcClientChannelRegion.CreateAndRegisterClientChannel: Exception {0}", ex);
			}

			return newClientChannel;
		}

		private static void UnregisterClientChannel(IpcClientChannel clientChannel)
		{
			Guard.ArgumentNotNull(clientChannel, "clientChannel");

			Stopwatch sw = null;

			// The business context is removed before unregistering, so it is gone even when
			// unregistration fails.
			Torderel.Sdd.Data.ClientInterfaces.ContextInformation.RemoveBusinessContext();

			try 
			{ 
				sw = Stopwatch.StartNew();
				ChannelServices.UnregisterChannel(clientChannel);
				sw.Stop();
			}
			catch (ArgumentException ex)
			{
				Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "TransferService.IpcClientChannelRegion.UnregisterClientChannel: clientChannel '{0}' tried to deregister. Exception: {1}", clientChannel.ChannelName, ex.ToString());
			}
			catch(RemotingException ex)
			{
				Tracer.Warning("Torderel.Sdd.Data.ClientPlugIn", "TransferService.IpcClientChannelRegion.UnregisterClientChannel: clientChannel '{0}' tried to deregister. Exception: {1}", clientChannel.ChannelName, ex.ToString());
			}
		}

		#region Implementation of IDisposable
		/// <summary>
		/// Wird von Klienten verwendet, um Ressourcen explizit freizugeben.
		/// </summary>
		public void Dispose()
		{
			this.Dispose(true);

			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{
				var channel = this.channel;
				if (channel != null)
				{
					// Clearing the field before unregistering makes any later Dispose call a
					// no-op.
					this.channel = null;
					UnregisterClientChannel(channel);
				}
			}
		}
		#endregion
	}
}
