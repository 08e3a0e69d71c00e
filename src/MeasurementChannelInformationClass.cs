using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations;

namespace MelriNo.Hmg4k.Device
{
    /// <summary>What the measured values display shows of a channel: its id, name and unit.</summary>
    public class ChannelMetaDataClass
    {
        /// <summary>Short channel id, e.g. the port and channel.</summary>
        public string Id { get; set; } = "";

        /// <summary>Channel name given by the user or the sensor.</summary>
        public string Name { get; set; } = "";

        /// <summary>Unit of the values; "" for none.</summary>
        public string Unit { get; set; } = "";
    }

    /// <summary>One active measurement channel of the device: its meta data, decimals and measuring range.</summary>
    public class MeasurementChannelInformationClass : ChannelMetaDataClass
    {
        /// <summary>Decimals the channel's values are shown with.</summary>
        public int Decimals
        {
            get { return this.Range.Decimals; }
        }

        /// <summary>Measuring range with the channel's unit and decimals; values outside it are shown red.</summary>
        public MeasuringRangeClass Range { get; } = new MeasuringRangeClass();

        /// <summary>Id, name, then the measuring range with unit and decimals.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.Id = reader.ReadString();
            this.Name = reader.ReadString();
            this.Range.Read(reader);
            this.Unit = this.Range.Unit;
        }

        /// <summary>Mirror of Read.</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteString(this.Id);
            writer.WriteString(this.Name);
            this.Range.Write(writer);
        }
    }
}
