using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the digital ports' whole configuration, after the unit list that may hold a new range unit.</summary>
    public class TransmitExtendedDigitalPortsJobClass : JobClass
    {
        public TransmitExtendedDigitalPortsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.UnitList, this.device.SensorConfiguration.UnitList.Write);
            this.Transmit(ContentTypeEnum.ExtendedDigitalPorts, this.device.SensorConfiguration.WriteExtendedDigitalPorts);
        }
    }
}
