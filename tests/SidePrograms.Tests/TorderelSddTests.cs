using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Torderel.Sdd.Data.ClientInterfaces;
using Torderel.Sdd.Data.ClientPlugIn;
using Torderel.Sdd.Data.PlugInInterfaces;
using Xunit;
using Request = Torderel.Sdd.Data.TransferObjects.Request;

namespace SidePrograms.Tests
{
    // Torderel.Sdd, the client plug-in for the SDD data server, as a plug-in uses it: a request handler from ClientRequestHandlerFactory
    // sends requests through its transfer service over .NET Remoting IPC to the data server's stand-in
    // (stubs/TorderelSdd/DataServer, copied beside the tests), which it finds by the URL the server leaves in the registry, or
    // starts from the program folder that the registry names.
    public class TorderelSddTests
    {
        private const string Settings = @"Software\CynoTro\Components\K0005003\Versions\1.0\Settings";
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        // No data server for this session: none has left its URL.
        public TorderelSddTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(Settings, false);
        }

        private static Request Patient(string interfaceName, string method, string filter = null, string data = null)
        {
            var request = new Request { Data = data };
            ((IRequest)request).Operation.Interface = interfaceName;
            ((IRequest)request).Operation.Method = method;
            ((IRequest)request).Target.ContractIdentifier = "Sdd.Patients";
            ((IRequest)request).Target.EnvironmentIdentifier = "Practice";
            request.SetParameter("ElementName", "Patient");
            if (filter != null)
                request.SetParameter("FilterExpression", filter);
            return request;
        }

        // Writes a patient and reads it back by its id.
        private static void WritesAndReadsAPatient(IRequestHandler handler, string id)
        {
            var patient = $"<Patient Id=\"{id}\"><Name>Ada Meyer</Name></Patient>";
            handler.Execute(Patient("Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess", "Write", data: patient));
            Assert.Equal(patient, handler.Execute(Patient("Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess", "Read", $"Id=\"{id}\"")).Data);
        }

        [Fact]
        public void RequestsGoThroughTheTransferServiceToTheRunningServer()
        {
            using (var server = Process.Start(new ProcessStartInfo(Path.Combine(Bin, "Torderel.Sdd.DataServer.exe")) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.StartsWith("ipc://", server.StandardOutput.ReadLine());
                    var handler = new ClientRequestHandlerFactory().CreateClientRequestHandler();
                    WritesAndReadsAPatient(handler, "4711");

                    // The server's error message comes back as the plug-in's exception.
                    var missing = Assert.Throws<ServiceException>(() => handler.Execute(Patient("Torderel.Sdd.Data.ClientInterfaces.IDataObjectAccess", "Read", "Id=\"0815\"")));
                    Assert.Equal("No Patient in Sdd.Patients matches 'Id=\"0815\"'.", missing.Message);
                }
                finally
                {
                    server.Kill();
                }
            }
        }

        // No server runs: the transfer service starts the one in the program folder that the registry names.
        [Fact]
        public void AServerThatIsNotThereIsStarted()
        {
            using (var dirs = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\CynoTro\Components\K0005003\Versions\1.0\ProtectedDirectories"))
            {
                dirs.SetValue("FixedProgDir", Bin);
                dirs.SetValue("ProgDir", "");
            }

            WritesAndReadsAPatient(new ClientRequestHandlerFactory().CreateClientRequestHandler(), "4712");
        }
    }
}
