using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Reads the device's recording configuration into device.RecordingConfiguration in place; the PC-only file
    /// settings are not part of the device data and stay as they are.
    /// </summary>
    public class ReceiveExtendedRecordingConfigurationJobClass : JobClass
    {
        public ReceiveExtendedRecordingConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.RecordingConfiguration, this.device.RecordingConfiguration.Read);
        }
    }
}
