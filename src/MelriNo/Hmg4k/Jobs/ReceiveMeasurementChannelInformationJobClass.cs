using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the information (id, name, unit, decimals, measuring range) of the device's active channels.</summary>
    public class ReceiveMeasurementChannelInformationJobClass : JobClass
    {
        public ReceiveMeasurementChannelInformationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.MeasurementChannelInformation, this.device.MeasurementValues.ReadChannelInformation);
        }
    }
}
