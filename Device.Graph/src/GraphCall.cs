using Device.Graph.Client;
using IXRIRIX.Common.Device;
using IXRIRIX.Common.Device.Features;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Common.Misc;

namespace Device.Graph
{
    // A Teams call; keeps the bot data of the last update that had some.
    public class GraphCall : Call
    {
        public GraphCall(ITelephonyFeature parent, CallUpdateInfo info) : base(parent, info)
        {
            BotDataDto = info.Data as BotDataDto;
        }

        public BotDataDto BotDataDto { get; private set; }

        public override UpdateResult Update(CallUpdateInfo info)
        {
            BotDataDto = info.Data as BotDataDto ?? BotDataDto;
            return base.Update(info);
        }
    }
}
