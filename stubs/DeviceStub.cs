// A stand-in for the device at the other end of the line, and for the line to it: it keeps the
// parameters' values and answers each frame as the device would, or stays silent.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TransportLevel;

public class DeviceStub : ITransmitter
{
    private readonly int _address;

    public DeviceStub(int address)
    {
        _address = address;
    }

    /// <summary>Values keyed by the frame's "hash" or "hash:index" text.</summary>
    public Dictionary<string, int> Values { get; } = new Dictionary<string, int>();

    public IList<byte> Transmite(byte[] data, byte endByte)
    {
        var fields = Encoding.ASCII.GetString(data).TrimEnd('\r').Split(':');
        var key = string.Join(":", fields.Skip(2).Take(fields.Length - 3));
        if (fields[0] != _address.ToString(CultureInfo.InvariantCulture))
            return new byte[0];
        if (fields[1] == "W")
            Values[key] = int.Parse(fields.Last(), CultureInfo.InvariantCulture);
        else if (!Values.ContainsKey(key))
            return new byte[0];
        return Encoding.ASCII.GetBytes(key + ":" + Values[key].ToString(CultureInfo.InvariantCulture)).Concat(new[] { endByte }).ToList();
    }
}
