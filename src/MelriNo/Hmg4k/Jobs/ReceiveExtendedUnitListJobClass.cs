/*
 * Reads the UnitList content into SensorConfiguration.UnitList. The analog and digital port reads
 * fetch the same list before their own port data.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the unit list.</summary>
    public class ReceiveExtendedUnitListJobClass : JobClass
    {
        public ReceiveExtendedUnitListJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.UnitList, this.device.SensorConfiguration.UnitList.Read);
        }
    }
}
