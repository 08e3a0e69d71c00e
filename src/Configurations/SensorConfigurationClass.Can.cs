using System;
using System.Collections.Generic;
using System.Linq;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>The bus part of the sensor configuration: the CAN port with its CAN and HCSI channels, and the virtual channels.</summary>
    public partial class SensorConfigurationClass
    {
        /// <summary>The CAN port K.</summary>
        public CanPortConfigurationClass CanPort { get; } = new CanPortConfigurationClass();

        /// <summary>CAN channels 1 to 28, read while the port listens.</summary>
        public CanChannelConfigurationClass[] CanChannels { get; } =
            Enumerable.Range(0, 28).Select(i => new CanChannelConfigurationClass()).ToArray();

        /// <summary>HCSI channels 1 to 28, read while the port is in HCSI mode.</summary>
        public HcsiChannelConfigurationClass[] HcsiChannels { get; } =
            Enumerable.Range(0, 28).Select(i => new HcsiChannelConfigurationClass()).ToArray();

        /// <summary>Virtual channels 1 to 4.</summary>
        public VirtualChannelConfigurationClass[] VirtualChannels { get; } =
            Enumerable.Range(0, 4).Select(i => new VirtualChannelConfigurationClass(i)).ToArray();

        /// <summary>Reads the CAN port and which CAN and HCSI channels are active.</summary>
        public void ReadCanConfiguration(BufferReaderClass reader)
        {
            this.CanPort.Read(reader);
            Array.ForEach(this.CanChannels, c => c.Active = reader.ReadBoolean());
            Array.ForEach(this.HcsiChannels, c => c.Active = reader.ReadBoolean());
        }

        public void WriteCanConfiguration(BufferWriterClass writer)
        {
            this.CanPort.Write(writer);
            Array.ForEach(this.CanChannels, c => writer.WriteBoolean(c.Active));
            Array.ForEach(this.HcsiChannels, c => writer.WriteBoolean(c.Active));
        }

        /// <summary>Reads the CAN port and the whole configuration of the CAN and HCSI channels.</summary>
        public void ReadExtendedCanConfiguration(BufferReaderClass reader)
        {
            this.CanPort.Read(reader);
            Array.ForEach(this.CanChannels, c => c.Read(reader));
            Array.ForEach(this.HcsiChannels, c => c.Read(reader));
        }

        public void WriteExtendedCanConfiguration(BufferWriterClass writer)
        {
            this.CanPort.Write(writer);
            Array.ForEach(this.CanChannels, c => c.Write(writer));
            Array.ForEach(this.HcsiChannels, c => c.Write(writer));
        }

        /// <summary>Reads what the HCSI sensors report, one entry per HCSI channel.</summary>
        public void ReadHcsiSensorInformations(BufferReaderClass reader)
        {
            Array.ForEach(this.HcsiChannels, c => c.HcsiSensorInformation.Read(reader));
        }

        public void WriteHcsiSensorInformations(BufferWriterClass writer)
        {
            Array.ForEach(this.HcsiChannels, c => c.HcsiSensorInformation.Write(writer));
        }

        public void ReadVirtualChannels(BufferReaderClass reader)
        {
            Array.ForEach(this.VirtualChannels, c => c.Read(reader));
        }

        public void WriteVirtualChannels(BufferWriterClass writer)
        {
            Array.ForEach(this.VirtualChannels, c => c.Write(writer));
        }

        partial void ReadBusConfiguration(BufferReaderClass reader)
        {
            this.ReadExtendedCanConfiguration(reader);
            this.ReadVirtualChannels(reader);
        }

        partial void WriteBusConfiguration(BufferWriterClass writer)
        {
            this.WriteExtendedCanConfiguration(writer);
            this.WriteVirtualChannels(writer);
        }

        /// <summary>
        /// The active CAN channels while the port listens (K1..K28), the active HCSI channels while the port is in
        /// HCSI mode (K1..K28, with their sensor's range) and the active virtual channels (V1..V4).
        /// </summary>
        partial void AddActiveBusChannels(IList<HmgChannelClass> list)
        {
            for (int i = 0; i < 28; i++)
            {
                CanChannelConfigurationClass can = this.CanChannels[i];
                HcsiChannelConfigurationClass hcsi = this.HcsiChannels[i];
                if (this.CanPort.PortMode == (int)CanPortMode.Listen && can.Active)
                {
                    list.Add(new HmgChannelClass(HmgChannelClass.CanGroup, i, "K" + (i + 1).Format(), can.Name, can.MeasuringRange));
                }
                else if (this.CanPort.PortMode == (int)CanPortMode.Hcsi && hcsi.Active)
                {
                    list.Add(new HmgChannelClass(HmgChannelClass.HcsiGroup, i, "K" + (i + 1).Format(), hcsi.Name, hcsi.HcsiSensorInformation.MeasuringRange));
                }
            }
            foreach (VirtualChannelConfigurationClass channel in this.VirtualChannels.Where(c => c.Active))
            {
                list.Add(new HmgChannelClass(HmgChannelClass.VirtualGroup, channel.ChannelNumber, "V" + (channel.ChannelNumber + 1).Format(), channel.Name, channel.MeasuringRange));
            }
        }
    }
}
