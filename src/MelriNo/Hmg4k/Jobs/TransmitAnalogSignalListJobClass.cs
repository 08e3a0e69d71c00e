/*
 * Sends SensorConfiguration.AnalogSignalList to the device as the AnalogSignalList content,
 * serialized by AnalogSignalList.Write. Nothing is read back in this job.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the analog signal list.</summary>
    public class TransmitAnalogSignalListJobClass : JobClass
    {
        public TransmitAnalogSignalListJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.AnalogSignalList, this.device.SensorConfiguration.AnalogSignalList.Write);
        }
    }
}
