// Stand-in for CSSInterface's ICSSContext: the connection to the running CCH client.
namespace MYOB.CSSInterface
{
    public interface ICSSContext
    {
        // The running client, or null when CCH is not running.
        ICSSHost Host { get; }
    }
}
