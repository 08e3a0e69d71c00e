/*
 * Asks for the ReadoutFilter content and hands the answer to device.ReadReadoutFilter.
 * TransmitDisplayFilterJobClass sends the same content type back through WriteReadoutFilter.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the readout (display) filter.</summary>
    public class ReceiveDisplayFilterJobClass : JobClass
    {
        public ReceiveDisplayFilterJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.ReadoutFilter, this.device.ReadReadoutFilter);
        }
    }
}
