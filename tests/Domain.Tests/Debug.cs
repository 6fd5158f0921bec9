using System.Linq;
using Autofac;
using IXRIRIX.Domain.Managers;
using Xunit;
using IXRIRIX.Common.Extensions;
using Xunit.Abstractions;
namespace Domain.Tests
{
    public class DebugTests : IClassFixture<App>
    {
        private readonly App _app; private readonly ITestOutputHelper _o;
        public DebugTests(App app, ITestOutputHelper o) { _app = app; _o = o; }
        [Fact]
        public void Dbg()
        {
            var crm = _app.Scope.Resolve<ICrmAddinManager>();
            System.Threading.Thread.Sleep(3000);
            var m = ("infos: " + string.Join(",", crm.AllAvailableAddins.Select(a => a.Type.AddinTypeId)));
            m += ("loaded: " + string.Join(",", crm.LoadedAddins.Select(a => a.AddinId + " " + a.IsReady + " " + a.Error)));
            m += ("cfg: " + Newtonsoft.Json.JsonConvert.SerializeObject(_app.Session.GetConfigurationBlob().CrmAddins)); m += " init: " + IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault("InitialConfigString"); try { m += " des: " + Newtonsoft.Json.JsonConvert.SerializeObject(Newtonsoft.Json.JsonConvert.DeserializeObject<IXRIRIX.Common.Core.ConfigurationBlob>(IXRIRIX.Common.Branding.Branding.Current.TryGetStringOrDefault("InitialConfigString")).CrmAddins); } catch (System.Exception e) { m += e; } Assert.True(false, m);
        }
    }
}
