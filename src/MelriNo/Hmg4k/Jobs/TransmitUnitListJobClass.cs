/*
 * Sends SensorConfiguration.UnitList as the UnitList content. The extended analog and digital port
 * writes send the same list before their port data.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the unit list.</summary>
    public class TransmitUnitListJobClass : JobClass
    {
        public TransmitUnitListJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.UnitList, this.device.SensorConfiguration.UnitList.Write);
        }
    }
}
