/*
 * Reads the Identification content through device.ReadIdentification. Program.Connect runs this
 * job right after opening the port and treats a set ErrorMessage as no device answering.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the device's identity: DeviceId, ComVersion and PlatformId.</summary>
    public class ReceiveIdentificationJobClass : JobClass
    {
        public ReceiveIdentificationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.Identification, this.device.ReadIdentification);
        }
    }
}
