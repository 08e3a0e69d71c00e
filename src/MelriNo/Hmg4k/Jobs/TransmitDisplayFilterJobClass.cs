/*
 * Sends the ReadoutFilter content from device.WriteReadoutFilter on its own. The measurement poll
 * can send the same filter right before it reads the values.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the readout (display) filter.</summary>
    public class TransmitDisplayFilterJobClass : JobClass
    {
        public TransmitDisplayFilterJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.ReadoutFilter, this.device.WriteReadoutFilter);
        }
    }
}
