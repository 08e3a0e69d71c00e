/*
 * Fetches the AnalogSignalList content into SensorConfiguration.AnalogSignalList.
 * ReceiveExtendedAnalogSmartPortsJobClass reads the same list as its first step, before the port
 * data.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the analog signal list.</summary>
    public class ReceiveExtendedAnalogSignalListJobClass : JobClass
    {
        public ReceiveExtendedAnalogSignalListJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.AnalogSignalList, this.device.SensorConfiguration.AnalogSignalList.Read);
        }
    }
}
