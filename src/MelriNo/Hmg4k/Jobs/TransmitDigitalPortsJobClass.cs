/*
 * Sends the DigitalPorts content written by SensorConfiguration.WriteDigitalPorts. Unlike
 * TransmitExtendedDigitalPortsJobClass, it sends no unit list before it.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the digital ports' active flags.</summary>
    public class TransmitDigitalPortsJobClass : JobClass
    {
        public TransmitDigitalPortsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.DigitalPorts, this.device.SensorConfiguration.WriteDigitalPorts);
        }
    }
}
