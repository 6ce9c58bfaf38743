/*
 * Runs the parameter commands against a DeviceStub that answers only address 1 and prints each
 * outcome, then writes two entries to a resources file beside the program and lists them back. The
 * write to address 1 stores 125 in the stub, so later reads there find the speed, while frames to
 * address 2 get an empty reply.
 */
using System;
using System.IO;
using System.Resources;
using System.Threading;
using Expressions;
using Expressions.Commands;
using TransportLevel;

// The commands continue on the caller's SynchronizationContext.
SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
var protocol = new JalmenexProtocol();
var device = new DeviceStub(1);
// Hash 7, index 2, one decimal: 12.5 goes out as 125, so the frame is 1:W:7:2:125 followed by byte
// 13.
var speed = new JalmenexParameter(7, 2, new ValueConverter(1)) { Value = 12.5m };

new WriteParameterCommand(speed, "Speed was not written").ExecuteAsync(device, protocol, 1).GetAwaiter().GetResult();
Console.WriteLine($"Write: wrote 12.5, the device answered {speed.Value}");
try
{
    // The stub compares the address field with its own 1 and returns an empty list, and this write
    // then ends in the exception caught below.
    new WriteParameterCommand(speed, "Speed was not written").ExecuteAsync(device, protocol, 2).GetAwaiter().GetResult();
}
catch (InvalidOperationException exception)
{
    Console.WriteLine($"Write, no device at address 2: {exception.Message}");
}

var limit = new JalmenexParameter(8, new ValueConverter(0)) { Value = 40 };
new WriteParameterWithoutAnswerCommand(limit, "Limit was not written").ExecuteAsync(device, protocol, 2).GetAwaiter().GetResult();
Console.WriteLine($"Write without answer, no device at address 2: completed, value kept {limit.Value}");

// Each pair is an address and the only allowed text. The stub's 125 reads as 12.5, so only the
// first pair passes: "10" is refused, and address 2 stays silent.
foreach (var (address, allowed) in new[] { (1, "12.5"), (1, "10"), (2, "12.5") })
{
    try
    {
        new ReadAndCheckParameterCommand(speed, new[] { allowed }, "Speed is not allowed").ExecuteAsync(device, protocol, address).GetAwaiter().GetResult();
        Console.WriteLine($"Read and check, allowed {allowed}: read {speed.Value}");
    }
    catch (InvalidOperationException exception)
    {
        Console.WriteLine($"Read and check, allowed {allowed} at address {address}: {exception.Message} (value {speed.Value})");
    }
}

var file = Path.Combine(AppContext.BaseDirectory, Constants.ExternalResourcesFileName);
// Disposing the writer writes the file out, so the reader opens it only after this block.
using (var writer = new ResourceWriter(file))
{
    writer.AddResource(Constants.DeviceName, "Stub device");
    writer.AddResource(Constants.FirmwareVersionName, "1.0");
}
using (var reader = new ResourceReader(file))
    foreach (var entry in reader.GetDictionaryEntries())
        Console.WriteLine($"Resources file: {entry.Key} = {entry.Value}");
