/*
 * Wraps the GoldMine data COM object; the base constructor creates it through CreateCom, then logs
 * in through ExecuteCommand.
 */
using System;
using System.Runtime.InteropServices;
using GoldMine;

namespace CrmAddin.Goldmine.Api
{
	internal class GoldmineDataClient : GoldmineComBaseClient
	{
		private GoldMineData _data;

		internal GoldmineDataClient(string user, string password) : base("GoldmineDataClient", user, password)
		{
		}

		/// <inheritdoc />
		protected override void CreateCom()
		{
			// Also re-run by the base class after disconnected-proxy COM errors, replacing _data.
			_data = (GoldMineData) Activator.CreateInstance(Marshal.GetTypeFromCLSID(Guid.Parse("8980A128-BC8E-4D38-AE5F-920B91A91372")));
		}

		/// <inheritdoc />
		protected override string ExecuteCommand(string command)
		{
			return _data.ExecuteCommand(command);
		}
	}
}
