/*
 * Serializes SensorConfiguration.AutoUnits through its Write method into the AutoUnits content and
 * sends it. ReceiveAutoUnitsJobClass reads the same content back.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the auto units.</summary>
    public class TransmitAutoUnitsJobClass : JobClass
    {
        public TransmitAutoUnitsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.AutoUnits, this.device.SensorConfiguration.AutoUnits.Write);
        }
    }
}
