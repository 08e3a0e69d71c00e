using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Sends the CAN port and the whole configuration of the CAN and HCSI channels.</summary>
    public class TransmitExtendedCanConfigurationJobClass : JobClass
    {
        public TransmitExtendedCanConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.ExtendedCanConfiguration, this.device.SensorConfiguration.WriteExtendedCanConfiguration);
        }
    }
}
