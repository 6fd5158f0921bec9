/*
 * Names of the command and notify pipes, the read chunk size, and the heartbeat topic, shared by
 * client and server.
 */
namespace IXRIRIX.Common.Pipe;

internal class PipeConstants
{
    public const string CommandPipeName = "sollevo_align_svc_cmd";
    public const string NotifyPipeName = "sollevo_align_svc_notify";
    public const int BufferSize = 4096;
    public const string HeartbeatTopic = "Heartbeat";
}
