/*
 * Sends encoded requests over an ITransmitter with retries and wraps that in a task that derived
 * commands chain continuations onto; an empty reply list is the only failure signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TransportLevel;

namespace Expressions
{
    [Serializable]
    public abstract class BaseCommunicationCommand
    {
        protected bool TryTransmite(ITransmitter communication, IEnumerable<byte> dataSend, out IList<byte> dataReceive, byte endByte)
        {
            byte[] data = dataSend.ToArray();
            var attemptCount = 1;
            // Tries at most three transmissions: attemptCount goes 1, 2, 3 on empty replies, and
            // the third empty reply fails the 3 > 2 check, returning false with dataReceive left
            // empty.
            while ((dataReceive = communication.Transmite(data, endByte)).Count == 0)
            {
                if (attemptCount++ > 2)
                    return false;
            }
            return true;
        }
    }

    [Serializable]
    public abstract class BaseAsyncCommunicationCommand : BaseCommunicationCommand
    {
        public abstract Task ExecuteAsync(ITransmitter communication, JalmenexProtocol protocol, int addressDevice);
        protected Task<IList<byte>> TryTransmiteAsync(ITransmitter communication, IEnumerable<byte> dataSend, byte endByte)
        {
            return Task.Factory.StartNew(() =>
                {
                    IList<byte> dataReceive;
                    if (!TryTransmite(communication, dataSend, out dataReceive, endByte))
                        return new byte[0];
                    return dataReceive;
                },
                CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
        }
    }
}
