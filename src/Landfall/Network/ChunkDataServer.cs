namespace Landfall.Network
{
    /// <summary>
    /// The coordinates of a server chunk.
    /// </summary>
    public class ChunkDataServer
    {
        public int X { get; private set; }
        public int Y { get; private set; }

        public ChunkDataServer(int x, int y)
        {
            X = x;
            Y = y;
        }
    }
}
