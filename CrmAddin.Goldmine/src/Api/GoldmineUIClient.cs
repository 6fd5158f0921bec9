/*
 * Wraps the GoldMine UI COM object, through which GoldmineClient drives windows, caller ID pops
 * and history inserts; the base constructor creates it and logs in.
 */
using System;
using System.Runtime.InteropServices;
using GoldMine;

namespace CrmAddin.Goldmine.Api
{
	internal class GoldmineUIClient : GoldmineComBaseClient
	{
		private UI _ui;

		internal GoldmineUIClient(string user, string password) : base("GoldmineUIClient", user, password)
		{
		}

		/// <inheritdoc />
		protected override void CreateCom()
		{
			_ui = (UI) Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("8B37F4D1-634A-4447-BD37-C5B6A3D05AFC")));
		}

		/// <inheritdoc />
		protected override string ExecuteCommand(string command)
		{
			return _ui.ExecuteCommand(command);
		}
	}
}
