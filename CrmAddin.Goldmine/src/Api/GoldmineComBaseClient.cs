using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Linq;
using IXRIRIX.Common;
using IXRIRIX.Common.Logging;

namespace CrmAddin.Goldmine.Api
{
	/// <summary>
	/// Base class for com clients.
	/// </summary>
	public abstract class GoldmineComBaseClient
	{
		/// <summary>
		/// Kept so that Initialize can log in again after the COM object has been recreated.
		/// </summary>
		protected string User { get; }

		protected string Password { get; }

		/// <summary>
		/// Used in data log file names
		/// </summary>
		protected string Tag { get; }

		/// <summary>
		/// Initialize a new instance of com base client that wraps C# calls to GoldMine's com interface methods. The objects are
		/// lazy-initialized before the first call to a method.
		/// </summary>
		/// <exception cref="GoldmineException">GM's com server isn't installed / registered.</exception>
		protected GoldmineComBaseClient(string tag, string user, string password)
		{
			User     = user;
			Password = password;
			Tag      = tag;
			// Runs while the base constructor is still executing, so a derived class's CreateCom
			// cannot use fields that its own constructor sets.
			Initialize();
		}

		protected void Initialize()
		{
			try
			{
				CreateCom();
				LoginAndWait();
			}
			catch (COMException ex) when (ex.ErrorCode == unchecked((int) 0x80040154))
			{
				// 0x80040154 is "class not registered", meaning the CLSID is not registered on
				// this machine.
				throw new GoldmineException("GoldMine COM server is not installed / registered", ex);
			}
		}

		/// <summary>
		/// Implemented by derived classes to call the appropriate com interface method to create the com component
		/// </summary>
		protected abstract void CreateCom();

		/// <summary>
		/// Implemented by derived classes to pass the command XML to the com component and return its reply XML
		/// </summary>
		protected abstract string ExecuteCommand(string command);

		/// <summary>
		/// Login to GoldMine and wait for it to be ready
		/// </summary>
		protected void LoginAndWait()
		{
			// Retries every 200 ms for 5 seconds. Only -31703 counts as ready; a positive code
			// means a fresh login that still has to be polled again.
			var endTime = DateTime.UtcNow.AddSeconds(5);
			while (DateTime.UtcNow < endTime)
			{
				try
				{
					var response = ExecuteCommand("Login", new DataParameters
					{
						{"User", User},
						{"Pass", Password}
					}, false);
					// A missing status element throws a NullReferenceException here, and that
					// exception is not caught by the loop.
					if (!int.TryParse(response.Element("status").Attribute("code")?.Value ?? "", out var code))
						throw new GoldmineException("GM did not returned the expected response" );
					
					if (code == -31703)
					{
						Logger.Trace($"GM indicated that it is logged in and ready");
						return;
					}

					if (code > 0)
						Logger.Warning($"GM indicated that it just logged in. Waiting for GM to be ready...");
				}
				catch (UnauthorizedAccessException)
				{
					Logger.Warning($"GM indicated that it is not ready. Waiting for GM to be ready...");
				}

				Thread.Sleep(200);
			}

			throw new TimeoutException("Timed-out waiting for GM");
		}

		private static XElement BuildCommand(string method, DataParameters parameters)
		{
			return new XElement("GMAPI", new XAttribute("call", method), parameters);
		}

		private static string MaskPassword(string commandXml)
		{
			var command = XElement.Parse(commandXml);
			// Hides the password in verbose logs only; the command actually sent keeps the real
			// value.
			foreach (var pass in command.Elements("data").Where(d => (string) d.Attribute("name") == "Pass"))
				pass.Value = "***";
			return command.ToString();
		}

		/// <summary>
		/// Execute a GM command
		/// </summary>
		/// <param name="method">command to execute</param>
		/// <param name="data">GM command parameters in base format</param>
		/// <param name="retry">On fatal com errors that indicate a stale com proxy/stub, retry the operation after re-initializing the com component</param>
		/// <returns>An XDocument with the the reply XML</returns>
		internal XElement ExecuteCommand(string method, DataParameters data, bool retry)
		{
			try
			{
				var commandXml = BuildCommand(method, data).ToString();
				if (UcEnvironment.Verbose)
					DataLogger.Log(Tag, DataDirection.Sent, MaskPassword(commandXml));

				string response = ExecuteCommand(commandXml);
				if (UcEnvironment.Verbose)
					DataLogger.Log(Tag, DataDirection.Received, response);

				return XElement.Parse(response);
			}
			catch (COMException ex) when (retry)
			{
				// 80010108 - the object has disconnected from its clients
				// 800706BA - the RPC server is unavailable
				// 800706BE - the remote procedure call failed
				if (ex.ErrorCode == unchecked((int) 0x80010108) ||
				    ex.ErrorCode == unchecked((int) 0x800706BA) ||
				    ex.ErrorCode == unchecked((int) 0x800706BE))
				{
					Logger.Exception(ex);

					// It may well be that the client we have in hand is no longer valid because
					// the GlobalDataClass referenced in GoldmineClient was restarted in the gm app
					Initialize();
					return ExecuteCommand(method, data, false);
				}

				throw;
			}
		}
	}
}
