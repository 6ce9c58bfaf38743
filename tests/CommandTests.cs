/*
 * Drives each command through Run against a DeviceStub at address 3, or through a FlakyLine that
 * silences its first sends. The tests check the stored raw integer, the parameter's value and its
 * type afterwards, the error message and the send count. Further tests cover frame coding and
 * decoding, the converter's scaling and listing entries from an in-memory resources stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Expressions;
using Expressions.Commands;
using Expressions.Properties;
using TransportLevel;
using Xunit;

namespace Tests
{
    public class CommandTests
    {
        private readonly JalmenexProtocol _protocol = new JalmenexProtocol();
        /// <summary>
        /// xUnit builds a new instance for each test, so the stub's Values start empty in every
        /// one.
        /// </summary>
        private readonly DeviceStub _device = new DeviceStub(3);

        private static JalmenexParameter Speed(object value)
        {
            // Hash 7, index 2 and one decimal, so the stub keys it as "7:2" and holds 12.5 as 125.
            return new JalmenexParameter(7, 2, new ValueConverter(1)) { Value = value };
        }

        private Task Run(BaseAsyncCommunicationCommand command, ITransmitter line, int addressDevice)
        {
            // The commands continue on the caller's SynchronizationContext; an await leaves none behind.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            return command.ExecuteAsync(line, _protocol, addressDevice);
        }

        private sealed class FlakyLine : ITransmitter
        {
            public int Sends;
            public int SilentSends;
            public ITransmitter Device;

            public IList<byte> Transmite(byte[] data, byte endByte)
            {
                // The first SilentSends calls answer with an empty list and later ones reach
                // Device: with 2, calls 1 and 2 are silent and call 3 is forwarded.
                return ++Sends <= SilentSends ? new byte[0] : Device.Transmite(data, endByte);
            }
        }

        [Fact]
        public async Task WriteParameterTakesTheAnswerAsValue()
        {
            var parameter = Speed("12.5");
            await Run(new WriteParameterCommand(parameter, "not written"), _device, 3);
            // The stub holds the raw 125, and the answer scaled back gives a decimal 12.5 in place
            // of the string passed in.
            Assert.Equal(125, _device.Values["7:2"]);
            Assert.Equal(12.5m, parameter.Value);
        }

        [Fact]
        public async Task WriteParameterWithoutAnswerTakesAReplyAsValue()
        {
            var parameter = Speed("12.5");
            await Run(new WriteParameterWithoutAnswerCommand(parameter, "not written"), _device, 3);
            Assert.Equal(12.5m, parameter.Value);
        }

        [Fact]
        public async Task ReadAndCheckStoresTheValueAndRefusesOneNotAllowed()
        {
            _device.Values["7:2"] = 125;
            var parameter = Speed(null);
            await Run(new ReadAndCheckParameterCommand(parameter, new[] { "10", "12.5" }, "refused"), _device, 3);
            // The value is stored as text, "12.5" from the raw 125, and the list allows it.
            Assert.Equal("12.5", parameter.Value);

            _device.Values["7:2"] = 130;
            var error = await Assert.ThrowsAsync<InvalidOperationException>(
                () => Run(new ReadAndCheckParameterCommand(parameter, new[] { "10", "12.5" }, "refused"), _device, 3));
            Assert.Equal("refused", error.Message);
            // 130 scales to 13, outside the list, yet the value is stored before the refusal is
            // raised.
            Assert.Equal("13", parameter.Value);
        }

        [Fact]
        public async Task SendsUpToThreeTimesOnAnEmptyReply()
        {
            var parameter = Speed("12.5");
            var line = new FlakyLine { SilentSends = 2, Device = _device };
            await Run(new WriteParameterCommand(parameter, "not written"), line, 3);
            Assert.Equal(3, line.Sends);
            Assert.Equal(12.5m, parameter.Value);

            line = new FlakyLine { SilentSends = 3, Device = _device };
            await Assert.ThrowsAsync<InvalidOperationException>(
                () => Run(new WriteParameterCommand(parameter, "not written"), line, 3));
            // Three silent replies use up all attempts, so the command fails after the third send.
            Assert.Equal(3, line.Sends);
        }

        [Fact]
        public async Task EachCommandMeetsASilentDeviceInItsOwnWay()
        {
            var parameter = Speed("12.5");
            var error = await Assert.ThrowsAsync<InvalidOperationException>(
                () => Run(new WriteParameterCommand(parameter, "not written"), _device, 9));
            Assert.Equal("not written", error.Message);

            // Against silence this command still completes and leaves the value as the string set
            // earlier.
            await Run(new WriteParameterWithoutAnswerCommand(parameter, "not written"), _device, 9);
            Assert.Equal("12.5", parameter.Value);

            error = await Assert.ThrowsAsync<InvalidOperationException>(
                () => Run(new ReadAndCheckParameterCommand(parameter, new[] { "12.5" }, "refused"), _device, 9));
            // Read-and-check reports silence with Resources.String1 rather than its own message.
            Assert.Equal(Resources.String1, error.Message);
        }

        [Fact]
        public void CodesTheFrameAndDecodesTheReplyOfItsHashOnly()
        {
            var converter = new ValueConverter(1);
            Assert.Equal("3:W:7:2:125\r", Encoding.ASCII.GetString(_protocol.CodeInData(7, 12.5m, true, 2, 3, converter, ReadWriteMode.Write).ToArray()));
            // Without an index the 2 is left out, and a null value codes as 0.
            Assert.Equal("3:R:7:0\r", Encoding.ASCII.GetString(_protocol.CodeInData(7, null, false, 2, 3, converter, ReadWriteMode.Read).ToArray()));
            Assert.Equal(125, _protocol.DecodeOutData(Encoding.ASCII.GetBytes("7:2:125\r"), 7, true));
            Assert.Equal(125, _protocol.DecodeOutData(Encoding.ASCII.GetBytes("7:125\r"), 7, false));
            Assert.Throws<InvalidDataException>(() => _protocol.DecodeOutData(Encoding.ASCII.GetBytes("8:125\r"), 7, false));
        }

        [Fact]
        public void ConverterKeepsTheDecimalsBothWays()
        {
            var converter = new ValueConverter(2);
            Assert.Equal(-12.5m, converter.ConvertTo(-1250));
            // Both the string and the double give 12.5 times 100.
            Assert.Equal(1250, converter.ConvertFrom("12.5"));
            Assert.Equal(1250, converter.ConvertFrom(12.5));
        }

        [Fact]
        public void ListsTheEntriesOfAResourcesFile()
        {
            Assert.Equal(new Dictionary<object, object> { { Constants.DeviceName, "Stub" }, { Constants.FirmwareVersionName, "1.0" } },
                Entries(Constants.DeviceName, "Stub", Constants.FirmwareVersionName, "1.0").ToDictionary(e => e.Key, e => e.Value));
            // With no names the stream holds no entries and the list is empty.
            Assert.Empty(Entries());
        }

        private static List<System.Collections.DictionaryEntry> Entries(params string[] namesAndValues)
        {
            var stream = new MemoryStream();
            var writer = new ResourceWriter(stream);
            for (var i = 0; i < namesAndValues.Length; i += 2)
                writer.AddResource(namesAndValues[i], namesAndValues[i + 1]);
            // Generate is called in place of disposing the writer, which would close the stream
            // the reader needs, and the stream is then rewound to its start.
            writer.Generate();
            stream.Position = 0;
            return new ResourceReader(stream).GetDictionaryEntries().ToList();
        }
    }
}
