using System.Collections.Generic;

namespace TransportLevel
{
    /// <summary>
    /// The line to the device: sends a frame and returns the reply up to and with endByte, or an
    /// empty list when nothing came.
    /// </summary>
    public interface ITransmitter
    {
        IList<byte> Transmite(byte[] data, byte endByte);
    }
}
