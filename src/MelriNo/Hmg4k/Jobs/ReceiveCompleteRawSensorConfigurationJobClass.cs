/*
 * Reads the whole sensor configuration as one block through device.ReadRawCompleteConfiguration,
 * while ReceiveCompleteSensorConfigurationJobClass parses the same content type into
 * SensorConfiguration instead.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the whole sensor configuration unparsed, for SaveCompleteConfiguration.</summary>
    public class ReceiveCompleteRawSensorConfigurationJobClass : JobClass
    {
        public ReceiveCompleteRawSensorConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.CompleteRawSensorConfiguration, this.device.ReadRawCompleteConfiguration);
        }
    }
}
