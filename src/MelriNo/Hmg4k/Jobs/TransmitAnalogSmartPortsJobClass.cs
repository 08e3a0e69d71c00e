using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the analog ports' active flags and smart-sensor channel choices.</summary>
    public class TransmitAnalogSmartPortsJobClass : JobClass
    {
        public TransmitAnalogSmartPortsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.AnalogSmartPorts, this.device.SensorConfiguration.WriteAnalogSmartPorts);
        }
    }
}
