/*
 * Reads the VirtualChannels content into the sensor configuration via ReadVirtualChannels. It is
 * the counterpart of TransmitVirtualChannelsJobClass, which sends the same content type.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Reads the virtual channels.</summary>
    public class ReceiveVirtualChannelsJobClass : JobClass
    {
        public ReceiveVirtualChannelsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Receive(ContentTypeEnum.VirtualChannels, this.device.SensorConfiguration.ReadVirtualChannels);
        }
    }
}
