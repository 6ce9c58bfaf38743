/*
 * Writes one parameter to a device where a reply may not come: no reply after the retries counts
 * as success and leaves the parameter's value as it was. When a reply does arrive, its decoded
 * value overwrites the shared JalmenexParameter's value in a continuation on the caller's
 * synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TransportLevel;

namespace Expressions
{
    [Serializable]
    public sealed class WriteParameterWithoutAnswerCommand : BaseAsyncCommunicationCommand
    {
        private readonly JalmenexParameter _parameter;
        private readonly string _errorMessage;

        public WriteParameterWithoutAnswerCommand(JalmenexParameter parameter, string errorMessage)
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
                        IList<byte> result;
                        // Only a faulted transmit task is wrapped in InvalidOperationException
                        // with _errorMessage here.
                        try
                        {
                            result = t.Result;
                            if (result.Count == 0)
                                return;
                        }
                        catch (Exception exception)
                        {
                            throw new InvalidOperationException(_errorMessage, exception);
                        }

                        // Sits outside the try block, so decode or conversion errors propagate
                        // unwrapped, unlike in WriteParameterCommand.
                        _parameter.Value = valueConverter.ConvertTo(protocol.DecodeOutData(result, hashParameter, hasIndex));
                    },
                    TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
