using System.Collections.Generic;

using MelriNo.Io;
using MelriNo.Hsi.Device;

namespace MelriNo.Hmg4k.Device
{
    /// <summary>The measured values part of the device: channel information, values and the readout filter.</summary>
    public partial class Hmg4kDeviceClass
    {
        /// <summary>Live values of the active channels, with their channel information.</summary>
        public MeasurementValuesClass MeasurementValues { get; } = new MeasurementValuesClass();

        /// <summary>Number of active measurement channels.</summary>
        public int MeasurementChannelCount
        {
            get { return this.MeasurementValues.Count; }
        }

        /// <summary>The device's display ("readout") filter.</summary>
        public ReadoutFilterEnum ReadoutFilter { get; set; } = ReadoutFilterEnum.Medium;

        /// <summary>Set by the user: the next measured values job resets min/max on the device and clears it.</summary>
        public bool ResetMinMaxValues { get; set; }

        /// <summary>An online recording runs; editing, min/max reset and the readout filter are locked.</summary>
        public bool OnlineRecordingActive { get; set; }

        /// <summary>The channel information of all active channels; the same list instance for the device's life.</summary>
        public IList<MeasurementChannelInformationClass> GetMeasurementChannelInformations()
        {
            return this.MeasurementValues.Channels;
        }

        /// <summary>Channel information item index, aligned with MeasurementValues.</summary>
        public MeasurementChannelInformationClass GetMeasurementChannelInformation(int index)
        {
            return this.MeasurementValues.Channels[index];
        }

        /// <summary>The readout filter as one byte.</summary>
        public void ReadReadoutFilter(BufferReaderClass reader)
        {
            this.ReadoutFilter = (ReadoutFilterEnum)reader.ReadByte();
        }

        /// <summary>Mirror of ReadReadoutFilter.</summary>
        public void WriteReadoutFilter(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.ReadoutFilter);
        }

        /// <summary>The min/max reset request as one boolean.</summary>
        public void ReadResetMinMaxValues(BufferReaderClass reader)
        {
            this.ResetMinMaxValues = reader.ReadBoolean();
        }

        /// <summary>Mirror of ReadResetMinMaxValues.</summary>
        public void WriteResetMinMaxValues(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.ResetMinMaxValues);
        }
    }
}
