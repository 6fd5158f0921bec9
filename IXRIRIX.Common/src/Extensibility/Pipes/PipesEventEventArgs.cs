namespace IXRIRIX.Common.Extensibility.Pipes
{
    // Bytes a pipes handler wants written to the connected client.
    public class PipesEventEventArgs : System.EventArgs
    {
        public PipesEventEventArgs(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; }
    }
}
