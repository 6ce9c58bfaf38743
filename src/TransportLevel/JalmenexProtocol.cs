/*
 * Builds the request frame for one parameter and reads the raw integer back from a reply, while
 * the caller's ValueConverter scales between that integer and the parameter value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TransportLevel
{
    /// <summary>
    /// ASCII frames of decimal fields separated by ':' and ended by byte 13: the request
    /// address:R|W:hash[:index]:data, the reply hash[:index]:data.
    /// </summary>
    public class JalmenexProtocol
    {
        public IEnumerable<byte> CodeInData(int hash, object value, bool hasIndex, int index, int addressDevice, ValueConverter valueConverter, ReadWriteMode mode)
        {
            var frame = FormattableString.Invariant($"{addressDevice}:{(mode == ReadWriteMode.Read ? "R" : "W")}:{hash}:");
            if (hasIndex)
                frame += FormattableString.Invariant($"{index}:");
            // Read frames carry a data field too, and a null value converts to 0.
            return Encoding.ASCII.GetBytes(frame + valueConverter.ConvertFrom(value).ToString(CultureInfo.InvariantCulture) + "\r");
        }

        public int DecodeOutData(IList<byte> data, int hash, bool hasIndex)
        {
            var fields = Encoding.ASCII.GetString(data.ToArray()).TrimEnd('\r').Split(':');
            // A reply for another hash raises InvalidDataException instead of yielding its data.
            if (int.Parse(fields[0], CultureInfo.InvariantCulture) != hash)
                throw new InvalidDataException(FormattableString.Invariant($"Reply for hash {fields[0]}, expected {hash}."));
            // The data field sits after the index when there is one; a missing field gives null,
            // which int.Parse rejects.
            return int.Parse(fields.ElementAtOrDefault(hasIndex ? 2 : 1), CultureInfo.InvariantCulture);
        }
    }
}
