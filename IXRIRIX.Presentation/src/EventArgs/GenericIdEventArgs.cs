/*
 * Asynchronous arguments carrying one string id. ToString returns the id itself, which may be
 * null.
 */
namespace IXRIRIX.Presentation.EventArgs
{
    public class GenericIdEventArgs : AsyncEventArgs
    {
        public GenericIdEventArgs(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public override string ToString()
        {
            return Id;
        }
    }
}
