/*
 * Holds fixed string names used as keys for resources and entries, plus the file name of the
 * external resources; being const, their values are compiled into any code that uses them.
 */
namespace Expressions
{
    public class Constants
    {
        public const string FramesStreamResourceName = "FramesStream";
        public const string ParametersResourceName = "Parameters";
        public const string LoaderDeviceVersionName = "LoaderDeviceVersion";
        public const string LoaderVersionName = "LoaderVersion";
        public const string FirmwareVersionName = "FirmwareVersion";
        public const string DeviceName = "DeviceName";
        public const string DevTagValue = "DevTagValue";
        public const string AlgorithmDescriptionResourceName = "AlgorithmDescription";
        public const string ExternalResourcesFileName = "external.resources";
    }
}
