/*
 * Asks the device for the AutoUnits content and lets SensorConfiguration.AutoUnits.Read parse the
 * answer into the model in place.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the auto units.</summary>
    public class ReceiveAutoUnitsJobClass : JobClass
    {
        public ReceiveAutoUnitsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.AutoUnits, this.device.SensorConfiguration.AutoUnits.Read);
        }
    }
}
