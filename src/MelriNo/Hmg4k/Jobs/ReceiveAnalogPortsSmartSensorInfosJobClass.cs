using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads what the sensor recognition found on each analog port.</summary>
    public class ReceiveAnalogPortsSmartSensorInfosJobClass : JobClass
    {
        public ReceiveAnalogPortsSmartSensorInfosJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.AnalogPortsSmartSensorInfos, this.device.SensorConfiguration.ReadSmartSensorInfos);
        }
    }
}
