using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the digital ports' whole configuration, with the unit list their range page offers.</summary>
    public class ReceiveExtendedDigitalPortsJobClass : JobClass
    {
        public ReceiveExtendedDigitalPortsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.UnitList, this.device.SensorConfiguration.UnitList.Read);
            this.Receive(ContentTypeEnum.ExtendedDigitalPorts, this.device.SensorConfiguration.ReadExtendedDigitalPorts);
        }
    }
}
