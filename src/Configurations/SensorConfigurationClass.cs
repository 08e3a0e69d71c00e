using System;
using System.Collections.Generic;
using System.Linq;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The device's sensor configuration: analog ports A to H, digital ports I and J, the bus channels (in the
    /// file beside this one), the unit list, the analog signal list and the auto units; and from them the list of
    /// active measuring channels.
    /// </summary>
    public partial class SensorConfigurationClass
    {
        /// <summary>Analog ports A to H.</summary>
        public AnalogSmartPortConfigurationClass[] AnalogSmartPorts { get; } =
            Enumerable.Range(0, 8).Select(i => new AnalogSmartPortConfigurationClass(i)).ToArray();

        /// <summary>Digital ports I and J.</summary>
        public DigitalPortConfigurationClass[] DigitalPorts { get; } =
            Enumerable.Range(0, 2).Select(i => new DigitalPortConfigurationClass(i)).ToArray();

        public UnitListClass UnitList { get; } = new UnitListClass();

        public AnalogSignalListClass AnalogSignalList { get; } = new AnalogSignalListClass();

        public AutoUnitsConfigurationClass AutoUnits { get; } = new AutoUnitsConfigurationClass();

        /// <summary>The active channels now, in the order of GetActiveChannelList.</summary>
        public IList<HmgChannelClass> CurrentChannelList
        {
            get { return this.GetActiveChannelList(); }
        }

        /// <summary>The active channels: analog ports, digital ports, then CAN, HCSI and virtual channels.</summary>
        public IList<HmgChannelClass> GetActiveChannelList()
        {
            List<HmgChannelClass> list = new List<HmgChannelClass>();
            foreach (AnalogSmartPortConfigurationClass port in this.AnalogSmartPorts.Where(p => p.Active))
            {
                list.AddRange(port.GetChannels());
            }
            foreach (DigitalPortConfigurationClass port in this.DigitalPorts.Where(p => p.Active))
            {
                list.AddRange(port.GetChannels());
            }
            this.AddActiveBusChannels(list);
            return list;
        }

        /// <summary>Adds the active CAN, HCSI and virtual channels.</summary>
        partial void AddActiveBusChannels(IList<HmgChannelClass> list);

        /// <summary>The ids of the active channels, e.g. "A, B1, B2, I", or a notice that there is none.</summary>
        public string GetActiveChannelListString()
        {
            IList<HmgChannelClass> list = this.GetActiveChannelList();
            return list.Count == 0 ? "No active channel" : string.Join(", ", list.Select(c => c.Id));
        }

        /// <summary>Position of a channel in the active channel list; -1 if it is not active.</summary>
        public int GetIndex(int encodedChannelIndex)
        {
            IList<HmgChannelClass> list = this.GetActiveChannelList();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].EncodedIndex == encodedChannelIndex)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>Reads the analog ports' active flags and smart-channel choices.</summary>
        public void ReadAnalogSmartPorts(BufferReaderClass reader)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.ReadBasic(reader));
        }

        public void WriteAnalogSmartPorts(BufferWriterClass writer)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.WriteBasic(writer));
        }

        /// <summary>Reads the analog ports' whole configuration.</summary>
        public void ReadExtendedAnalogSmartPorts(BufferReaderClass reader)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.Read(reader));
        }

        public void WriteExtendedAnalogSmartPorts(BufferWriterClass writer)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.Write(writer));
        }

        /// <summary>Reads what the sensor recognition found on each analog port.</summary>
        public void ReadSmartSensorInfos(BufferReaderClass reader)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.HsiSensorInformation.Read(reader));
        }

        public void WriteSmartSensorInfos(BufferWriterClass writer)
        {
            Array.ForEach(this.AnalogSmartPorts, p => p.HsiSensorInformation.Write(writer));
        }

        /// <summary>Reads the digital ports' active flags.</summary>
        public void ReadDigitalPorts(BufferReaderClass reader)
        {
            Array.ForEach(this.DigitalPorts, p => p.ReadBasic(reader));
        }

        public void WriteDigitalPorts(BufferWriterClass writer)
        {
            Array.ForEach(this.DigitalPorts, p => p.WriteBasic(writer));
        }

        /// <summary>Reads the digital ports' whole configuration.</summary>
        public void ReadExtendedDigitalPorts(BufferReaderClass reader)
        {
            Array.ForEach(this.DigitalPorts, p => p.Read(reader));
        }

        public void WriteExtendedDigitalPorts(BufferWriterClass writer)
        {
            Array.ForEach(this.DigitalPorts, p => p.Write(writer));
        }

        /// <summary>
        /// Reads the whole configuration: signal and unit lists, analog and digital ports, the bus configuration and
        /// the auto units.
        /// </summary>
        public void ReadComplete(BufferReaderClass reader)
        {
            this.AnalogSignalList.Read(reader);
            this.UnitList.Read(reader);
            this.ReadExtendedAnalogSmartPorts(reader);
            this.ReadExtendedDigitalPorts(reader);
            this.ReadBusConfiguration(reader);
            this.AutoUnits.Read(reader);
        }

        public void WriteComplete(BufferWriterClass writer)
        {
            this.AnalogSignalList.Write(writer);
            this.UnitList.Write(writer);
            this.WriteExtendedAnalogSmartPorts(writer);
            this.WriteExtendedDigitalPorts(writer);
            this.WriteBusConfiguration(writer);
            this.AutoUnits.Write(writer);
        }

        /// <summary>Reads the CAN port and the CAN, HCSI and virtual channels within the whole configuration.</summary>
        partial void ReadBusConfiguration(BufferReaderClass reader);

        /// <summary>Writes what ReadBusConfiguration reads.</summary>
        partial void WriteBusConfiguration(BufferWriterClass writer);
    }
}
