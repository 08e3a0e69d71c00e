/*
 * Writes the sensor configuration's virtual channels via WriteVirtualChannels into the
 * VirtualChannels content and sends it. ReceiveVirtualChannelsJobClass reads that content back.
 */
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Sends the virtual channels.</summary>
    public class TransmitVirtualChannelsJobClass : JobClass
    {
        public TransmitVirtualChannelsJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.VirtualChannels, this.device.SensorConfiguration.WriteVirtualChannels);
        }
    }
}
