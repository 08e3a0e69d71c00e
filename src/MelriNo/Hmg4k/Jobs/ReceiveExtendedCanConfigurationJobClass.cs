using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the CAN port and the whole configuration of the CAN and HCSI channels.</summary>
    public class ReceiveExtendedCanConfigurationJobClass : JobClass
    {
        public ReceiveExtendedCanConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.ExtendedCanConfiguration, this.device.SensorConfiguration.ReadExtendedCanConfiguration);
        }
    }
}
