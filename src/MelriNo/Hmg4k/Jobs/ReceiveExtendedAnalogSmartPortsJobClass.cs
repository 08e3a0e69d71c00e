using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the analog ports' whole configuration, with the signal and unit lists their page offers and the sensor information.</summary>
    public class ReceiveExtendedAnalogSmartPortsJobClass : JobClass
    {
        public ReceiveExtendedAnalogSmartPortsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.AnalogSignalList, this.device.SensorConfiguration.AnalogSignalList.Read);
            this.Receive(ContentTypeEnum.UnitList, this.device.SensorConfiguration.UnitList.Read);
            this.Receive(ContentTypeEnum.ExtendedAnalogSmartPorts, this.device.SensorConfiguration.ReadExtendedAnalogSmartPorts);
            this.Receive(ContentTypeEnum.AnalogPortsSmartSensorInfos, this.device.SensorConfiguration.ReadSmartSensorInfos);
        }
    }
}
