using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads what the HCSI sensors on the CAN port report, per HCSI channel.</summary>
    public class ReceiveHcsiSensorInformationsJobClass : JobClass
    {
        public ReceiveHcsiSensorInformationsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.HcsiSensorInformations, this.device.SensorConfiguration.ReadHcsiSensorInformations);
        }
    }
}
