using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the whole sensor configuration into the model, with the sensor information, so that the active channel list is current.</summary>
    public class ReceiveCompleteSensorConfigurationJobClass : JobClass
    {
        public ReceiveCompleteSensorConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.CompleteRawSensorConfiguration, this.device.SensorConfiguration.ReadComplete);
            this.Receive(ContentTypeEnum.AnalogPortsSmartSensorInfos, this.device.SensorConfiguration.ReadSmartSensorInfos);
            this.Receive(ContentTypeEnum.HcsiSensorInformations, this.device.SensorConfiguration.ReadHcsiSensorInformations);
        }
    }
}
