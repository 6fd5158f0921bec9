using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Addin.Bluetooth.Engine.Windows.Device.HFP.Commands;
using Addin.Bluetooth.Engine.Windows.Device.HFP.EventArgs;
using BluetoothPhone;

namespace Addin.Bluetooth.Engine.Windows.Device.HFP
{
    // The hands-free side of the HFP link to a phone (the audio gateway): AT commands over its RFCOMM channel.
    public class HfpConnection : IDisposable
    {
        private readonly Phone _phone;

        private HfpConnection(Phone phone)
        {
            _phone = phone;
        }

        public event EventHandler<DataEventArgs> Sent;

        public event EventHandler<DataEventArgs> Received;

        public static HfpConnection CreateByDeviceName(string deviceName) => new HfpConnection(Radio.Find(deviceName));

        // Service level connection: supported features, then indicator events on.
        public async Task EstablishAsync()
        {
            await SendAsync("AT+BRSF=0");
            await SendAsync("AT+CMER=3,0,0,1");
        }

        public Task DialAsync(string number) => SendAsync($"ATD{number};");

        public async Task<ClccCommand> GetCurrentCallsAsync() => new ClccCommand(await SendAsync(ClccCommand.Command));

        public Task AnswerAsync() => SendAsync("ATA");

        public Task HangUpAsync() => SendAsync("AT+CHUP");

        // AT+CHLD=2 puts the active call on hold and takes back the held one.
        public Task HoldAsync() => SendAsync("AT+CHLD=2");

        public Task UnholdAsync() => SendAsync("AT+CHLD=2");

        public Task SendDtmf(string symbol) => SendAsync($"AT+VTS={symbol}");

        private Task<string[]> SendAsync(string command)
        {
            Sent?.Invoke(this, new DataEventArgs(Encoding.ASCII.GetBytes(command + "\r"), Encoding.ASCII));
            var reply = _phone.Command(command);
            Received?.Invoke(this, new DataEventArgs(Encoding.ASCII.GetBytes(string.Join("\r\n", reply)), Encoding.ASCII));
            if (reply.LastOrDefault() != "OK")
                throw new InvalidOperationException($"{command}: {reply.LastOrDefault()}");
            return Task.FromResult(reply);
        }

        public void Dispose()
        {
        }
    }
}
