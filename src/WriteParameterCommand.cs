/*
 * Writes one parameter to a device and stores the value decoded from the device's reply back on
 * the shared JalmenexParameter. The encoded write request goes out on the thread pool with
 * retries. A continuation on the caller's synchronization context then decodes the reply.
 */
using System;
using System.Threading.Tasks;
using TransportLevel;
using Expressions.Properties;

namespace Expressions
{
    [Serializable]
    public sealed class WriteParameterCommand : BaseAsyncCommunicationCommand
    {
        private readonly JalmenexParameter _parameter;
        private readonly string _errorMessage;

        public WriteParameterCommand(JalmenexParameter parameter, string errorMessage)
        {
            if (parameter == null)
                throw new ArgumentNullException("parameter");

            _parameter = parameter;
            _errorMessage = errorMessage;
        }

        public override Task ExecuteAsync(ITransmitter communication, JalmenexProtocol protocol, int addressDevice)
        {
            var hashParameter = _parameter.Hash;
            var hasIndex = _parameter.HasIndex;
            var valueConverter = _parameter.ValueConverter;
            return TryTransmiteAsync(communication, protocol.CodeInData(hashParameter, _parameter.Value, hasIndex, _parameter.Index, addressDevice, valueConverter, ReadWriteMode.Write), 13)
                .ContinueWith(t =>
                    {
                        // Any failure here, whether an empty reply, a faulted transmit task or a
                        // decode or conversion error, surfaces as InvalidOperationException with
                        // _errorMessage; the empty-reply exception becomes the inner one.
                        try
                        {
                            var result = t.Result;
                            if (result.Count == 0)
                                throw new InvalidOperationException(_errorMessage);
                            // Stores the converted object itself, not its string form.
                            _parameter.Value = valueConverter.ConvertTo(protocol.DecodeOutData(result, hashParameter, hasIndex));
                        }
                        catch (Exception exception)
                        {
                            throw new InvalidOperationException(_errorMessage, exception);
                        }
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
