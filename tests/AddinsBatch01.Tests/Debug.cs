using Domain.Tests;
using Xunit;
namespace AddinsBatch01.Tests
{
    [Collection("App")]
    public class ZDebug
    {
        public ZDebug(App app) { System.Threading.Thread.Sleep(1000); System.IO.File.Copy(System.IO.Path.Combine(app.Home, "app.log"), "/tmp/hA1/app.log", true); }
        [Fact] public void Dump() { }
    }
}
