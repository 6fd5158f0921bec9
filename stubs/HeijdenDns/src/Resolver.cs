// Stand-in for the Heijden DNS resolver: answers A queries through the system resolver (/etc/hosts included);
// SRV queries get no records, so callers use the address they were given.
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Heijden.DNS;

namespace Heijden.Dns.Portable
{
    public class Resolver
    {
        public Resolver()
        {
        }

        public Resolver(string dnsServer, int port = 53)
        {
        }

        public async Task<Response> Query(string name, QType type, QClass qclass = QClass.IN)
        {
            var response = new Response();
            if (type != QType.A)
            {
                return response;
            }
            try
            {
                var addresses = await System.Net.Dns.GetHostAddressesAsync(name).ConfigureAwait(false);
                response.RecordsA = addresses.Where(a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    .Select(a => new RecordA { Address = a }).ToArray();
            }
            catch (System.Net.Sockets.SocketException e)
            {
                response.Error = e.Message;
            }
            return response;
        }
    }
}
