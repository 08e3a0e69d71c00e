using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device
{
    /// <summary>
    /// The live measured values of the device's active channels: per channel the value, the filtered value, min,
    /// max, availability and error, beside the channel information list they belong to (same index).
    /// </summary>
    public class MeasurementValuesClass
    {
        /// <summary>The values of one channel.</summary>
        private class ChannelValuesClass
        {
            public bool Available;
            public bool Error;
            public double Value;
            public double FilteredValue;
            public double MinValue;
            public double MaxValue;
        }

        /// <summary>The channel information; one instance for the whole life, updated in place.</summary>
        private readonly List<MeasurementChannelInformationClass> channels = new List<MeasurementChannelInformationClass>();

        private readonly List<ChannelValuesClass> values = new List<ChannelValuesClass>();

        /// <summary>Whether min and max values exist (normal polling; in a recording only in flow min/max mode).</summary>
        public bool HasMinMaxValues { get; set; } = true;

        /// <summary>The lock under which jobs read and pages draw the measured values.</summary>
        public object MyMeasurementValuesLocker
        {
            get { return this; }
        }

        /// <summary>Number of channels.</summary>
        public int Count
        {
            get { return System.Math.Min(this.channels.Count, this.values.Count); }
        }

        /// <summary>The channel information list, index-aligned with the values.</summary>
        public IList<MeasurementChannelInformationClass> Channels
        {
            get { return this.channels; }
        }

        /// <summary>Makes the lists hold count channels, keeping the items that stay; new ones have no value yet.</summary>
        public void SetChannelCount(int count)
        {
            while (this.channels.Count > count)
            {
                this.channels.RemoveAt(this.channels.Count - 1);
            }
            while (this.values.Count > count)
            {
                this.values.RemoveAt(this.values.Count - 1);
            }
            while (this.channels.Count < count)
            {
                this.channels.Add(new MeasurementChannelInformationClass());
            }
            while (this.values.Count < count)
            {
                this.values.Add(new ChannelValuesClass());
            }
        }

        /// <summary>Sets the values of channel index.</summary>
        public void SetValues(int index, bool available, bool error, double value, double filteredValue, double minValue, double maxValue)
        {
            ChannelValuesClass v = this.values[index];
            v.Available = available;
            v.Error = error;
            v.Value = value;
            v.FilteredValue = filteredValue;
            v.MinValue = minValue;
            v.MaxValue = maxValue;
        }

        /// <summary>Id, name and unit of channel index.</summary>
        public ChannelMetaDataClass GetMeasurementChannelInformation(int index)
        {
            return this.channels[index];
        }

        /// <summary>The last (unfiltered) value; it places the bar mark.</summary>
        public double GetValue(int index)
        {
            return this.values[index].Value;
        }

        /// <summary>Smallest value since the last min/max reset.</summary>
        public double GetMinValue(int index)
        {
            return this.values[index].MinValue;
        }

        /// <summary>Largest value since the last min/max reset.</summary>
        public double GetMaxValue(int index)
        {
            return this.values[index].MaxValue;
        }

        /// <summary>The channel has a value.</summary>
        public bool IsAvailable(int index)
        {
            return this.values[index].Available;
        }

        /// <summary>The channel reports an error (e.g. overload).</summary>
        public bool HasError(int index)
        {
            return this.values[index].Error;
        }

        /// <summary>The filtered value with the channel's decimals, "---" while the channel has no value.</summary>
        public string GetFormattedFilteredValue(int index)
        {
            return this.Format(index, this.values[index].FilteredValue);
        }

        /// <summary>Min with the channel's decimals, "---" while the channel has no value.</summary>
        public string GetFormattedMinValue(int index)
        {
            return this.Format(index, this.values[index].MinValue);
        }

        /// <summary>Max with the channel's decimals, "---" while the channel has no value.</summary>
        public string GetFormattedMaxValue(int index)
        {
            return this.Format(index, this.values[index].MaxValue);
        }

        /// <summary>The filtered value lies above the measuring range.</summary>
        public bool FilteredValueIsAboveBoundaries(int index)
        {
            return this.values[index].Available && this.values[index].FilteredValue > this.channels[index].Range.UpperValue;
        }

        /// <summary>The filtered value lies below the measuring range.</summary>
        public bool FilteredValueIsBelowBoundaries(int index)
        {
            return this.values[index].Available && this.values[index].FilteredValue < this.channels[index].Range.LowerValue;
        }

        /// <summary>The max lies above the measuring range.</summary>
        public bool MaxValueIsAboveBoundaries(int index)
        {
            return this.values[index].Available && this.values[index].MaxValue > this.channels[index].Range.UpperValue;
        }

        /// <summary>The min lies below the measuring range.</summary>
        public bool MinValueIsBelowBoundaries(int index)
        {
            return this.values[index].Available && this.values[index].MinValue < this.channels[index].Range.LowerValue;
        }

        private string Format(int index, double value)
        {
            return this.values[index].Available ? value.Format(this.channels[index].Decimals) : "---";
        }

        /// <summary>Reads the channel information list (count, then each channel).</summary>
        public void ReadChannelInformation(BufferReaderClass reader)
        {
            lock (this.MyMeasurementValuesLocker)
            {
                int count = reader.ReadUInt16();
                this.SetChannelCount(count);
                for (int i = 0; i < count; i++)
                {
                    this.channels[i].Read(reader);
                }
            }
        }

        /// <summary>Mirror of ReadChannelInformation.</summary>
        public void WriteChannelInformation(BufferWriterClass writer)
        {
            writer.WriteUInt16((ushort)this.channels.Count);
            foreach (MeasurementChannelInformationClass channel in this.channels)
            {
                channel.Write(writer);
            }
        }

        /// <summary>Reads the channel information list and then the values of every channel.</summary>
        public void Read(BufferReaderClass reader)
        {
            lock (this.MyMeasurementValuesLocker)
            {
                this.ReadChannelInformation(reader);
                for (int i = 0; i < this.channels.Count; i++)
                {
                    bool available = reader.ReadBoolean();
                    bool error = reader.ReadBoolean();
                    this.SetValues(i, available, error, reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble());
                }
            }
        }

        /// <summary>Mirror of Read.</summary>
        public void Write(BufferWriterClass writer)
        {
            this.WriteChannelInformation(writer);
            foreach (ChannelValuesClass v in this.values)
            {
                writer.WriteBoolean(v.Available);
                writer.WriteBoolean(v.Error);
                writer.WriteDouble(v.Value);
                writer.WriteDouble(v.FilteredValue);
                writer.WriteDouble(v.MinValue);
                writer.WriteDouble(v.MaxValue);
            }
        }
    }
}
