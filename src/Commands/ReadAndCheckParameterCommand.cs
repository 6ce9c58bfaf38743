/*
 * Reads one parameter from a device and stores the decoded value on the shared JalmenexParameter.
 * It then rejects that value unless it matches one of the allowed strings. The request is sent on
 * the thread pool, and the check runs in a continuation posted to the caller's synchronization
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TransportLevel;
using Expressions.Properties;

namespace Expressions.Commands
{
    [Serializable]
    public sealed class ReadAndCheckParameterCommand : BaseAsyncCommunicationCommand
    {
        private readonly JalmenexParameter _parameter;
        private readonly List<string> _values;
        private readonly string _errorMessage;

        public ReadAndCheckParameterCommand(JalmenexParameter parameter, IEnumerable<string> values, string errorMessage)
        {
            if (parameter == null)
                throw new ArgumentNullException("parameter");

            _parameter = parameter;
            // Copied once here, so later changes to the source sequence don't affect the check; a
            // null sequence throws from ToList.
            _values = values.ToList();
            _errorMessage = errorMessage;
        }

        public override Task ExecuteAsync(ITransmitter communication, JalmenexProtocol protocol, int addressDevice)
        {
            var hashParameter = _parameter.Hash;
            var hasIndex = _parameter.HasIndex;
            var valueConverter = _parameter.ValueConverter;
            return TryTransmiteAsync(communication, protocol.CodeInData(hashParameter, _parameter.Value, hasIndex, _parameter.Index, addressDevice, valueConverter, ReadWriteMode.Read), 13)
                .ContinueWith(t =>
                {
                    var result = t.Result;
                    if (result.Count == 0)
                        throw new InvalidOperationException(Resources.String1);
                    _parameter.Value = valueConverter.ConvertTo(protocol.DecodeOutData(result, hashParameter, hasIndex)).ToString();
                    var value = _parameter.Value.ToString();
                    // The match ignores case, so value "ON" checked against {"on", "off"} passes;
                    // with an empty list All is true, so every read fails.
                    if (_values.All(item => !string.Equals(value, item, StringComparison.OrdinalIgnoreCase)))
                        throw new InvalidOperationException(_errorMessage);
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
