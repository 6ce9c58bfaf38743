/*
 * Picks the frame's request letter: R for Read, W otherwise.
 */
namespace TransportLevel
{
    public enum ReadWriteMode
    {
        Read,
        Write
    }
}
