namespace Landfall.Network
{
    /// <summary>
    /// An entity that the server keeps in one of its chunks.
    /// </summary>
    public interface IServerEntity
    {
        ChunkDataServer GetChunkPosition();
    }
}
