using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Polls the measured values: sends the readout filter when asked and a min/max reset when the device's
    /// ResetMinMaxValues is set (then clears it), then reads the channel list and the values in one answer.
    /// </summary>
    public class ReceiveExtendedMeasurementValuesJobClass : JobClass
    {
        private readonly bool transmitReadoutFilter;

        /// <summary>A poll that leaves the device's readout filter as it is.</summary>
        public ReceiveExtendedMeasurementValuesJobClass(Hmg4kDeviceClass device) : this(device, false)
        {
        }

        /// <param name="transmitReadoutFilter">Send device.ReadoutFilter before reading.</param>
        public ReceiveExtendedMeasurementValuesJobClass(Hmg4kDeviceClass device, bool transmitReadoutFilter) : base(device)
        {
            this.transmitReadoutFilter = transmitReadoutFilter;
        }

        protected override void Execute()
        {
            if (this.transmitReadoutFilter)
            {
                this.Transmit(ContentTypeEnum.ReadoutFilter, this.device.WriteReadoutFilter);
            }
            if (this.device.ResetMinMaxValues)
            {
                this.Transmit(ContentTypeEnum.ResetMinMaxValues, this.device.WriteResetMinMaxValues);
                this.device.ResetMinMaxValues = false;
            }
            this.Receive(ContentTypeEnum.MeasurementValues, this.device.MeasurementValues.Read);
            this.device.MeasurementValues.HasMinMaxValues = true;
        }
    }
}
