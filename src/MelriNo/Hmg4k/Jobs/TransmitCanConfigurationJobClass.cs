using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Sends the CAN port and which CAN and HCSI channels are active.</summary>
    public class TransmitCanConfigurationJobClass : JobClass
    {
        public TransmitCanConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.CanConfiguration, this.device.SensorConfiguration.WriteCanConfiguration);
        }
    }
}
